/*
 * Draws the battle damage and recovery pop-ups each frame and applies their effects; two small
 * helpers follow, one for opening a box-type enemy and one for equipment range checks. dam_draw
 * walks the request slots in app.req_dam_tbl. Column 0 holds the target, 1 the unit checked for
 * equipment, 2 the kind, 3 a countdown, 4 a start delay, 5 a multi-hit offset index and 7 the
 * frames drawn so far, with the signed amount in app.req_dam_tbl_num. While the countdown runs it
 * draws a number or pattern every call. On the first drawn frame it writes the amount into the
 * displayed HP, SP or BP buffers, combo totals, counters and voices.
 */
using UnityEngine;

public partial class gameSystem {

	//---------------------------------------------------------
	///*
	///==========================================================
	///概要	ｷｬﾗのﾀﾞﾒｰｼﾞ数字表示 (Ｒは回复数字)
	///引数		app
	///戻り値	なし
	///==========================================================
	///*/
	
	void dam_draw(GameLib app)
	{
		// j walks an expiring slot's six btl_dam_moji entries; k holds a digit count or a saved
		// SP/BP value; d and m are the target's screen x and y; l and n are multi-hit offsets; nn
		// is the amount's magnitude.
		int i,j,k,d,l,m,n,nn;
	
		d=0;
		l=0;
		m=0;
		n=0;
		nn=0;
		// Cleared here and set by any live slot, so after the loop it tells whether any pop-up
		// remains.
		app.draw_dam_num_chk=false;
		for (i=0;i<app.dam_req_idx_max;i++)
		{
		   // A slot is live only while it has a target (column 0 not -1) and a running countdown
		   // (column 3 not -1).
		   if (app.req_dam_tbl[i][0]!=-1&&app.req_dam_tbl[i][3]!=-1)
		   {
			app.draw_dam_num_chk=true;
			// Tests the committed HP btl_chr_hp, not the displayed btl_chr_hp_write; a target with
			// no HP has its slot stopped in the else branch at the end.
			if (app.btl_chr_hp[(int)app.req_dam_tbl[i][0]]>0)
			{
			 // While the start delay in column 4 is nonzero the slot only counts it down, so
			 // staggered hits appear one after another.
			 if (app.req_dam_tbl[i][4]==0)
			 {

			    // Kind 9 draws nothing: it sets SYS_KEY_BUTTON_OFF and clears target, amount and
			    // kind, so the slot fails the live check from the next call on; its countdown is
			    // still stepped below.
			    if (app.req_dam_tbl[i][2]==9)
			    {
					app.other_flg|=SYS_KEY_BUTTON_OFF;
			    	app.req_dam_tbl[i][0]=-1;
			    	app.req_dam_tbl_num[i] = 0;
			    	app.req_dam_tbl[i][2]=0;
				}
				else
				{
				d = pos_x_get(app,app.req_dam_tbl[i][0],app.btl_chr_cen_x[(int)app.req_dam_tbl[i][0]]) + shared_data.btl_scr_ofs_x - screen_ofx;
				// Screen y is the foot line raised by half the height scaled by
				// btl_chr_scale[...,1]; e.g. height 120 at scale 0.5 raises it 30 pixels.
				m = pos_y_get(app,app.req_dam_tbl[i][0],app.btl_chr_down_y[(int)app.req_dam_tbl[i][0]]) - (int)((float)app.btl_chr_height[(int)app.req_dam_tbl[i][0]] * app.btl_chr_scale[(int)app.req_dam_tbl[i][0],1]) / 2;
				// With flag bit 0x2000000 set the scale is ignored and the raw half height is
				// used.
				if ((app.btl_chr_flg2[(int)app.req_dam_tbl[i][0]]&0x2000000)!=0)
				{
				m = pos_y_get(app,app.req_dam_tbl[i][0],app.btl_chr_down_y[(int)app.req_dam_tbl[i][0]]) - app.btl_chr_height[(int)app.req_dam_tbl[i][0]]/2;
				}
				
				// nn is the magnitude shown; the sign picks the branch: negative lowers a stat,
				// positive raises it, zero draws a pattern instead of a number.
				nn=app.req_dam_tbl_num[i];
				if(nn<0)
				{
					nn*=-1;
				}
				
				if (app.req_dam_tbl_num[i] < 0)
				{
					 // Damage on an enemy (index at or past btl_ply_max), other than kind
					 // KEY_DIR_11, flags its damage bar, passes nn to counter 1103 and keeps the
					 // largest hit in btl_damage_max.
					 if (app.req_dam_tbl[i][2]!=KEY_DIR_11&&app.req_dam_tbl[i][0]>=app.btl_ply_max)
					 {
					 app.dam_bar_write_flg[app.req_dam_tbl[i][0]-app.btl_ply_max]=true;
					 Update_Counter(app,1103,nn);
					 if (app.btl_damage_max<nn)
					 {
					 app.btl_damage_max=nn;
					 }
					 }
				
					// l spreads the number sideways by a quarter of the multi-hit x offset per
					// digit; e.g. offset 40 with a 3-digit amount gives 40/4*3 = 30.
					k = kazu_keta_get(app,nn);
					
					l = multi_dam_pos[(int)app.req_dam_tbl[i][5] * 2]/4 * k;
					n = multi_dam_pos[(int)app.req_dam_tbl[i][5] * 2 + 1];
					
					// aaa is the style argument for the number drawer: 1 for kind 6, else 0.
					int aaa=0;
					if (app.req_dam_tbl[i][2]==6)
					{
					aaa=1;
					}
					
					if (app.req_dam_tbl[i][2]!=KEY_DIR_11)
					{
						// Numbers under four digits, and all numbers in auto battle, are drawn
						// statically with a rise from dam_move; longer ones go through
						// btl_kazu_ani_draw.
						if (k<4||app.btl_auto_flg||app.btl_auto_flg_chg_chk_flg)
						{
						// Capping the countdown at 14 keeps 14 - column 3 from going negative as a
						// dam_move index; column 6 keeps the capped value.
						if (app.req_dam_tbl[i][3]>14)
						{
						app.req_dam_tbl[i][3]=14;
						app.req_dam_tbl[i][6]=app.req_dam_tbl[i][3];
						}
						draw_btl_kazu_img(app,nn,1,(l + d),(m - KEY_DIR_16) - dam_move[14-app.req_dam_tbl[i][3]] + n,aaa,0,0);
						}
						else
						{
						btl_kazu_ani_draw(app,i,(l + d),((m + 5) + n),k,aaa,0);
						}
					}
					
					// In auto battle a countdown of 2 becomes 0, so the decrement below ends the
					// slot on this call instead of two calls later.
					if (app.btl_auto_flg&&app.req_dam_tbl[i][3]==2)
					{
					app.req_dam_tbl[i][3]=0;
					}
					
					// Column 7 is 0 only on the first drawn frame, so the effects below run once
					// per slot.
					if(app.req_dam_tbl[i][7]==0)
					{
						if(app.req_dam_tbl[i][0]<app.btl_ply_max)
						{
							if (app.req_dam_tbl[i][2]!=KEY_DIR_11)
							{
							Update_Counter(app,1010,nn);
							}
							// Unless the kind is KEY_DIR_10, plays the hit animation and queues a
							// step back of 0.2 on x followed by a return, both shifted by
							// btl_chr_pos * -0.5.
							if(app.req_dam_tbl[i][2]!=KEY_DIR_10)
							{
							btl_animation_req(app.scr_hensu[269+app.req_dam_tbl[i][0]],2,0,0);
							btl_animation_req2(app,app.scr_hensu[269+app.req_dam_tbl[i][0]],cobj_ani_type[0 + app.scr_hensu[269+app.req_dam_tbl[i][0]]],0,0,KEY_DIR_1);
							btl_chr_trans_req_set(app,app.req_dam_tbl[i][0],new Vector3((app.btl_chr_pos_dat[(int)app.req_dam_tbl[i][0],0]-0.2f) + (app.btl_chr_pos[(int)app.req_dam_tbl[i][0]] * -0.5f),app.btl_chr_pos_dat[(int)app.req_dam_tbl[i][0],1],app.btl_chr_pos_dat[(int)app.req_dam_tbl[i][0],2]),btl_cam_dat[11,6],1,0);
							btl_chr_trans_req_set(app,app.req_dam_tbl[i][0],new Vector3(app.btl_chr_pos_dat[(int)app.req_dam_tbl[i][0],0] + (app.btl_chr_pos[(int)app.req_dam_tbl[i][0]] * -0.5f) ,app.btl_chr_pos_dat[(int)app.req_dam_tbl[i][0],1],app.btl_chr_pos_dat[(int)app.req_dam_tbl[i][0],2]),btl_cam_dat[11,6],3,5);
							}
							// v, read from scr_hensu[269 + target], selects the target's row in
							// btl_voi_start_tbl.
							int v = app.scr_hensu[269 + app.req_dam_tbl[i][0]];
							// w is the amount as a signed percentage of max HP, negative for a
							// hit; e.g. -50 against 200 gives -25. The thresholds choose one of
							// four consecutive voices from btl_voi_start_tbl[6, v*2].
							int w = (app.req_dam_tbl_num[i] * 100 / app.btl_chr_hp_max[(int)app.req_dam_tbl[i][0]]);
							if (w < KEY_DIR_11)
							{
								voice_req(KEY_DIR_27+btl_voi_start_tbl[6,v*2]);
							}
							else if (w < KEY_DIR_ANA_ALL)
							{
								voice_req(KEY_DIR_27+btl_voi_start_tbl[6,v*2]+1);
							}
							else if (w < 75)
							{
								voice_req(KEY_DIR_27+btl_voi_start_tbl[6,v*2]+2);
							}
							else
							{
								voice_req(KEY_DIR_27+btl_voi_start_tbl[6,v*2]+3);
							}
						}
						else
						{
							// Enemy hit: looks up the boss voice row for this enemy number, -1
							// meaning none.
							app.btl_voi_boss_idx = (sbyte)boss_voi_tbl_idx_get(app.btl_emy_no[(int)app.req_dam_tbl[i][0]-app.btl_ply_max]);
							// Entry 2k+1 holds the row's voice count; requiring it nonzero keeps
							// the modulo from dividing by zero, and srnd modulo that count is
							// added to the row start.
							if (app.btl_voi_boss_idx != -1&&app.btl_voi_boss_idx != -1&&btl_voi_start_tbl[6,app.btl_voi_boss_idx*2+1]!=0)
							{
								voice_req(KEY_DIR_27+btl_voi_start_tbl[6,app.btl_voi_boss_idx*2] + srnd(app) % btl_voi_start_tbl[6,app.btl_voi_boss_idx*2+1]);
							}
						}
						
						// Kinds KEY_DIR_10, 8 and KEY_DIR_6 skip the combo; others add 1, or 3 in
						// total with item 145, btl_com_dat 9 and no brave skill, or 10 with item
						// 175 and btl_com_dat 1.
						if (app.req_dam_tbl[i][2]!=KEY_DIR_10&&app.req_dam_tbl[i][2]!=8&&app.req_dam_tbl[i][2]!=KEY_DIR_6)
						{
						app.skl_combo_draw_num_sub++;
						if (chr_soubi_chk(app,app.req_dam_tbl[i][1],145)!=0&&app.btl_com_dat==9&&!app.brave_skill_flg)
						{
						app.skl_combo_draw_num_sub+=2;
						}
						else if(chr_soubi_chk(app,app.req_dam_tbl[i][1],175)!=0&&app.btl_com_dat==1)
						{
						app.skl_combo_draw_num_sub += 9;
						}
						
						if (app.skl_combo_draw_num_sub > 999)
						{
							app.skl_combo_draw_num_sub = 999;
						}
						app.skl_combo_num_flg=true;
						app.dam_draw_num++;
						// The best combo is recorded, and sent to counter 1012, only when the unit
						// at the head of btl_act_que_tbl is a party member.
						if(app.btl_act_que_tbl[0]<app.btl_ply_max&&app.skl_combo_draw_num_max<app.skl_combo_draw_num_sub)
						{
						app.skl_combo_draw_num_max=app.skl_combo_draw_num_sub;
						Update_Counter(app,1012,app.skl_combo_draw_num_max);
						}
						}
						
						// Kinds 1, KEY_DIR_13, KEY_DIR_6 and 10 go to other gauges; every other
						// kind lowers displayed HP.
						if (app.req_dam_tbl[i][2]!=1&&app.req_dam_tbl[i][2]!=KEY_DIR_13&&app.req_dam_tbl[i][2]!=KEY_DIR_6&&app.req_dam_tbl[i][2]!=10)
						{
						    // Only a target still above 0 loses HP; at 0 or below, kind 8 or
						    // non_death_chk leaves it at 1, otherwise a fallen current actor ends
						    // its bcombo by jumping bcombo_num_idx to bcombo_num_max.
						    if (app.btl_chr_hp_write[(int)app.req_dam_tbl[i][0]]>0)
						    {
						    app.btl_chr_hp_write[(int)app.req_dam_tbl[i][0]] += app.req_dam_tbl_num[i];
							 if (app.btl_chr_hp_write[(int)app.req_dam_tbl[i][0]] <= 0)
							 {
							  if (app.req_dam_tbl[i][2] == 8||non_death_chk(app,app.req_dam_tbl[i][0]) != 0)
							  {
								app.btl_chr_hp_write[(int)app.req_dam_tbl[i][0]] = 1;
							  }
							  else if(app.req_dam_tbl[i][0]==app.btl_act_que_tbl[0]&&app.bcombo_ply_flg)
							  {
							  app.bcombo_num_idx=app.bcombo_num_max;
							  }
							 }
						    }
							
							// For an enemy while scr_hensu[317] is 197, damage sums into
							// btl_total_dam, a new best is stored as a long at 1079 with flags and
							// a trophy check, and the enemy's displayed HP is refilled to max.
							if (app.req_dam_tbl[i][0] >= app.btl_ply_max&&app.scr_hensu[317]==197)
							{
								app.btl_total_dam = app.btl_total_dam + (app.req_dam_tbl_num[i] * -1);
								if (slong_get(app,app.scr_hensu,1079) < app.btl_total_dam)
								{
									slong_set(app,app.scr_hensu,1079,app.btl_total_dam);
									if (app.btl_total_dam >= 100000000)
									{
										app.scr_flg[203] = 1;
									}
									app.scr_flg[204] = 1;
									app.scr_flg[186] = 0;
									trophy_data_chk(app,1079);
								}
								else if (app.scr_flg[205] == 0)
								{
									if (slong_get(app,app.scr_hensu,1079)>=100000000)
									{
									app.scr_flg[186] = 1;
									}
								}
								app.btl_chr_hp_write[(int)app.req_dam_tbl[i][0]] = app.btl_chr_hp_max[(int)app.req_dam_tbl[i][0]];
							}
							
							// btl_total_dam2 sums HP damage except kind 8 and saturates at
							// 999999999.
							if (app.req_dam_tbl[i][2]!=8)
							{
							app.btl_total_dam2 = app.btl_total_dam2 + (app.req_dam_tbl_num[i] * -1);
							if (app.btl_total_dam2 > 999999999)
							{
							app.btl_total_dam2 = 999999999;
							}
							}
						}
						else if(app.req_dam_tbl[i][2] == 1 || app.req_dam_tbl[i][2] == KEY_DIR_6)
						{
						// Kinds 1 and KEY_DIR_6 lower displayed SP instead, floored at 0.
						app.btl_chr_sp_write[(int)app.req_dam_tbl[i][0]] = app.btl_chr_sp_write[(int)app.req_dam_tbl[i][0]] +app.req_dam_tbl_num[i];
						 if (app.btl_chr_sp_write[(int)app.req_dam_tbl[i][0]] < 0)
						 {
						 app.btl_chr_sp_write[(int)app.req_dam_tbl[i][0]] = 0;
						 }
						}
						else if(app.req_dam_tbl[i][2] == KEY_DIR_13 || app.req_dam_tbl[i][2] == KEY_DIR_14)
						{
						// Kinds KEY_DIR_13 and KEY_DIR_14 lower displayed BP, floored at 0.
						app.btl_chr_bp_write[(int)app.req_dam_tbl[i][0]] = app.btl_chr_bp_write[(int)app.req_dam_tbl[i][0]] +app.req_dam_tbl_num[i];
						 if (app.btl_chr_bp_write[(int)app.req_dam_tbl[i][0]] < 0)
						 {
						 app.btl_chr_bp_write[(int)app.req_dam_tbl[i][0]] = 0;
						 }
						}
					}
				}
				else if (app.req_dam_tbl_num[i] > 0)
				{

				    // Recovery numbers rise 2 pixels per frame as the countdown falls from 10;
				    // e.g. countdown 7 gives (10-7)<<1 = 6. The last argument selects style 4 for
				    // BP, 3 for SP and 2 for HP.
				    if (app.req_dam_tbl[i][2] == KEY_DIR_13)
					{
					   draw_btl_kazu_img(app,nn,1,d,m - (((10)-app.req_dam_tbl[i][3]) << 1),4,0,0);
					   
					   if (app.req_dam_tbl[i][7]==0)
					   {
					   bpw_gauge_add(app,app.req_dam_tbl[i][0],app.req_dam_tbl_num[i]);
					   }
					}
					else if (app.req_dam_tbl[i][2] == 1 || app.req_dam_tbl[i][2] == 10)
					{
					   draw_btl_kazu_img(app,nn,1,d,m - (((10)-app.req_dam_tbl[i][3]) << 1),3,0,0);
					   
					   if (app.req_dam_tbl[i][7]==0)
					   {
						// SP recovery is capped at btl_chr_sp_max.
						app.btl_chr_sp_write[(int)app.req_dam_tbl[i][0]] = app.btl_chr_sp_write[(int)app.req_dam_tbl[i][0]] +app.req_dam_tbl_num[i];
					    if (app.btl_chr_sp_write[(int)app.req_dam_tbl[i][0]] > app.btl_chr_sp_max[(int)app.req_dam_tbl[i][0]])
					    {
						app.btl_chr_sp_write[(int)app.req_dam_tbl[i][0]] = app.btl_chr_sp_max[(int)app.req_dam_tbl[i][0]];
					     }
						}
					}
					else
					{
						if (app.req_dam_tbl[i][2]!=KEY_DIR_11)
						{
					   draw_btl_kazu_img(app,nn,1,d,m - (((10)-app.req_dam_tbl[i][3]) << 1),2,0,0);
						}
						// An enemy with HP left has its damage bar flagged on every frame of the
						// pop-up.
						if (app.req_dam_tbl[i][0]>=app.btl_ply_max&&app.btl_chr_hp_write[(int)app.req_dam_tbl[i][0]]>0)
                        {
						app.dam_bar_write_flg[app.req_dam_tbl[i][0]-app.btl_ply_max]=true;
					    }
					    if (app.req_dam_tbl[i][7]==0&&app.req_dam_tbl[i][2]!=1&&app.req_dam_tbl[i][2]!=10)
					    {
					    // HP recovery applies only while displayed HP is above 0, so it cannot
					    // revive; the upper clamp comes after the branches.
					    if (app.btl_chr_hp_write[(int)app.req_dam_tbl[i][0]]>0)
					    {
					    app.btl_chr_hp_write[(int)app.req_dam_tbl[i][0]] += app.req_dam_tbl_num[i];
					    }
					    }
					}
				}
				else if (app.req_dam_tbl[i][2] == 3)
				{
				   // Kind 3 draws pattern 207 at the multi-hit offset rising 4 pixels per frame;
				   // on its last frame during a skill it sets SYS_KEY_BUTTON_OFF.
				   draw_ptn_sub(app,207,(((d - 110) + multi_dam_pos[(int)app.req_dam_tbl[i][5] * 2]) - 0), ((((m + 8) - (((10)-app.req_dam_tbl[i][3]) << 2)) + multi_dam_pos[(int)app.req_dam_tbl[i][5] * 2 + 1]) - 0),100,100,0);
				   if (app.req_dam_tbl[i][3]==0&&app.skill_act_flg)
				   {
				   app.other_flg|=SYS_KEY_BUTTON_OFF;
				   }
				}
				else if (app.req_dam_tbl[i][2] == 4)
				{
				}
				else if (app.req_dam_tbl[i][2] == 11)
				{
				    // Kinds 11, KEY_DIR_SC_UP, KEY_DIR_SC_DN and 14 draw pattern 282 plus a second
				    // pattern KEY_DIR_14 pixels left of it, both lifted by up_move[10 - column 3];
				    // kinds 4 and 5 draw nothing.
				    draw_ptn_sub(app,282, d - 0, m - up_move[10-app.req_dam_tbl[i][3]],100,100,0);
				    draw_ptn_sub(app,247,d - KEY_DIR_14,m - up_move[10-app.req_dam_tbl[i][3]],100,100,0);
				}
				else if (app.req_dam_tbl[i][2] == KEY_DIR_SC_UP)
				{
				   draw_ptn_sub(app,282, d - 0, m - up_move[10-app.req_dam_tbl[i][3]],100,100,0);
				   draw_ptn_sub(app,245,d - KEY_DIR_14, m - up_move[10-app.req_dam_tbl[i][3]],100,100,0);
				}
				else if (app.req_dam_tbl[i][2] == KEY_DIR_SC_DN)
				{
				   draw_ptn_sub(app,282, d - 0, m - up_move[10-app.req_dam_tbl[i][3]],100,100,0);
				   draw_ptn_sub(app,246,((d - KEY_DIR_14) - 0), m - up_move[10-app.req_dam_tbl[i][3]],100,100,0);
				}
				else if (app.req_dam_tbl[i][2] == 14)
				{
				   draw_ptn_sub(app,282, d - 0, m - up_move[10-app.req_dam_tbl[i][3]],100,100,0);
				   draw_ptn_sub(app,248,(d - KEY_DIR_14) - 0, m - up_move[10-app.req_dam_tbl[i][3]],100,100,0);
				}
				else if (app.req_dam_tbl[i][2] == 5)
				{
				}
				else if (app.req_dam_tbl[i][2] == 15)
				{
				   // Kinds 15, KEY_DIR_2, KEY_DIR_3 and KEY_DIR_4 pair pattern 283 with the same
				   // second patterns, starting at m - KEY_DIR_16 and sinking 3 pixels per frame.
				   draw_ptn_sub(app,283,(d - 0), (m - KEY_DIR_16) + (((10)-app.req_dam_tbl[i][3]) * 3), 100, 100, 0);
				   draw_ptn_sub(app,247,(d - KEY_DIR_14) - 0, (m - KEY_DIR_16) + (((10)-app.req_dam_tbl[i][3]) * 3), 100, 100, 0);
				}
				else if (app.req_dam_tbl[i][2]==KEY_DIR_2)
				{
				   draw_ptn_sub(app,283, (d - 0), (m - KEY_DIR_16) + (((10)-app.req_dam_tbl[i][3]) * 3), 100, 100, 0);
				   draw_ptn_sub(app,245,((d - KEY_DIR_14) - 0), (m - KEY_DIR_16) + (((10)-app.req_dam_tbl[i][3]) * 3), 100, 100, 0);
				}
				else if (app.req_dam_tbl[i][2] ==KEY_DIR_3)
				{
				   draw_ptn_sub(app,283, (d - 0), (m - KEY_DIR_16) + (((10)-app.req_dam_tbl[i][3]) * 3), 100, 100, 0);
				   draw_ptn_sub(app,246,((d - KEY_DIR_14) - 0), (m - KEY_DIR_16) + (((10)-app.req_dam_tbl[i][3]) * 3), 100, 100, 0);
				}
				else if (app.req_dam_tbl[i][2] == KEY_DIR_4)
				{
				   draw_ptn_sub(app,283, (d - 0), (m - KEY_DIR_16) + (((10)-app.req_dam_tbl[i][3]) * 3), 100, 100, 0);
				   draw_ptn_sub(app,248,(d - KEY_DIR_14) - 0, (m - KEY_DIR_16) + (((10)-app.req_dam_tbl[i][3]) * 3), 100, 100, 0);
				}
				else if (app.req_dam_tbl[i][2] == KEY_DIR_7)
				{
				   // Kind KEY_DIR_7 draws pattern 208; on its last frame with a party actor it
				   // grants that actor sp_max / KEY_DIR_6 SP, capped at max.
				   draw_ptn_sub(app,208,((d - 85) + multi_dam_pos[(int)app.req_dam_tbl[i][5] * 2]), ((m + 8) - ((10)-app.req_dam_tbl[i][3]) * 3) + multi_dam_pos[(int)app.req_dam_tbl[i][5] * 2 + 1], 100, 100, 0);
				   if (app.req_dam_tbl[i][3]==0&&app.btl_act_que_tbl[0]<app.btl_ply_max)
				   {
				   // k keeps the old displayed SP so only the real gain reaches btl_chr_sp; e.g.
				   // 55 plus 10 with max 60 caps at 60 and adds 5, which is then stored as a short
				   // in scr_hensu.
				   k=app.btl_chr_sp_write[(int)app.btl_act_que_tbl[0]];
				   app.btl_chr_sp_write[(int)app.btl_act_que_tbl[0]] = app.btl_chr_sp_write[(int)app.btl_act_que_tbl[0]] + app.btl_chr_sp_max[(int)app.btl_act_que_tbl[0]]/KEY_DIR_6;
				   if (app.btl_chr_sp_write[(int)app.btl_act_que_tbl[0]] > app.btl_chr_sp_max[(int)app.btl_act_que_tbl[0]])
				   {
				    app.btl_chr_sp_write[(int)app.btl_act_que_tbl[0]] = app.btl_chr_sp_max[(int)app.btl_act_que_tbl[0]];
				   }
				   app.btl_chr_sp[(int)app.btl_act_que_tbl[0]] = app.btl_chr_sp[(int)app.btl_act_que_tbl[0]] + (app.btl_chr_sp_write[(int)app.btl_act_que_tbl[0]] - k);
				   app.scr_hensu[410+app.scr_hensu[269+app.btl_act_que_tbl[0]]]=(short)app.btl_chr_sp[(int)app.btl_act_que_tbl[0]];
				   
				   // BP grows by sp_max / KEY_DIR_6 through bpw_gauge_add, and the change this
				   // makes to btl_chr_bp_write, measured against k, goes to chr_bskill_gauge_add.
				   k=app.btl_chr_bp_write[(int)app.btl_act_que_tbl[0]];
				   int aaa=app.scr_hensu[792+app.scr_hensu[269+app.btl_act_que_tbl[0]]]/KEY_DIR_6;
				   if (aaa<1)
				   {
				   aaa=1;
				   }
				   bpw_gauge_add(app,app.btl_act_que_tbl[0],app.btl_chr_sp_max[(int)app.btl_act_que_tbl[0]]/KEY_DIR_6);
				   chr_bskill_gauge_add(app,app.scr_hensu[269+app.btl_act_que_tbl[0]],app.btl_chr_bp_write[(int)app.btl_act_que_tbl[0]] -k);
				   
				   // During a brave skill the same SP and BP grant also goes to the actor's
				   // brave_target_idx unit.
				   if (app.brave_skill_flg)
				   {
				   k=app.btl_chr_sp_write[(int)app.brave_target_idx[app.btl_act_que_tbl[0]]];
				   app.btl_chr_sp_write[(int)app.brave_target_idx[app.btl_act_que_tbl[0]]] = app.btl_chr_sp_write[(int)app.brave_target_idx[app.btl_act_que_tbl[0]]] + app.btl_chr_sp_max[(int)app.brave_target_idx[app.btl_act_que_tbl[0]]]/KEY_DIR_6;
				   if (app.btl_chr_sp_write[(int)app.brave_target_idx[app.btl_act_que_tbl[0]]] > app.btl_chr_sp_max[(int)app.brave_target_idx[app.btl_act_que_tbl[0]]])
				   {
				    app.btl_chr_sp_write[(int)app.brave_target_idx[app.btl_act_que_tbl[0]]] = app.btl_chr_sp_max[(int)app.brave_target_idx[app.btl_act_que_tbl[0]]];
				   }
				   app.btl_chr_sp[(int)app.brave_target_idx[app.btl_act_que_tbl[0]]] = app.btl_chr_sp[(int)app.brave_target_idx[app.btl_act_que_tbl[0]]] + (app.btl_chr_sp_write[(int)app.brave_target_idx[app.btl_act_que_tbl[0]]] - k);
				   app.scr_hensu[410+app.scr_hensu[269+app.brave_target_idx[app.btl_act_que_tbl[0]]]]=(short)app.btl_chr_sp[(int)app.brave_target_idx[app.btl_act_que_tbl[0]]];
				   
				   k=app.btl_chr_bp_write[(int)app.brave_target_idx[app.btl_act_que_tbl[0]]];
				   aaa=app.scr_hensu[792+app.scr_hensu[269+app.brave_target_idx[app.btl_act_que_tbl[0]]]]/KEY_DIR_6;
				   if (aaa<1)
				   {
				   aaa=1;
				   }
				   bpw_gauge_add(app,app.brave_target_idx[app.btl_act_que_tbl[0]],app.btl_chr_sp_max[(int)app.brave_target_idx[app.btl_act_que_tbl[0]]]/KEY_DIR_6);
				   chr_bskill_gauge_add(app,app.scr_hensu[269+app.brave_target_idx[app.btl_act_que_tbl[0]]],app.btl_chr_bp_write[(int)app.brave_target_idx[app.btl_act_que_tbl[0]]] -k);
				   }
				   }
				   }
				    else
				   {
				   // Any other zero-amount kind draws pattern 209 rising 2 pixels per frame.
				   draw_ptn_sub(app,209, ( ( d - 90) + multi_dam_pos[(int)app.req_dam_tbl[i][5] * 2] ) - 0, ((( m - ((10)-app.req_dam_tbl[i][3]) * 2) + multi_dam_pos[(int)app.req_dam_tbl[i][5] * 2 + 1]) - 0),100, 100,0);
				   }
				
				// After every branch displayed HP is clamped to 0..max, with non_death_chk turning
				// 0 into 1.
				if (app.btl_chr_hp_write[(int)app.req_dam_tbl[i][0]] <= 0)
				 {
				  app.btl_chr_hp_write[(int)app.req_dam_tbl[i][0]] = 0;
                  if (non_death_chk(app,app.req_dam_tbl[i][0]) != 0)
				  {
					app.btl_chr_hp_write[(int)app.req_dam_tbl[i][0]] = 1;
				  }
				 }
				if (app.btl_chr_hp_write[(int)app.req_dam_tbl[i][0]] > app.btl_chr_hp_max[(int)app.req_dam_tbl[i][0]])
				 {
				 app.btl_chr_hp_write[(int)app.req_dam_tbl[i][0]] = app.btl_chr_hp_max[(int)app.req_dam_tbl[i][0]];
				 }
				
				}
				// Once the countdown passes 0 the slot goes idle at -1, its delay and frame count
				// reset and its btl_dam_moji entries cleared; column 0 keeps its target.
				app.req_dam_tbl[i][3]--;
				app.req_dam_tbl[i][7]++;
				if (app.req_dam_tbl[i][3] < 0)
				{
					app.req_dam_tbl[i][3] = -1;
					app.req_dam_tbl[i][7] = 0;
					app.req_dam_tbl[i][4] = 0;
					for(j=0;j<6;j++)
					{
					app.btl_dam_moji[i][j][0]=-1;
					app.btl_dam_moji[i][j][1]=-1;
					app.btl_dam_moji[i][j][2]=0;
					}
				}
			}
			else
			{
			app.req_dam_tbl[i][4]--;
			}
			}
			else
			{
			// Target without HP: the slot stops at once, columns 3 and 6 at -1 and no delay.
			app.req_dam_tbl[i][3]=-1;
			app.req_dam_tbl[i][6]=-1;
			app.req_dam_tbl[i][4]= 0;
			}
		   }
		}
		
		// When no slot is live, status-change flags are cleared for units whose displayed HP is
		// above 0; fallen units keep theirs.
		if(!app.draw_dam_num_chk)
		{
		   for(i=0;i<app.btl_chr_max;i++)
		   {
		    if(app.btl_chr_hp_write[i]>0&&app.btl_chr_stat_chg_flg[i]!=0)
		    {
		    app.btl_chr_stat_chg_flg[i]=0;
		    }
		   }
		}
		
		
	}
	
