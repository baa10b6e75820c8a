/*
 * Battle helpers that read and change shared GameLib state: clearing per-character flag bits,
 * showing a pending reflected damage amount once, reading an effect position without disturbing
 * the shared efe_pos buffer, working out a skill's hit count, and rolling a status ailment.
 * btl_status_set first passes the chance through btl_status_rnd_get, then rolls srnd against it.
 */
using UnityEngine;

public partial class gameSystem {
	private void ref_ere_del(GameLib app, int idx) {
		app.btl_chr_flg[idx] &= ~((1 << 13) | (1 << 14) | (1 << 21));
		app.btl_chr_flg2[idx] &= ~(1 << 14);
	}
	private void ref_dam_set(GameLib app, int idx) {
		// Runs only while dam_ref_flg is false and an amount is pending; setting the flag makes
		// later calls do nothing until it is false again.
		if(app.dam_ref_flg==false && app.ref_dam_pt != 0) {
			// The amount goes in negated and the result is negated back.
			app.ref_dam_pt = damage_counter_stop(app,-app.ref_dam_pt,0)*-1;
			dam_draw_req(app,app.btl_act_que_tbl[0],app.ref_dam_pt,8,14,3);
			app.dam_ref_flg = true;
			app.ref_dam_pt = 0;
		}
	}
	private Vector3 tag_pos_vec_get(GameLib app, int idx) {
		int[] bak = new int[3];
		// efe_pos_set overwrites the shared efe_pos, so it is saved here and restored after
		// reading; each coordinate is divided by 100, e.g. 250 becomes 2.5.
		bak[0] = app.efe_pos[0];bak[1] = app.efe_pos[1];bak[2] = app.efe_pos[2];
		efe_pos_set(app,idx,0);
		Vector3 ret = new Vector3(app.efe_pos[0]/100f,app.efe_pos[1]/100f,app.efe_pos[2]/100f);
		app.efe_pos[0] = bak[0];
		app.efe_pos[1] = bak[1];
		app.efe_pos[2] = bak[2];
		return ret;
	}
	private int skl_atk_num_get(GameLib app, int skl_no, int hp, int sp, int mode) {
		int ret = skill_data_tbl[skl_no][11];
		// Column 11 is the base count; with KEY_DIR_SC_DN value N, mode 0 adds a random 0..N, mode
		// 1 keeps the base, other modes add N. The value 99 instead gives 3 to 5 at random, 3, or
		// 5.
		if(skill_data_tbl[skl_no][8] == KEY_ALL_WORK_IDX || skill_data_tbl[skl_no][9] == KEY_ALL_WORK_IDX) {
			if(mode==0){
				if(skill_data_tbl[skl_no][KEY_DIR_SC_DN] == 99) {
					ret = 3 + (int)(srnd(app)%3);
				}else{
					ret += (int)(srnd(app)%((skill_data_tbl[skl_no][KEY_DIR_SC_DN]+1)));
				}
			}else if(mode == 1) {
				if(skill_data_tbl[skl_no][KEY_DIR_SC_DN] == 99) {
					ret = 3;
				}
			}else{
				if(skill_data_tbl[skl_no][KEY_DIR_SC_DN] == 99) {
					ret = 5;
				}else{
					ret += skill_data_tbl[skl_no][KEY_DIR_SC_DN];
				}
			}
		}else if(skill_data_tbl[skl_no][8] == 172) {
			// Picks an HP digit, e.g. hp 1234 with column 11 equal to 2 gives 34/10 = 3.
			if(skill_data_tbl[skl_no][11] == 0) {
				ret = hp%10;
			}else if(skill_data_tbl[skl_no][11] == 1) {
				ret = (hp%10) * 2;
			}else if(skill_data_tbl[skl_no][11] == 2) {
				ret = (hp%100) / 10;
			}else if(skill_data_tbl[skl_no][11] == 4) {
				ret = hp%1000 / 100;
			} else if(skill_data_tbl[skl_no][11] == 5) {
				ret = (hp%100)/10;
			}else if(skill_data_tbl[skl_no][11] == 6) {
				ret = ((hp%100)/10)*3;
			}else if(skill_data_tbl[skl_no][11] == 7) {
				ret = ((hp%100)/10)*6;
			}else if(skill_data_tbl[skl_no][11] == 8) {
				ret = ((hp%1000)/100)*10;
			}else if(skill_data_tbl[skl_no][11] == 9) {
				ret = ((hp%100)/10)*8;
			}else{
				ret = ((hp%1000)/100)*2;
			}
			if(ret <= 0)ret = 1;
		}else if(skill_data_tbl[skl_no][8] == 188) {
			ret = ((sp%100)/10);
		}else if(skill_data_tbl[skl_no][8] == 163) {
			if(app.Attack_Target >= app.btl_ply_max) {
				ret = living_chr_get(app,1);
			}else{
				ret = living_chr_get(app,0);
			}
		}
		// Checked separately, so it overrides the result above; one is subtracted when the acting
		// character is on the counted side.
		if(skill_data_tbl[skl_no][8] == 164) {
			if(app.Attack_Target >= app.btl_ply_max && app.bcombo_ply_flg==false) {
				ret = living_chr_get(app,1);
				if(app.btl_act_que_tbl[0] >= app.btl_ply_max) {
					ret--;
				}
			}else{
				ret = living_chr_get(app,0);
				if(app.btl_act_que_tbl[0] < app.btl_ply_max) {
					ret--;
				}
			}
		}
		if(ret == 0) ret = 1;
		return ret;
	}
	private int btl_status_rnd_get(GameLib app, int idx, int status_idx, int rnd) {
		// A chance of 200 skips the equipment checks; item 247 halves it, e.g. 30 becomes 15.
		if(rnd != 200) {
			if(chr_soubi_chk(app,idx,247) != 0) {
				rnd >>= 1;
			}
			if(status_idx == KEY_DIR_SC_DN && chr_soubi_chk(app,idx,218) != 0) {
				rnd = 0;
			}
			if(chr_soubi_chk(app,idx,114) != 0 || chr_soubi_chk(app,idx,248) != 0) {
				rnd = 0;
			}
		}
		if(idx >= app.btl_ply_max) {
			// Enemies are capped at 10 percent unless btl_esc_flg is set.
			if(app.btl_esc_flg==false && rnd!=200 && rnd > 10) {
				rnd = 10;
			}
			if((app.monster_dat_tbl[idx-app.btl_ply_max][KEY_DIR_7]&SYS_KEY_BUTTON_ON)!=0) {
				if(app.btl_emy_no[idx-app.btl_ply_max] < 340 || app.btl_emy_no[idx-app.btl_ply_max] >= 346) {
					rnd = 0;
				}
			}
			if(app.btl_emy_no[idx-app.btl_ply_max] == 999) {
				rnd = 0;
			}
			if(app.leader_kouka == 9) {
				rnd = 0;
			}
		}
		return rnd;
	}
	private void btl_status_set(GameLib app, int idx, int status_idx, int rnd) {
		rnd = btl_status_rnd_get(app,idx,status_idx,rnd);
		// Hits when srnd%100 is below rnd, so 0 never hits.
		if((int)(srnd(app))%100 < rnd) {
			btl_stat_flg_set(app,idx,1<<status_idx,0);
			app.attack_hit_flg = true;
		}
	}
}
