/*
 * Runs battle bookkeeping on the shared per-slot arrays of GameLib, where slots 0 to btl_ply_max-1
 * are party members and the slots after them are monsters. It covers turn order, hit and critical
 * rolls, damage, fallback targets and queued damage displays. btl_act_que_tbl holds slot indices
 * in acting order: btl_que_tbl_set builds it by agility through que_tbl_fset, and
 * btl_que_chr_pos_set moves one slot within it. atk_hit_chk records a critical as the
 * SYS_KEY_BUTTON_ON bit of other_flg, and btl_damage_get reads that bit back later. dam_draw_req
 * adjusts each amount and files it in req_dam_tbl.
 */
using UnityEngine;

using UnityEngine.UI;

public partial class gameSystem {
	//以下バトル関連
	
	void btl_que_chr_del( GameLib app, int idx )
	{
		int num, a;
		
		// Shifts the entries after idx one step left over the live range btl_chr_max -
		// btl_chr_death, in both tables; the last live entry stays duplicated until
		// btl_que_chr_pos_set overwrites it on reinsertion.
		num = que_tbl_pos_get( app, idx );

		for( a = num + 1 ; a < app.btl_chr_max - app.btl_chr_death ; a++ )
		{
			app.btl_act_que_tbl[a - 1] = app.btl_act_que_tbl[a];
		}
		
		num = que_tbl_pos_get2( app, idx );
		
		for( a = num + 1 ; a < app.btl_chr_max - app.btl_chr_death ; a++ )
		{
			app.btl_act_que_tbl_back[a - 1] = app.btl_act_que_tbl_back[a];
		}
	}
	
	//順番テーブルを調べ要素を返す
	int que_tbl_pos_get( GameLib app, int idx )
	{
		int a;
		
		// Bounded linear search; when idx is absent the bound KEY_DIR_SC_UP itself is returned,
		// which callers read as "not queued".
		for( a = 0 ; a < KEY_DIR_SC_UP && app.btl_act_que_tbl[a] != idx ; a++ );
		return( a );
	}
	
	//順番テーブルを調べ要素を返す
	int que_tbl_pos_get2( GameLib app, int idx )
	{
		int a;
		
		// Same search on the back table; btl_que_chr_del removes from it, but btl_que_chr_pos_set
		// only reinserts into the main table.
		for( a = 0 ; a < KEY_DIR_SC_UP && app.btl_act_que_tbl_back[a] != idx ; a++ );
		return( a );
	}
	
	void btl_que_chr_pos_set( GameLib app, int idx, int set_idx)
	{
		int a;
		
		// Only strictly negative HP skips the move; a slot at exactly 0 HP is still repositioned.
		if( app.btl_chr_hp[idx] < 0 )
		{
			return;
		}
		
		
		if( que_tbl_pos_get( app, idx ) >= KEY_DIR_SC_UP )
		{
			return;
		}
		
		btl_que_chr_del( app, idx );
		
		// Walks down from the last live slot, shifting entries right until it reaches set_idx.
		// Example: [3,1,4,2], move 4 to position 1: the delete gives [3,1,2,2], the shift gives
		// [3,1,1,2], and placing 4 gives [3,4,1,2].
		for( a = (app.btl_chr_max - app.btl_chr_death) - 1 ; a >= 0 ; a-- )
		{
			if( a <= set_idx )
			{
				app.btl_act_que_tbl[a] = (short)idx;
				break;
			}else if( a > 0 )
			{	
				app.btl_act_que_tbl[a] = app.btl_act_que_tbl[a - 1];
			}
		}
		// In tutorial battles all 12 action timers restart from zero after any reorder.
		if( app.btl_tut_flg != 0 )
		{
			for( a = 0 ; a < 12 ; a++ )
			{
				app.btl_act_que_time_cnt[a] = 0;
			}
		}
	}
	
	void btl_que_chr_pos_ini_init( GameLib app )
	{
		int a; 
		
		for( a = 0 ; a < KEY_DIR_SC_UP ; a++ )
		{
			// -1 marks a position with no requested character.
			app.btl_que_chr_pos_ini[a] = -1;
		}	
	}
	
	void btl_que_chr_pos_ini_chk( GameLib app )
	{
		int a; 
		
		for( a = 0 ; a < KEY_DIR_SC_UP ; a++ )
		{
			// Array index a is the target queue position; requests run in ascending order, so a
			// later move can shift where an earlier one landed.
			if( app.btl_que_chr_pos_ini[a] != -1 )
			{
				btl_que_chr_pos_set( app, app.btl_que_chr_pos_ini[a], a );
			}
		}
	}