	//---------------------------------------------------------
	///*
	///==========================================================
	///概要	ビックリ箱対応
	///引数		app, idx
	///戻り値	なし
	///==========================================================
	///*/
	void hako_break_chk(GameLib app,int idx)
	{
		// Only an enemy whose monster_dat_tbl column KEY_DIR_7 has the SYS_KEY_BUTTON_ON bit and
		// which is not yet opened qualifies.
		if (idx >= app.btl_ply_max&&(app.monster_dat_tbl[(int)idx - app.btl_ply_max][KEY_DIR_7] & SYS_KEY_BUTTON_ON) != 0 && app.kibako_open_chr_flg[(int)idx - app.btl_ply_max] == false)
		{
			// Enemy numbers 340 to 345 inclusive.
			if (app.btl_emy_no[(int)idx - app.btl_ply_max] >= 340 && app.btl_emy_no[(int)idx - app.btl_ply_max] < 346)
			{
				// With btl_chr_agl still 0, plays animation emy_anime_name_tbl[2] on object 8 plus
				// the enemy slot, sets agility from takara_spd, lowers takara_num, starts a
				// KEY_DIR_16 wait and marks the enemy opened so this runs once.
				if (app.btl_chr_agl[idx] == 0)
				{
					btl_obj_animation_req(8 + (idx - app.btl_ply_max), emy_anime_name_tbl[2], 0, (sbyte)0);
					app.btl_chr_agl[idx] = app.takara_spd[(int)idx - app.btl_ply_max];
					app.takara_num--;
					app.takara_op_ani_wait = KEY_DIR_16;
					app.kibako_open_chr_flg[(int)idx - app.btl_ply_max] = true;
				}
			}
		}
	}
	