	void btl_chr_clear( GameLib app, int idx )
	{
		// Drops every temporary battle effect: flags are cleared except the masked bits of flg2
		// and flg3, buffs are zeroed, and base stats are restored from the *_keep copies.
		app.btl_chr_flg[idx] = 0;
		unchecked{ app.btl_chr_flg2[idx] &= 0x0D400400;}
		app.btl_chr_flg3[idx] &= 0x00010000;
		app.btl_chr_stat[idx] = 0;
		app.btl_chr_add_str[idx] = 0;
		app.btl_chr_add_def[idx] = 0;
		app.btl_chr_add_agl[idx] = 0;
		app.btl_chr_add_mnd[idx] = 0;
		app.btl_chr_add_mdef[idx] = 0;
		app.btl_chr_add_str2[idx] = 0;
		app.btl_chr_add_def2[idx] = 0;
		app.btl_chr_add_agl2[idx] = 0;
		app.btl_chr_add_mnd2[idx] = 0;
		app.btl_chr_add_mdef2[idx] = 0;
		app.btl_chr_atk2[idx] = 0;
		app.btl_chr_mnd2[idx] = 0;
		app.btl_chr_mdef2[idx] = 0;
		
		app.btl_chr_alpha[idx] = 100;
		app.btl_chr_alpha_now[idx] = 1;
		app.btl_chr_str[idx] = app.btl_chr_str_keep[idx];
		app.btl_chr_def[idx] = app.btl_chr_def_keep[idx];
		app.btl_chr_mnd[idx] = app.btl_chr_mnd_keep[idx];
		app.btl_chr_mdef[idx] = app.btl_chr_mdef_keep[idx];
		app.btl_chr_agl[idx] = app.btl_chr_agl_keep[idx];
		app.kp_add_fuyuu_ofs_y[idx] = 0;
		app.btl_up_damage[idx] = 0;
		int a;
		// Every status counter below KEY_DIR_19 is zeroed as well.
		for( a = 0 ; a < KEY_DIR_19 ; a++ )
		{
			stat_counter_set( app , idx , a , 0 , 0 );
		}
	}
	
	int cha_skill_master_chk( GameLib app, int cha, int skill_no )
	{
		int idx = 0;
		int a;
		
		for( a = 0 ; a < 74 ; a++ )
		{
			// Returns 1 if any of bits 1 to 74 is set in this character's block of scr_hensu,
			// which starts at 602 + cha * KEY_DIR_1; otherwise it returns 0.
			if( sint_bit_get( app , app.scr_hensu , 602 + cha * KEY_DIR_1 , KEY_DIR_1 , a + 1 ) != 0 )
			{
				idx = 1;
				break;
			}
		}
		return( idx );
	}
	void jskill_chk( GameLib app, int idx )
	{
		// Raised only while this method applies innate abilities and lowered at the end.
		app.jskl_set_flg = true;
		if( idx < app.btl_ply_max )
		{
			int work=app.scr_hensu[269 + idx];
					// Example: scr_hensu[KEY_DIR_4] = 3 and scr_hensu[KEY_DIR_5] = 2 give 3*3+2 =
					// 11, which triggers the counter.
					if( app.scr_flg[142] != 0 && ( app.scr_hensu[KEY_DIR_4] * 3 + app.scr_hensu[KEY_DIR_5] ) == 11 )
					{
						dcount_dat_set( app , idx , 5 , 0 );
					}
		}else
		{
			// Monster slot idx reads row idx - btl_ply_max of monster_dat_tbl; bits in column
			// KEY_DIR_7 become battle flags.
			if( ( app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_7] & ( KEY_DIR_2 ) ) != 0 )
			{
				app.btl_chr_flg2[idx] |= 0x0040000;
			}
			
			if( ( app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_7] & 0x0001000 ) != 0 )
			{
				app.btl_chr_flg2[idx] |= 0x00000004;
				app.btl_chr_stat[idx] |= 0x0004000;
				// Status counter KEY_DIR_17 starts and caps at 99.
				stat_counter_set( app , idx , KEY_DIR_17 , 99 ,  99 );
				if( app.emy_heni_flg )
				{
					app.cam_fuyuu_flg = true;
				}
			}
			