	/// <summary>
	/// Returns which range-changing equipment group unit idx holds, 1 to 3, or 0. Modes 0, 1 and 2
	/// test one group; -1 tests all in order so a later group wins, e.g. items 73 and 77 give 3;
	/// other modes give 0.
	/// </summary>
	int atk_hani_chg_soubi_chk(GameLib app,int idx,int mode)
	{
		int ret=0;
		if (mode==-1||mode==0)
		{
			if (chr_soubi_chk(app,idx, 74)!=0 || chr_soubi_chk(app,idx,105)!=0 || chr_soubi_chk(app,idx, 135)!=0 || chr_soubi_chk(app,idx, 164)!=0)
			{
			ret=1;
			}
		}
		if (mode==-1||mode==1)
		{
			if (chr_soubi_chk(app,idx, 73)!=0 || chr_soubi_chk(app,idx,103)!=0 || chr_soubi_chk(app,idx, 132)!=0 || chr_soubi_chk(app,idx, 162)!=0 || chr_soubi_chk(app,idx, 292)!=0)
			{
			ret=2;
			}
		}
		if (mode==-1||mode==2)
		{
			if (chr_soubi_chk(app,idx, 77)!=0 || chr_soubi_chk(app,idx,107)!=0 || chr_soubi_chk(app,idx, 137)!=0 || chr_soubi_chk(app,idx, 167)!=0 || chr_soubi_chk(app,idx, 172)!=0)
			{
			ret=3;
			}
		}
		return ret;
	}
	
}