			if( ( app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_7] & KEY_DIR_18 ) != 0 )
			{
				app.btl_chr_flg[idx] |= 0x0002000;
				stat_counter_set( app , idx , 7 , 5 , 5 );
			}
			
		}
		app.jskl_set_flg = false;
	}
	
	int btl_damage_get( GameLib app, int use_idx, int target_idx , int mode )
	{
		int w1, damage = 0, check;
		// Defence, mind and magic defence include their temporary bonuses.
		int def=app.btl_chr_def[target_idx] + app.btl_chr_def2[target_idx] ;
		int mnd=app.btl_chr_mnd[use_idx] + app.btl_chr_mnd2[use_idx] ;
		int mdef=app.btl_chr_mdef[target_idx] + app.btl_chr_mdef2[target_idx] ;
		int vit=app.btl_chr_vit[target_idx];
		int work=0;
		
		
		w1  = app.btl_chr_str[use_idx] + app.btl_chr_atk2[use_idx];
		if( app.brave_skill_flg )
		{
			// A brave skill adds half of the partner's mind and attack to the user's.
			mnd += ( app.btl_chr_mnd[(int)app.brave_target_idx[use_idx]] + app.btl_chr_mnd2[(int)app.brave_target_idx[use_idx]] ) / 2;
			w1 += ( app.btl_chr_str[(int)app.brave_target_idx[use_idx]] + app.btl_chr_atk2[(int)app.brave_target_idx[use_idx]] ) / 2;
		}

		if( app.btl_com_dat == 9 || app.btl_com_dat == 2 )
		{
			// Commands 9 and 2 with a skill index of 74 or more replace the caller's mode: magical
			// for skill code 118, a -9 entry, or command 2; physical otherwise.
			if( app.skillIdxSta >= 74 )
			{
				mode = 0;
				if( skill_data_tbl[app.skillIdxSta][9] == 118 || skill_data_tbl[app.skillIdxSta][KEY_DIR_SC_UP] == ( -9 ) || app.btl_com_dat == 2 )
				{
					mode = 1;
				}
			}
		}
		
		if( mode == 0 )
		{
			// Negative defence marks a special target. Skill code 79 returns column 7 as a fixed
			// amount, and a non-critical hit returns only 0 or 1.
			if( app.btl_chr_def[target_idx] <= -1 )
			{
				if( skill_data_tbl[app.skillIdxSta][8] == 79 )
				{
					damage = skill_data_tbl[app.skillIdxSta][7];
					return damage;
				}else if( ( app.other_flg & SYS_KEY_BUTTON_ON ) == 0 && !app.renkei_atk_clr_flg[use_idx] && !app.nor_atk_cri_flg[target_idx] )
				{
					// There is a 70% chance of 0, which also clears attack_hit_flg.
					check = 1;
					if( ( srnd( app ) % 100 ) < 70 )
					{
						app.attack_hit_flg = false;
						check = 0;
					}
					return check;
				}else
				{
					// A critical still hits, with defence treated as 100.
					def = 100;
				}
			}
		}else if( app.btl_chr_def[target_idx] == -1 )
		{
			// In magic mode only a defence of exactly -1 triggers the 0-or-1 result.
			check = 1;
			if( ( srnd( app ) % 100 ) < 70 )
			{
				app.attack_hit_flg = false;
				check = 0;
			}
			return check;
		}
		
		if( skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_24 )
		{
			if( app.btl_esc_flg || target_idx < app.btl_ply_max )
			{
				// Percentage hit on the target's HP. Example: HP 250 and column 11 = 40 give 100,
				// then damage_counter_stop applies, and a guarding party target halves the result.
				check = skill_data_tbl[app.skillIdxSta][11];
				int hp=app.btl_chr_hp_write[target_idx] ;
				check = hp * check / 100 ;
				check = damage_counter_stop( app , check , 0 );
		 		
				if( ( app.btl_chr_flg[target_idx] & ( 1 ) ) != 0 && target_idx < app.btl_ply_max )
				{
					check /= 2;
				}
				return check;
			}
		}
		
		if( skill_data_tbl[app.skillIdxSta][8] == 254 )
		{
			// A monster with a captured character deals damage equal to that character's HP.
			if( use_idx >= app.btl_ply_max && app.hokaku_chr_idx[use_idx - app.btl_ply_max] != -1 )
			{
				return app.btl_chr_hp_write[(int)app.hokaku_chr_idx[use_idx - app.btl_ply_max]];
			}
		}else if( skill_data_tbl[app.skillIdxSta][8] == 70 )
		{
			// With a column-11 percent chance, the target is left at 1 HP.
			if( ( srnd( app ) % 100 ) < skill_data_tbl[app.skillIdxSta][11] )
			{
				if( app.btl_esc_flg || target_idx < app.btl_ply_max )
				{
					app.dam_limit_flg = true;
					app.hinshi_hit_flg = true;
					check=app.btl_chr_hp_write[target_idx] - 1;
					if( japan )
					{
						btl_msg_log_set( app, "急所に当たった！！", "", KEY_DIR_16 );
					}else
					{
						btl_msg_log_set( app, "Critical!", "", KEY_DIR_16 );
					}
					return check;
				}
			}
		}
		
		app.dam_limit_flg = true;
		if( mode != 0 )
		{
			// Squared stat over defence. Example: attack 50 against defence 25 gives 2500/25 =
			// 100.
			damage = mnd*mnd/mdef;
			damage=add_para_hosei_dam_get( app , use_idx, target_idx, damage , mode );
		}else
		{
			damage = w1*w1/def;
			damage=add_para_hosei_dam_get( app , use_idx, target_idx, damage , mode );
			if( use_idx < app.btl_ply_max )
			{
				work=app.scr_hensu[269+use_idx];
				// Row penalties apply unless the scr_hensu[514+work] and flg2 checks both pass.
				// Example: 100 from an attacker in row 1 becomes 75, then a target in row 2 takes
				// it to 50.
				if( app.scr_hensu[514+work] < 0 || ( app.btl_chr_flg2[use_idx] & (0x40000000) ) == 0 )
				{
					if( app.btl_chr_pos[use_idx] == 1 )
					{
						damage -= damage/4 ;
					}else if( app.btl_chr_pos[use_idx] == 2 )
					{
						damage -= damage/3 ;
					}
					if( app.btl_chr_pos[target_idx] == 2)
					{
						damage -= damage/3 ;
					}else if( app.btl_chr_pos[target_idx] == 1 )
					{
						damage -= damage/4 ;
					}
				}
				if( target_idx < app.btl_ply_max )
				{
					// Party-on-party physical damage is cut to a quarter.
					damage /= 4;
				}
			}else
			{
				if( !app.brave_skill_flg )
				{
					// A monster's own row is ignored during a brave skill.
					if( app.btl_chr_pos[use_idx] == 2 )
					{
						damage -= damage/3 ;
					}else if( app.btl_chr_pos[use_idx] == 1 )
					{
						damage -= damage/4 ;
					}
				}
				if( app.btl_chr_pos[target_idx] == 2)
				{
					damage -= damage/3 ;
				}else if( app.btl_chr_pos[target_idx] == 1 )
				{
					damage -= damage/4 ;
				}
			}
		}
		
		if( app.btl_com_dat == 9 || app.btl_com_dat == 2 || mode != 0 )
		{
			// Element bonuses apply only to skill commands and magic.
			damage = zoku_hosei_chk( app, use_idx, target_idx, damage );
		}
		if( ( app.other_flg & SYS_KEY_BUTTON_ON ) != 0 || app.renkei_atk_clr_flg[use_idx] || app.nor_atk_cri_flg[target_idx] )
		{
			// A critical adds 50% first.
			damage += damage/2;
			// Jitter is uniform in -damage/10 to +damage/10. Example: 150 gives 15, so srnd % 31 -
			// 15.
			check = ( srnd( app ) % ( ( damage / 10 * 2 ) + 1 ) - damage / 10 );
			damage += check;
			
			if( target_idx < app.btl_ply_max )
			{
				// Party targets subtract a quarter of vitality on a critical and a fifth
				// otherwise.
				damage -= vit/4 ;
			}
			// Queues a zero-amount display with flag 3 for the critical.
			dam_draw_req( app ,target_idx , 0 , 3 , 4 , 0 );
		}else
		{
			check = ( srnd( app ) % ( ( damage / 10 * 2 ) + 1 ) - damage / 10 );
			damage += check;
			
			if( target_idx < app.btl_ply_max )
			{
				damage -= vit/5 ;
			}
		}
		if( ( app.btl_chr_flg[target_idx] & ( 1 ) ) != 0 && target_idx < app.btl_ply_max )
		{
			// Flag bit 1 on a party target halves the final amount.
			damage >>= 1;
		}
		
		if( skill_data_tbl[app.skillIdxSta][8] != KEY_DIR_10 )
		{
			// Skill code KEY_DIR_10 bypasses the damage_counter_stop clamp.
			damage = damage_counter_stop( app , damage , 0 );
		}
		
		return damage;
		
	}


		int zoku_hosei_chk( GameLib app, int use_idx, int target_idx, int damage )
		{
			int a;
			// Each row pairs a skill element bit with the monster element it beats: bit 1 against
			// element 2, bit 2 against element 1.
			int[,] zoku_tbl={{1,2,1,2},{2,1,2,1} };
			if( skill_data_tbl[app.skillIdxSta][1] != 0 )
			{
				if( target_idx >= app.btl_ply_max  )
				{
					if( app.btl_mst_zoku[target_idx - app.btl_ply_max] != 0 )
					{
						for( a = 0 ; a < 2 ; a++ )
						{
							if( ( skill_data_tbl[app.skillIdxSta][1] & zoku_tbl[a,0] ) != 0 && app.btl_mst_zoku[target_idx - app.btl_ply_max] == zoku_tbl[a,1] )
							{
								// A monster has one element, so at most one row matches and adds
								// 25%. Example: 80 becomes 100.
								damage += damage >> 2;
							}
						}
					}
				}
			}
			return damage;
		}

		int renkei_set( GameLib app, int tag ){
			int a,b=0;
			// other_flg and atk_btl_wait are saved so each joiner's hit roll cannot overwrite the
			// actor's own critical state.
			short work=app.other_flg;
			sbyte rend=app.atk_btl_wait;
			int wt=6;
			app.atk_btl_wait=5;
			for( a = 0 ; a < app.btl_ply_max ;a++ ){
				// Each party member other than the actor and tag may join if alive, free of the
				// listed statuses and flags, holding item 291 and facing forward, on a 50% roll.
				if( a != app.btl_act_que_tbl[0] && app.btl_chr_hp[a] > 0 && 
				( app.btl_chr_stat[a] & ( 0x8D00 ) ) == 0 && ace_soubi_chk( app , a , 291 ) != 0 && 
				( app.btl_chr_flg2[a] & ( 0x00080000 | 0x40000000 ) ) == 0 && tag != a && app.btl_chr_vector[a] == 0 && 
				( app.btl_chr_flg[a] & ( 0x0020000 | 0x0080000 | 0x1000000 ) ) == 0 && ( srnd( app ) % 100 ) < 50 )
				{
					// flg2 bit 0x80000 marks the member as a joiner and blocks a second join.
					app.btl_chr_flg2[a] |= 0x0080000 ;
					app.other_flg &= ~(SYS_KEY_BUTTON_ON);
					// Mode 2 keeps atk_hit_chk from starting a nested chain.
					atk_hit_chk( app, a , tag , 2 );
					app.renkei_atk_hit_flg[a] = app.attack_hit_flg;
					app.renkei_atk_clr_flg[a] = false;
					if( ( app.other_flg & SYS_KEY_BUTTON_ON ) != 0 )
					{
						app.renkei_atk_clr_flg[a] = true;
					}
					app.renkei_atk_chr_idx[a] = (sbyte)tag ;
					
					if( app.attack_hit_flg && !app.btl_auto_flg_chg_chk_flg && app.sys_save[KEY_DIR_8] == 1 && !app.btl_auto_flg )
					{
						// Monsters use display objects 8 + monster slot; party members use the
						// object numbered by their character id in scr_hensu[269+slot].
						Vector3 v3 = GSYS.cobj_data_obj[8+tag-app.btl_ply_max].transform.position;
						Vector3 v4 = GSYS.cobj_data_obj[0+app.scr_hensu[269+a]].transform.position;
						v3.z+=1.5f;
						v3.x-=1.0f+app.btl_chr_width[tag]*105/100/200f;
						// The joiner dashes to the target and returns 30 frames later.
						btl_chr_trans_req_set( app, a , v3, 10 , app.atk_btl_wait , 0+wt );
						btl_chr_trans_req_set( app, a , v4, 10 , app.atk_btl_wait , 30+wt );
						app.battle_efe_idx=(short)btl_nor_atk_efe_set( app , a , tag+1 , wt );
					}
					// Joiners are staggered by 6 frames. Example: the second joiner has wt 12 and
					// animates at 12, 15 and 22.
					btl_animation_req2( app , app.scr_hensu[269+a] , 11 , 0 , 0 , wt );
					btl_animation_req2( app , app.scr_hensu[269+a] , 12 , 0 , 0 , wt + 3 );
					btl_animation_req2( app , app.scr_hensu[269+a] , 0 , 0 , 0 , wt + 10 );
					
					b++;
					wt+=6;
					
				}
			}
			
			// Restores the actor's critical bit and forces attack_hit_flg back to true.
			app.other_flg = work;
			app.attack_hit_flg=true;
			if( b != 0 )
			{
				// When anyone joined, the actor is marked as a chain participant too and keeps its
				// critical as renkei_atk_clr_flg.
				app.btl_chr_flg[app.btl_act_que_tbl[0]] &= ~(0x0002);
				app.btl_chr_flg2[app.btl_act_que_tbl[0]] |= 0x0080000 ;
				app.renkei_atk_clr_flg[app.btl_act_que_tbl[0]] = false;
				if( ( app.other_flg & SYS_KEY_BUTTON_ON ) != 0 )
				{
					app.renkei_atk_clr_flg[app.btl_act_que_tbl[0]] = true;
				}
				if( !app.btl_auto_flg_chg_chk_flg && app.sys_save[KEY_DIR_8] == 1 && !app.btl_auto_flg )
				{
					app.battle_efe_idx=(short)btl_nor_atk_efe_set( app , app.btl_act_que_tbl[0] , tag+1 , 0 );
				}
				app.other_flg &= ~(SYS_KEY_BUTTON_ON);
			}
			app.atk_btl_wait=rend;
			// Returns the number of joiners; nonzero triggers the item 291 message.
			return b;

		}
		
		void skl_critical_chk( GameLib app, int idx , int tag )
		{
			int work=3, wep;
			
			app.atk_critical_flg=false;
			// Criticals roll only against monsters without the special negative defence.
			if( tag >= app.btl_ply_max && app.btl_chr_def[tag] > -1 )
			{
				if( idx < app.btl_ply_max )
				{
					// Base 3%, plus the KEY_DIR_10 value of the weapon held by the character in
					// scr_hensu[1694 + character id]. Example: a weapon value of 7 gives a 10%
					// chance.
					wep=get_wep_param_chk( app , app.scr_hensu[1694 + app.scr_hensu[269+idx]] , KEY_DIR_10 );
					if( wep != -1 )
					{
						work+=wep;
					}
				}
				if( app.brave_skill_flg )
				{
					wep=get_wep_param_chk( app , app.scr_hensu[1694 + app.scr_hensu[269+app.brave_target_idx[idx]]] , KEY_DIR_10 );
					if( wep != -1 )
					{
						work+=wep;	
					}
				}
				if( ( srnd( app ) % 100 ) < work )
				{
					app.atk_critical_flg=true;
				}
			}
		}

		void atk_hit_chk( GameLib app, int idx, int target , int mode )
		{
			int work=3, miss, wep;
			
			// miss is the miss chance and work the critical chance, both in percent.
			miss=2;
			if( ( app.btl_chr_flg2[idx] & ( 0x20000000) ) != 0 )
			{
				work=100;
			}
			if( idx < app.btl_ply_max )
			{
				wep=get_wep_param_chk( app , app.scr_hensu[1694 + app.scr_hensu[269+idx]] , KEY_DIR_10 );
				if( wep != -1 )
				{
					work+=wep;
				}
			}
			if( chr_soubi_chk( app , target , 84 ) != 0 || chr_soubi_chk( app , target , 222 ) != 0 )
			{
				miss=100;
			}
			// Item 133 on the attacker sets the miss chance to 0, even when the target's item 84
			// or 222 raised it to 100.
			if( chr_soubi_chk( app , idx , 133 ) != 0 )
			{
				miss=0;
			}
			if( app.leader_kouka == 10 && target >= app.btl_ply_max )
			{
				miss += KEY_DIR_ANA_ALL;
			}else if( app.leader_kouka == 11 && idx >= app.btl_ply_max )
			{
				work += KEY_DIR_ANA_ALL;
			}
			if( ( app.btl_chr_flg2[target] & (0x08000000) ) != 0 && chr_soubi_chk( app , idx , 273 ) != 0 )
			{
				work += 30;
			}
			
			// Clears the previous result before rolling; on tutorial battles the attack always
			// hits without a critical.
			app.other_flg&=~(SYS_KEY_BUTTON_ON);
			app.nor_atk_hit_flg[target] = false;
			app.nor_atk_cri_flg[target] = false;
			app.attack_hit_flg=true;
			if( app.btl_tut_flg != 0 )
			{
				return;
			}
			// Two separate rolls: the miss roll first, and the critical roll only when the attack
			// did not miss.
			if( ( srnd( app ) % 100 ) < miss ){
				app.attack_hit_flg=false;
			}else if( ( srnd( app ) % 100 ) < work )
			{
				app.other_flg|=SYS_KEY_BUTTON_ON;
			}
			// These target statuses force a hit after the rolls.
			if( ( app.btl_chr_stat[target] & ( 0x0100 | 0x0C00 ) ) != 0 )
			{
				app.attack_hit_flg=true;
			}

			// Only a mode-0 party hit on a monster, with other_flg bit 8 clear, can start a chain
			// attack.
			if( idx < app.btl_ply_max && (app.other_flg & 0x0008) == 0 && 
				mode == 0 && app.attack_hit_flg && target >= app.btl_ply_max && 
				renkei_set( app , target ) != 0 )
					
			{
				item_kouka_msg_set( app, 291 , 0 );
			}
			
		}
		
		short target_reset( GameLib app, int idx , int mode )
		{
			int tag=0, loop, wk, targt_cnt,area;

			area=4;
			int area_max=area+9;
			// A living, unflagged target is returned unchanged; otherwise a replacement comes from
			// the same side.
			if( app.btl_chr_hp[idx] <= 0 || ( app.btl_chr_flg[idx] & ( 0x01000000 ) ) != 0 )
			{
				
				tag=app.btl_ply_max;loop=app.btl_chr_max;
				if( idx < app.btl_ply_max )
				{
					tag=0;loop=app.btl_ply_max;
				}
				wk=tag;
				// Mode 3 prefers the first candidate in row 0; if none qualifies, it falls through
				// to the random pick below.
				if( mode == 3 ){
					for( ; tag < loop ; tag++ )
					{
						if( app.btl_chr_hp[(int)tag] > 0 && ( app.btl_chr_flg[(int)tag] & ( 0x01000000 ) ) == 0 
						&& app.btl_chr_pos[(int)tag] != 2 && app.btl_chr_pos[(int)tag] != 1 )
						{
							break;
						}
					}
					if( tag != loop )
					{
						return (short)tag;
					}
					tag=wk;
				}
				if( mode == 0 )
				{
					idx=0;
					
					for( ; tag < loop ; tag++ )
					{
						targt_cnt=tag;
						// On the monster side, areas 4 to 12 are scanned in order for a living
						// monster; if the scan runs out, the side's first slot is used.
						if( wk == app.btl_ply_max )
						{	
							
							while( true )
							{
								targt_cnt=wk;
								
								for( ; targt_cnt < loop ; targt_cnt++ )
								{
									if( area == app.btl_chr_area[(int)targt_cnt] && app.btl_chr_hp[(int)targt_cnt] > 0 && 
										( app.btl_chr_flg[(int)targt_cnt] & ( 0x01000000 ) ) == 0 )
									{
										break;
									}
									
								}	
								if( targt_cnt != loop )
								{
									break;
								}
								area++;
								if( area >= area_max )
								{
									if( wk == app.btl_ply_max )
									{
										area=4;
									}else
									{
										area=0;
									}
									targt_cnt=wk;
									break;
								}
							}
						}
						
						// If no candidate is alive, idx stays 0.
						if( app.btl_chr_hp[(int)targt_cnt] > 0 && ( app.btl_chr_flg[targt_cnt] & ( 0x01000000 ) ) == 0 )
						{
							idx=targt_cnt;
							break;
						}
					}
				}else
				{	
					while( true )
					{
						idx=-1;
						tag=wk;
						targt_cnt=0;
						for( ; tag < loop ; tag++ )
						{
							if( app.btl_chr_hp[(int)tag] > 0 && ( app.btl_chr_flg[tag] & ( 0x01000000 ) ) == 0 )
							{
								targt_cnt++;
								// Each living candidate is taken with a KEY_DIR_ANA_ALL percent
								// chance and passes repeat until one is chosen, so earlier slots
								// are favoured; with nobody alive the side's first slot is
								// returned.
								if( ( srnd( app ) % 100 ) < KEY_DIR_ANA_ALL )
								{
									idx = tag;
									break;
									
								} 
							}
							
						}
						if( idx != -1 )
						{
							break;
						}
						if( targt_cnt == 0 )
						{
							idx=wk;
							break;
						}
					}
				}
			}
			return (short)idx;
		}
		
		//mode1 味方 2敵　他　最初の引き継ぎ無し
		void btl_que_tbl_set( GameLib app, int mode )
		{
			int tag;
			
			app.moji_time=6;
			if( mode == 1 )
			{
				// Each branch seeds the first slot of each block before que_tbl_fset sorts the
				// block, as that method requires.
				app.btl_moji_flg|=4;
				app.btl_act_que_tbl[0] = 0;
				que_tbl_fset( app, 0, 0, app.btl_ply_max );
				app.btl_act_que_tbl[app.btl_ply_max] = app.btl_ply_max;
				que_tbl_fset( app, app.btl_ply_max, app.btl_ply_max, app.btl_emy_max );
				act_time_ini( app, 2 );
				for( tag = app.btl_ply_max ; tag < app.btl_chr_max ; tag++ )
				{
					app.btl_chr_vector[tag] = 1;
					// Monsters are turned round: vector becomes 1 and the x scale is negated to
					// mirror them.
					M_postScale(  8+tag-app.btl_ply_max  , app.btl_chr_scale[tag,0]*-1.0f, app.btl_chr_scale[tag,1], app.btl_chr_scale[tag,2] );
				}
				
				
			}else if( mode == 2 )
			{
				app.btl_moji_flg|=8;
				app.btl_act_que_tbl[0] = app.btl_ply_max;
				que_tbl_fset( app, 0, app.btl_ply_max, app.btl_emy_max );
				app.btl_act_que_tbl[app.btl_emy_max] = 0;
				que_tbl_fset( app, app.btl_emy_max, 0, app.btl_ply_max );
				for( tag = 0 ; tag < app.btl_ply_max ; tag++ )
				{
					app.btl_chr_vector[tag] = 1;
					// Party rows swap: row 0 becomes 1, and any other row becomes 0.
					if( app.btl_chr_pos[tag] == 0 )
					{
						app.btl_chr_pos[tag] = 1;
					}else
					{
						app.btl_chr_pos[tag] = 0;
					}
					btl_chr_pos_reset( app , tag , 0 , app.btl_chr_pos[tag] * (-.5f) , 1.5f , 1.5f , 1.5f );
					M_postScale( 0+app.scr_hensu[269+tag] , app.btl_chr_scale[tag,0]*-1.0f, app.btl_chr_scale[tag,1], app.btl_chr_scale[tag,2] );
				}
				act_time_ini( app, 3 );
			}else
			{
				// A normal start sorts every slot together with no text delay.
				app.btlaniTime=0;
				app.moji_time=0;
				app.btl_act_que_tbl[0] = 0;
				que_tbl_fset( app, 0, 0, app.btl_chr_max );
				act_time_ini( app, 0 );
				act_time_ini( app, 1 );
			}
	
		}

		void que_tbl_fset( GameLib app, int str_idx, int min_idx, int  max  )
		{
			int tag, tag2, val, check;
			// Insertion sort by descending agility of slots min_idx..min_idx+max-1 into queue
			// positions from str_idx. Example: agilities 10, 30, 20 give [1,2,0].
			for( tag = 1 ; tag < max ; tag++ )
			{
				tag2=tag-1;
				for( ; tag2 >= 0 ; tag2-- )
				{
					val=app.btl_chr_agl[(int)app.btl_act_que_tbl[tag2+str_idx]];
					check=app.btl_chr_agl[tag+min_idx];
					// The strict comparison keeps ties in ascending slot order.
					if( val < check )
					{
						// The index reduces to tag2+1, so this shifts the compared entry up by
						// one.
						app.btl_act_que_tbl[tag-( tag-(tag2+1) )+str_idx] = app.btl_act_que_tbl[tag2+str_idx];
					}else{
						break;
					}
				}
				app.btl_act_que_tbl[tag2+1+str_idx] = (short)(tag+min_idx);
			}
		}
		
		int dam_draw_req( GameLib app, int idx , int damage , int flg , int time , int wait )
		{
			int a,b;
			// old_idx is the source that receives counters: the current actor, or Attack_Target
			// when other_flg bit 8 is set.
			int old_idx=app.btl_act_que_tbl[0];
			if(( app.other_flg & 8) != 0 )
			{
				old_idx=app.Attack_Target;
			}
			
			// Negative amounts go through clamping, nullifying and reflection; flags KEY_DIR_12
			// and 8 skip all of it.
			if( damage < 0 )
			{
				if( flg != KEY_DIR_12 && flg != 8 )
				{
					// Clamps the magnitude with damage_counter_stop and keeps the sign.
					damage=damage_counter_stop( app , damage*(-1) , 0 )*(-1);
					if( damage < 0 )
					{	
						if( ( app.btl_chr_flg[idx] & 1 ) != 0 && idx >= app.btl_ply_max )
						{
							damage = -1;
						}
						if( app.btl_com_dat == 1 || app.btl_com_dat == 9 )
						{
							if( ( app.btl_chr_flg2[idx] & ( 0x00010000 ) ) != 0 && flg != 24 )
							{
								// Flag 24 marks a reflected amount; the flg != 24 checks stop
								// reflections from bouncing back.
								dam_draw_req( app , old_idx ,  damage , 24 , time , wait );
								damage = 0;
							}else if( app.leader_kouka == 6 && idx >= app.btl_ply_max )
							{
								damage = 0;
							}else if( ( app.btl_chr_flg2[idx] & ( 0x00000080 ) ) != 0 )
							{
								damage = -1;
							}else 
							{
								if( app.btl_com_dat == 9 )
								{
									
								}else if( app.btl_com_dat == 1 && chr_soubi_chk( app , idx , 217 ) != 0 && flg != 24 )
								{
									// Item 217 sends a copy back with KEY_DIR_5 more delay and
									// keeps the original amount.
									dam_draw_req( app , old_idx ,  damage , 24 , time , KEY_DIR_5 + wait );
								}
							}
						}else if( app.btl_com_dat == 2 )
						{
							if( app.leader_kouka == 7 && idx >= app.btl_ply_max )
							{
								damage=0;
							}else if( ( app.btl_chr_flg2[idx] & ( 0x00008000 ) ) != 0 )
							{
								damage=-1;
							}else if( ( app.btl_chr_flg2[idx] & ( 0x00004000 ) ) != 0 && flg != 24 && !app.bcombo_ply_flg )
							{
								dam_draw_req( app , old_idx ,  damage , 24 , time , wait );
								damage = 0;
							}
							// Items 219 and 220 nullify skills carrying element bit 1 or 2.
							if( chr_soubi_chk( app , idx , 219 ) != 0 && ( skill_data_tbl[app.skillIdxSta][1] & 1 ) != 0 )
							{
								damage=0;
							}else if( chr_soubi_chk( app , idx , 220 ) != 0 && ( skill_data_tbl[app.skillIdxSta][1] & 2 ) != 0 )
							{
								damage=0;
							}
						}
						if( ( app.btl_chr_flg[idx] & ( 0x00400000 | 0x40000000 ) ) != 0 )
						{
							damage = 0;
						}
						if( damage < 0 )
						{	
							if( chr_soubi_chk( app , (idx) , 236 ) != 0 )
							{
								// Item 236 queues a recovery of a tenth of the hit, at least 1.
								// Example: -75 gives 7.
								a=damage/10*-1;
								if( a <= 0 )
								{
									a=1;
								}
								dam_draw_req( app , (idx) , a , 1 , 14, wait+10 );
							}
							if( ( app.btl_chr_flg3[idx] & ( KEY_DIR_18 ) ) != 0 && flg != 24 )
							{
								// Sends double the amount, clamped, back to the source.
								a=damage_counter_stop( app , damage*(-2) , 0 )*(-1);
								dam_draw_req( app , old_idx ,  a , 24 , time , wait );
							}
						}
					}
				}
			}else if( damage > 0 )
			{
				if( flg == 0 )
				{
					// Positive amounts can be doubled by items 166, 275 and 276, and each doubling
					// stacks.
					if( app.btl_com_dat == 2 && chr_soubi_chk( app , old_idx , 166 ) != 0 )
					{
						damage+=damage;
					}
					if( chr_soubi_chk( app , idx , 275 ) != 0 )
					{
						damage+=damage;
					}
				}
				if( chr_soubi_chk( app , idx , 276 ) != 0 && flg == 1 )
				{
					damage+=damage;
				}
				damage=damage_counter_stop( app , damage , 1 );
			}

			// Takes the first free row, marked by -1 in column 0; if all 900 rows are used,
			// nothing is queued but the adjusted amount is still returned.
			for( a = 0 ; a < 900 ; a++ )
			{
				if( app.req_dam_tbl[a][0] == -1 )
				{
					app.req_dam_tbl[a][0]=(short)idx;
					app.req_dam_tbl_num[a]=damage;
					app.req_dam_tbl[a][2]=(short)flg;
					app.req_dam_tbl[a][3]=(short)time;
					app.req_dam_tbl[a][6]=app.req_dam_tbl[a][3];
					// The delay includes this slot's btl_req_wait_time; column 6 keeps a copy of
					// the duration.
					app.req_dam_tbl[a][4]=(short)(wait+app.btl_req_wait_time[idx]);
					app.req_dam_tbl[a][5]=app.dam_draw_position;
					app.req_dam_tbl[a][1]=(short)old_idx;
					app.req_dam_tbl[a][7]=0;
					if( app.btl_auto_flg )
					{
						// In auto battle, a non-negative delay becomes 0, a negative one becomes
						// half its magnitude, and the duration is shortened by 2.
						if( app.req_dam_tbl[a][4] >= 0 )
						{
							app.req_dam_tbl[a][4] = 0;
						}else
						{
							app.req_dam_tbl[a][4] = (short)(app.req_dam_tbl[a][4] * -1 / 2);
						}
						app.req_dam_tbl[a][3]-=2;
						app.req_dam_tbl[a][6]=app.req_dam_tbl[a][3];
					}else
					{
						if( app.req_dam_tbl[a][4] < 0 )
						{
							app.req_dam_tbl[a][4] = (short)(app.req_dam_tbl[a][4] * (-1));
						}
						
						// Long numbers display longer. Example: when damage_bunkai_set reports 5,
						// the duration grows by 3.
						b=damage_bunkai_set( app , a , damage );
						if( b >= 4 )
						{
							app.req_dam_tbl[a][3]+=(short)(b-2);
							app.req_dam_tbl[a][6]=app.req_dam_tbl[a][3];
						}
					}
					// dam_req_idx_max stays one past the highest row ever filled.
					if( app.dam_req_idx_max < a+1 )
					{
						app.dam_req_idx_max = (short)(a+1);
					}
					break;
				}
			}

			return( damage ); 

		}
}
