/*
 * Interprets the byte-coded event script held on GameLib. scr_action_chk_sub walks entries of
 * condition and action opcodes to find the first entry whose conditions hold, or indexes every
 * entry when makFlg is 1. chk_scr_dat and chk_scr_msg locate numbered message labels in scr_data.
 * msg_game_set reads the name=value commands at the current message position through cmd_dat_get
 * and applies them to message and battle state. msg_jmp_chk then turns a pending jump into a new
 * scr_msg_idx on the current map or a warp request, restoring the position msg_game_set saved in
 * scr_msg_idx_mem. shop_menu_make fills the shared menu arrays for the buy, sell, exchange and
 * kakin_item_para shops.
 */
using UnityEngine;

using UnityEngine.Sprites;

using System.Text;


using UnityEngine_easy;



public partial class gameSystem
{

   /// <summary>
   /// Walks script entries from start_idx. Each entry is a header of base_size bytes whose first
   /// byte is its kind, then opcodes (bytes 230 and up) with operand bytes below 230. An entry ends
   /// at 0xff, 0xfe or 0xe6, and that byte is also the first byte of the next entry; 0xfe ends the
   /// list. jmp_flg stays 1 while every condition read so far holds. With makFlg 1 it indexes every
   /// entry and returns 0. Otherwise it returns the header index of the first entry whose
   /// conditions all pass, or -1.
   /// </summary>
   private int scr_action_chk_sub(GameLib app ,int start_idx ,int base_size ,int makFlg ,int chk_mode)
    {

		int i;
		int dat;
		int num,wrk;
		int first,up,u;
		int set_flg;
		int chk_cmd;
		int chk_max;
		int add_exec;
		int jmp_flg;
		int keep_jmp;
		int mak_all;
		bool chk_f;
		
		int rtn_adr;
		
		first = start_idx;
		// Only the low 16 bits are used as the index, so a packed or negative value still
		// addresses scr_data.
		start_idx &= 0xffff;
		
		
		set_flg = 0;
		keep_jmp = 0;
		mak_all = 0;
		
		app.set_par_flg = 0;

		app.makFlgCnt = 0;
		app.makWorpCnt = 0;
		app.makObjCnt = app.makMstCnt = app.makMedalCnt = 0;
		
		// makFlg 2 resumes from the index kept in scr_hensu[2] instead of start_idx. When
		// scr_hensu[11] is neither plyIdx nor 200, set_flg makes each entry fail at its terminator
		// unless a 0xee, or a 0xe8 mode 0 that ran, set keep_jmp in that entry.
		if(makFlg==2){
			start_idx = app.scr_hensu[2] & 0xffff;
			app.scr_hensu[3] = 0;
			if(app.scr_hensu[11]!=app.plyIdx && app.scr_hensu[11]!=200){
				set_flg = 1;
			}
		}
		
		rtn_adr = start_idx;
		
		chk_cmd = get_byte_code(app , start_idx);
		
		// A saved resume point at the 0xfe list end means the previous scan ran out, so it is
		// cleared to restart at 0 next time and no match is reported.
		if(makFlg==2 && chk_cmd==0xfe){
			app.scr_hensu[2] = 0;
			return -1;
		}
		
		
		jmp_flg = 1;
		add_exec = 0;
		
		// add_exec suppresses the write opcodes 0xeb, 0xea, 0xe9 and 0xe8 for this entry, while
		// its conditions are still evaluated.
		if(get_byte_code(app , start_idx+1)==KEY_DIR_SC_DN && app.scr_flg[2]!=0 ){
			add_exec = 1;
		}
		
		start_idx+=base_size;
		
		while(true){
			
			chk_max = get_byte_code(app , start_idx);
			
			
			// A terminator closes the current entry; the byte just read is also the kind of the
			// next entry.
			if(chk_max==0xff || chk_max==0xfe || chk_max==0xe6){
				
				if(jmp_flg==1 && set_flg==1 && keep_jmp==0){
					jmp_flg = 0;
				}
				
				keep_jmp = 0;
				
				// Move on to the next entry when indexing, or when this entry failed and the list
				// has not ended; otherwise stop here.
				if(makFlg==1 || (jmp_flg==0 && chk_max!=0xfe)){
					if(makFlg==1){
						// Entries of kind 0xe6 are sorted by the high nibble of their fourth
						// header byte into makWorpIdx, makMstIdx, makMedalIdx or makObjIdx. An
						// entry whose conditions failed is stored as 0, so positions still follow
						// entry order. Example: a header byte 0xE3 gives wrk 14, which selects
						// makMedalIdx.
						if(chk_cmd==0xe6){
							
							wrk = get_byte_code(app , rtn_adr+3);
							wrk >>= 4;
							if(mak_all!=0 || wrk==KEY_DIR_SC_DN || wrk==14){
								switch(wrk){
									case KEY_DIR_SC_DN	: 
										app.makWorpIdx[app.makWorpCnt] = (jmp_flg==1 ? rtn_adr : 0);
										app.makWorpCnt++;
										break;
									case 1 : 
										app.makMstIdx[app.makMstCnt] = (jmp_flg==1 ? rtn_adr : 0);
										app.makMstCnt++;
										break;
									case 14 : 
										app.makMedalIdx[app.makMedalCnt] = (jmp_flg==1 ? rtn_adr : 0);
										app.makMedalCnt++;
										break;
									default : 
										app.makObjIdx[app.makObjCnt] = (jmp_flg==1 ? rtn_adr : 0);
										app.makObjCnt++;
										break;
								}
							}
						}else if(app.makFlgCnt < ( 60 * 3 )){
							app.makFlgIdx[app.makFlgCnt++] = (jmp_flg==1 ? rtn_adr : 0);
						}
						
						if(chk_max==0xfe)return 0;
					}
					
					// Reset the per-entry state before reading the next entry's opcodes.
					jmp_flg = 1;
					add_exec = 0;
					
					if(get_byte_code(app , start_idx+1)==KEY_DIR_SC_DN && app.scr_flg[2]!=0 ){
						add_exec = 1;
					}
					
					rtn_adr = start_idx;
					start_idx+=base_size;
					chk_cmd = chk_max;
					mak_all = 0;
				}else{
					// The stored terminator position is the next entry's start, so the following
					// makFlg 2 call continues after this entry. On a failing 0xfe it stores the
					// list end, which the next call turns into a restart.
					if(makFlg==2){
						app.scr_hensu[2] = (short)start_idx;
					}
					// jmp_flg can be 0 here only at 0xfe, so -1 means no entry in the rest of the
					// list matched.
					if(jmp_flg>0)return rtn_adr;
					return -1;
				}
			}else{
				// u counts the bytes the opcode and its operands take; it is added to start_idx
				// after the switch.
				num = 0 ;
				u = 0;
				switch(chk_max){
					// 0xfc and 0xfd take a list of scr_flg indices that ends at the next byte of
					// 230 or more, which is left for the next pass. 0xfc needs each listed flag to
					// be 0. 0xfd needs each to be 1, or, for indices 6 to 9, needs bit scr_flg[10]
					// set. Example: 0xfd, 7, 0xff with scr_flg[10]=2 passes only if bit 2 of
					// scr_flg[7] is set, and advances 2 bytes.
					case 0xfd :
					case 0xfc :
						if(chk_max==0xfd)num = 1 ;
						dat = -1;
						u = 1;
						// dat starts at -1, so the first pass only reads an operand; each later
						// pass checks the operand read on the pass before.
						do{
							if(dat!=-1){
								if(num!=0){
									if(dat >= 6 && dat <= 9){
										num = app.scr_flg[dat] | (1 << app.scr_flg[10]);
									}else{
										num = 1;
									}
								}
								if(app.scr_flg[dat]!=num){
									jmp_flg = 0;
								}
							}
							chk_max = (short)get_byte_code(app , start_idx + u);
							if(chk_max<230){
								dat = (short)get_byte_code(app , start_idx + u);
								u++;
							}
						}while(chk_max<230);
						break;
					// 0xf0 to 0xf5 carry an index and a value, which chk_flg receives together
					// with the opcode. A result of 0 fails the entry. Length is 3 bytes.
					case 0xf0 :
					case 0xf1 :
					case 0xf2 :
					case 0xf3 :
					case 0xf4 :
					case 0xf5 :
						wrk = chk_max;
						chk_max = (short)get_byte_code(app , start_idx + 1);
						num = get_byte_code(app , start_idx + 2);
						if( chk_flg(app , chk_max , num , wrk)==0){
							jmp_flg = 0;
						}
						u = 3;
						break;
					// 0xf6 to 0xfb do the same through chk_hensu, also in 3 bytes.
					case 0xf6 :
					case 0xf7 :
					case 0xf8 :
					case 0xf9 :
					case 0xfa :
					case 0xfb :
						chk_f = true;
						wrk = chk_max;
						chk_max = (short)get_byte_code(app , start_idx + 1);
						num = get_byte_code(app , start_idx + 2);
						
							// Testing scr_hensu[307] with 0xf7 first refreshes it: chk_event with
							// mode 4 for scr_hensu[299] when scr_flg[230+num] is 0, otherwise
							// 9999.
							if(chk_max == 307 && wrk == 0xf7){
								
								if(app.scr_flg[230+num]==0){
									app.scr_hensu[307] = chk_event(app,4 , app.scr_hensu[299] );
								}else{
									app.scr_hensu[307] = 9999;
								}
								
								
							}
						
						
						if(chk_f==true && chk_hensu(app , chk_max , num , wrk)==0){
							jmp_flg = 0;
						}
						u = 3;
						break;
					// 0xef reads a table number, an offset added to item_base_tbl for that table,
					// a value, and an optional fourth operand. When the next byte is an opcode
					// that fourth operand defaults to 1, so the length is 4 or 5.
					case 0xef :

						dat = 1;
						wrk = get_byte_code(app , start_idx + 1);
						num = get_byte_code(app , start_idx + 2);
						chk_max = (short)get_byte_code(app , start_idx + 3);
						u = 4;
						i = get_byte_code(app , start_idx + 4);
						if(i<230){
							dat = i;
							u++;
						}
						
						if(chk_data(app , (item_base_tbl[wrk] + num) , chk_max , dat)==0){
							jmp_flg = 0;
						}
						break;
					// 0xed and 0xee pass when scr_hensu[10] (0xed) or scr_hensu[11] (0xee) equals
					// any value in the following list. chkChrHit records the 0-based list position
					// of the last match, or -1. 0xee also sets keep_jmp whether or not it matches.
					case 0xee :
					case 0xed :
						if(chk_max==0xee)keep_jmp = 1;
						num = chk_max - 0xed ;
						u = 1;
						chk_max = (short)get_byte_code(app , start_idx + u);
						chk_f = false;
						app.chkChrHit = -1;
						do{
							
							if(chk_max<230){
								if(app.scr_hensu[10+num]==chk_max){
									chk_f = true;
									app.chkChrHit = u - 1;
								}
							}else{
								// The result can only lower jmp_flg, so an earlier failed
								// condition is never undone.
								if(jmp_flg==1)jmp_flg = (chk_f==true ? 1 : 0);
								break;
							}
							u++;
							chk_max = (short)get_byte_code(app , start_idx + u);
						}while(true);
						break;
					// 0xe7 checks scr_hensu[294] and [295] against operand bytes multiplied by 60;
					// bytes 3 and 5 give 180 and 300. When num masked with KEY_DIR_1 equals 1, two
					// more bytes give a width and height and the test is inclusive, so a width
					// byte 1 accepts 180 to 240. Otherwise both values must match exactly.
					case 0xe7 :
					
						chk_max = num = get_byte_code(app , start_idx + 1);
						chk_f = false;
						u = 4;
						
						wrk = get_byte_code(app , start_idx + 2)*60;
						i = get_byte_code(app , start_idx + 3)*60;
						
						if((num & KEY_DIR_1)==1){
							u = 6;
							
							dat = get_byte_code(app , start_idx + 4)*60;
							up = get_byte_code(app , start_idx + 5)*60;
							
							if(wrk <= app.scr_hensu[294] && app.scr_hensu[294] <= wrk+dat && i <= app.scr_hensu[295] && app.scr_hensu[295] <= i+up)chk_f = true;
							
						}else if(wrk == app.scr_hensu[294] && i == app.scr_hensu[295]){
							chk_f = true;
						}
						
						if(chk_f==false)jmp_flg = 0;
						
						break;
					// 0xec copies its operand bytes into makParDat. The count restarts only if the
					// entry still passes here, and bytes are stored only when chk_mode is 0 and it
					// passes.
					case 0xec :
						if(jmp_flg==1){
							app.makParCnt = 0;
							app.set_par_flg = 1;
						}
						u = 1;
						
						
							do{
								chk_max = (short)get_byte_code(app , start_idx + u);
								if(chk_max<230){
									if(chk_mode==0 && jmp_flg==1)app.makParDat[app.makParCnt++] = (sbyte)chk_max;
								}else{
									break;
								}
								u++;
							}while(true);
						
						break;
					case 0xeb :
						// Writes run only when chk_mode is 0, add_exec is off and every condition
						// before them in the same entry has passed. A condition placed after a
						// write does not guard it.
						if(chk_mode==0 && jmp_flg==1 && add_exec==0){
							chk_max = get_byte_code(app , start_idx + 1);
							num = get_byte_code(app , start_idx + 2);
							
							// For flags 6 to 9 the value byte only sets (nonzero) or clears (0)
							// bit scr_flg[10], keeping the other bits; other flags take the byte
							// as is. Example: scr_flg[7]=1, scr_flg[10]=3 and value 1 give 9.
							if(chk_max >= 6 && chk_max <= 9){
								if(num!=0){
									num = app.scr_flg[chk_max] | (1 << app.scr_flg[10]);
								}else{
									num = app.scr_flg[chk_max] & ~(1 << app.scr_flg[10]);
								}	
							}
							
							app.scr_flg[chk_max] = (sbyte)num;
							app.chrMakChk = true;
						}
						u = 3;
						break;
					// 0xea stores the operand byte in scr_hensu at the given index and sets
					// chrMakChk, as 0xeb does.
					case 0xea :
						if(chk_mode==0 && jmp_flg==1 && add_exec==0){
							chk_max = get_byte_code(app , start_idx + 1);
							num = get_byte_code(app , start_idx + 2);
							app.scr_hensu[chk_max] = (short)num;
							app.chrMakChk = true;
						}
						u = 3;
						break;
					// 0xe9 hands its index and value to item_chk.
					case 0xe9 :
						if(chk_mode==0 && jmp_flg==1 && add_exec==0){
							chk_max = get_byte_code(app , start_idx + 1);
							num = get_byte_code(app , start_idx + 2);
							item_chk(app , chk_max ,num);
						}
						u = 3;
						break;
						
					// 0xe8 takes a mode byte and then a list of gchr indices. Mode 0 clears bit 4,
					// calls gchr_Reset and chr_idx_search, sets map_rewrite_flg and sets keep_jmp.
					// Mode 1 sets bits 7, 6 and 1, and mode 2 clears them.
					case 0xe8 :
						wrk = get_byte_code(app , start_idx + 1);
						u = 2;
						do{
							chk_max = get_byte_code(app , start_idx + u);
							if(chk_max<230){
								if(chk_mode==0 && jmp_flg==1 && add_exec==0){
									switch(wrk){
										case 0 :
										app.gchr_flg[chk_max] &= ~(1 << 4);
										gchr_Reset(app , chk_max);
										dat = chr_idx_search(app , chk_max , app.gchr_x[chk_max] , app.gchr_y[chk_max] , 1);
											app.map_rewrite_flg = 1;
											keep_jmp = 1;
											break;
										case 1 :
											app.gchr_flg[chk_max] |= (1 << 7) | (1 << 6) | (1 << 1);
											break;
										case 2 :
											app.gchr_flg[chk_max] &= ~((1 << 7) | (1 << 6) | (1 << 1));
											break;
									}
								}
							}else{
								break;
							}
							u++;
						}while(true);
						
						break;

				}
				// Skip past the opcode and its operands; list opcodes stop before their
				// terminator, so that byte is read next.
				start_idx+=u;
			}
		}
	}
	
	/// <summary>
	/// Scans forward for the byte chk_dat (low 8 bits only) and returns its index. It returns -1 on
	/// reaching 0xff followed by 0xfc in scr_data. The end test comes first, so the 0xff of that
	/// pair is never matched.
	/// </summary>
	private int chk_scr_dat(GameLib app  , int start_idx , int chk_dat)
	{
		
		int a_dat;
		chk_dat &= 0xff;
		
		while(true){
			a_dat = get_scr_code(app , start_idx , 0);
			if(a_dat==0xff && (app.scr_data[start_idx+1]&0xff)==0xfc)return -1;
			if(a_dat==chk_dat)return start_idx;
			start_idx++;
		}
	}
	
	/// <summary>
	/// Finds the message label chknum. A label is a byte 92 followed by decimal digits and a 0
	/// byte, and the returned index is the byte after that 0. A label numbered 9999 matches any
	/// chknum. Example: 92, '1', '2', 0 at index p matches 12 and returns p+4. scr_now_chk_msg
	/// keeps the number matched, or -1.
	/// </summary>
	private int chk_scr_msg(GameLib app , int start , int chknum)
	{
		
		int data;
		int num;
		int ans = -1;
		int i;
		
		StringBuilder wkBld = new StringBuilder(string.Empty);
		string wkStr = string.Empty;
		
		app.scr_now_chk_msg = -1;
		// A negative start keeps only its low 16 bits.
		if(start < 0)start &= 0xffff;
		
		do{
			
			start = chk_scr_dat(app , start , 92);
			if(start>=0){
				num = 1;
				i = 0;
				
				do{
					data = get_scr_code(app , start + num , 0);
					// Collects ASCII digits '0' to '9' until the first other byte.
					if(data>=0x30 && data<=57){
						wkBld.Append((char)data);
						num++;
						continue;
					}
					i = 1;
				}while(i==0);
				if(data==0){
					// A marker with no digits parses the empty string, which throws, so it reads
					// as label 0.
					try{
						data = int.Parse(wkBld.ToString());
					}catch(System.Exception){
						data = 0;
					}
					wkBld.Length = 0;
					// Only a digit run ended by a 0 byte counts as a label.
					if(data==chknum || data==9999){
						ans = start+num+1;
						app.scr_now_chk_msg = data;
					}
				}
				// Step past this marker so the next chk_scr_dat call finds the following one. The
				// loop ends on a match or when chk_scr_dat reports the end.
				start++;
			}
		}while(ans==-1 && start >= 0);
		
		return ans;
	}
	
	/// <summary>
	/// Parses one command from str at idx with a small state machine. It waits for an opener byte
	/// (KEY_DIR_26 or KEY_DIR_30), takes the text before byte 0x3d as get_cmd, and passes the text
	/// up to and including KEY_DIR_30 or KEY_DIR_27 to str_num_get to get get_dat. str_num_idx gets
	/// the index of the byte that ended the command. Returns 0 when another command follows, or 1
	/// when the block ended at byte 0x5c.
	/// </summary>
	private int cmd_dat_get(GameLib app ,sbyte[] str , int idx)
	{
		
		
		string key = string.Empty;
		int num_top;
		int idx_top;
		int i;
		sbyte str_end;

        int up = 0;
        byte[] wStr = new byte[30];

		int num;
		app.str_num_idx = idx_top = idx;
		
		
		
		app.str_end_cod = (char)0;
		num = 0;
		int end_cod = 1;
		
		while(num<4){
			str_end = str[idx];
			
			switch(num){
				case 0 :
					if(str_end==KEY_DIR_26 || str_end==KEY_DIR_30){
						idx_top = idx;
						num = 1;
					}
					// In state 0 idx_top runs one byte ahead, so after the opener it points at the
					// first character of the command name.
					idx_top++;
					break;
				case 1 :
					if(str_end==0x3d){
						app.get_cmd = sjis_to_unicode(str , idx_top , idx - idx_top);
						idx_top = idx + 1;
						num = 2;
					}
					break;
				case 2 :
					// KEY_DIR_30 finishes at once with 0. KEY_DIR_27 moves to state 3, which looks
					// further for 0x5c (returns 1) or KEY_DIR_26 (returns 0).
					if(str_end==KEY_DIR_30 || str_end==KEY_DIR_27){
						key = sjis_to_unicode(str , idx_top , idx - idx_top + 1);
						app.get_dat = str_num_get(app , key , 0 , ",)");
						if(str_end==KEY_DIR_30){
							app.str_num_idx = idx;
							end_cod = 0;
							num = 4;
						}else{
							num = 3;
						}
					}
					break;
				case 3 :
					
					if(str_end==0x5c){
						app.str_num_idx = idx;
						num = 4;
					}else if(str_end==KEY_DIR_26){
						app.str_num_idx = idx;
						num = 4;
						end_cod = 0;
					}
					break;
				
			}

			idx++;
		}
		
		
		return end_cod;
	}
    
	
	/// <summary>
	/// Applies the commands at the current message position. Each cmd_dat_get call yields a name
	/// and a number, the matching branch stores it, and scr_msg_idx moves to the byte that ended
	/// the command, so that byte can open the next one.
	/// </summary>
	private void msg_game_set(GameLib app)
	{
		
		int i;
		int num;
		int wrk;
		
		int up;
		
		//メッセージ　オートタイプ設定
		btl_wait_jyoken_reset(app);
		
		app.scr_msg_idx++;
		app.scr_hensu[276] = 2;
		bool chk_f,loop_f;
		
		chk_f = true;
		loop_f = false;
		while(chk_f){
			// cmd_dat_get returns 1 on the last command, and that command is still applied before
			// the loop stops.
			chk_f = (cmd_dat_get(app , app.scr_data , app.scr_msg_idx)==1 ? false : true);
			
			
			
			if(app.get_cmd=="G"){
				app.scr_hensu[277] = (short)app.get_dat;
			}else if(app.get_cmd=="P"){
				app.scr_hensu[317] = (short)app.get_dat;
				
			//戦闘
			}else if(app.get_cmd=="F"){
				//戦闘
				app.scr_btl_field = (short)app.get_dat;
			}else if(app.get_cmd=="W"){
				//戦闘
				app.scr_btl_wait_idx++;
				// W opens a new wait slot by incrementing scr_btl_wait_idx first; D, C and L fill
				// that same slot, so they must follow their W.
				app.scr_btl_wait[app.scr_btl_wait_idx] = (short)app.get_dat;
			}else if(app.get_cmd=="D"){
				//戦闘
				app.scr_btl_wait_dat[app.scr_btl_wait_idx] = app.get_dat;
			}else if(app.get_cmd=="C"){
				//戦闘
				app.scr_btl_wait_chr[app.scr_btl_wait_idx] = (short)btl_chr_idx_get(app , app.get_dat);
			}else if(app.get_cmd=="L"){
				//戦闘
				app.scr_btl_wait_label[app.scr_btl_wait_idx] = app.get_dat;
			}else if(app.get_cmd=="I"){
				//戦闘
				app.btl_act_ring_ico |= (short)(1 << app.get_dat);
				// Selects the lowest icon bit set among bits 0 to 8. Example: I=5 with bit 3
				// already set leaves selBtl at 3.
				for(i=0 ; i<=8 ; i++){
					if(((1 << i) & app.btl_act_ring_ico)!=0){
						app.selBtlBk = app.selBtl = i;
						sel_ctrl_sub_init(app , 2 , app.selBtl , 8 ,2 , 1);
						break;
					}
				}
				
			}else if(app.get_cmd=="K" || app.get_cmd=="TOP" || app.get_cmd=="NXT"){
				
				//戦闘
				if(app.get_dat>=210 && app.get_dat<=223){
					int set_pos;
					int next_top_flg;
					
					set_pos = 0;
					if(app.get_cmd=="K"){
						set_pos = 1;
					}
					
					// K, TOP and NXT act only for values 210 to 223, converted by btl_chr_idx_get.
					// Slot 0 is used for K and TOP and slot 1 for NXT, each one higher when
					// btl_pha is 5.
					next_top_flg = btl_chr_idx_get(app , app.get_dat);
					
					i = 0;
					if(app.get_cmd=="NXT"){
						i = 1;
					}
					if(app.btl_pha==5)i++;
					
					
					app.btl_que_chr_pos_ini[i] = (short)(next_top_flg);
					
					btl_que_chr_pos_set(app , next_top_flg , i);
					
				}
				
			}else if(app.get_cmd=="KS"){
				
				//戦闘
				
			}else if(app.get_cmd=="COM"){
				//COM信号
				switch(app.get_dat){
					// Values 4 and 2 set scr_btl_sakusen_lock, and 4 also sets btl_tut_flg. Values
					// 9 and 3 clear them the same way. 5 and 6 are stored in btl_last_flg, 7 sets
					// que_irekae_lock, and other values do nothing.
					case 4 : //チュート中
					case 2 ://戦略 OFF
						if(app.get_dat==4)app.btl_tut_flg = 1;
						app.scr_btl_sakusen_lock = 1;
						break;
					case 9: //チュート解除
					case 3 ://戦略 ON
						if(app.get_dat==9)app.btl_tut_flg = 0;
						app.scr_btl_sakusen_lock = 0;
						break;
					case 5 : 
					case 6 : 
						app.btl_last_flg = (short)app.get_dat;
						break;
					case 7 : //行列停止
						app.que_irekae_lock = 1;
						break;
				}
				
			}else if(app.get_cmd=="US"){
				//戦闘
				app.btl_skl_use_select = (short)app.get_dat;
			}else if(app.get_cmd=="ND"){
				//戦闘
				int btl_set;
				btl_set = btl_chr_idx_get(app , app.get_dat);
				// The character index is masked to 5 bits, so index 33 sets the same bit as index
				// 1; ND, OD and SC each add one bit per command.
				app.btl_chr_no_death |= (1 << (btl_set & 31));
			}else if(app.get_cmd=="OD"){
				//戦闘
				int btl_set;
				btl_set = btl_chr_idx_get(app , app.get_dat);
				app.btl_chr_one_death |= (1 << (btl_set & 31));
			}else if(app.get_cmd=="EC"){
				//戦闘
				int btl_set;
				btl_set = btl_chr_idx_get(app , app.get_dat);
				app.btl_end_chr = btl_set;
			}else if(app.get_cmd=="TGT"){
				//戦闘
				int btl_set;
				
				btl_set = btl_chr_idx_get(app , app.get_dat);
				app.btl_eve_target = (short)btl_set;
				
			}else if(app.get_cmd=="SC"){
				//戦闘
				int btl_set;
				
				btl_set = btl_chr_idx_get(app , app.get_dat);
				app.btl_menu_sel_chr |= (1 << (btl_set & 31));
			}else if(app.get_cmd=="EX"){
				//戦闘
				app.btl_skl_exe_sel |= (short)(1 << app.get_dat);
			}else if(app.get_cmd=="TK0US"){
				//戦闘
				app.toki_btl_skl_use_select[0] = (short)app.get_dat;
			}else if(app.get_cmd=="TK1US"){
				//戦闘
				app.toki_btl_skl_use_select[1] = (short)app.get_dat;
			}
			
			
			// Continue from the byte that ended the command.
			app.scr_msg_idx = app.str_num_idx;
		}
		
		//ループフラグ
		num = app.scr_data[app.scr_msg_idx + 1] & 0xff;
		if(num==0x4b){
			app.scr_msg_idx+=2;
		}else if(num==0x45){
			
			app.scr_msg_idx_mem = app.scr_msg_idx;
			app.scr_msg_idx = -1;
			
		}
		
		// name_win_cod is reset to 999 unless command G stored 5.
		if(app.scr_hensu[277]!=5)app.name_win_cod = 999;
		
		bup_set(app , 0 , 3);
		
		app.sftKeyChg = 0;
		app.sftKeyChg2 = 0;
		
	}
	
	
	/// <summary>
	/// A condition result in msg_if_jyoken (0 or 1, below msg_if_jmp_cnt) whose label is positive
	/// copies that branch's target into the msg_jmp fields. A set msg_jmp_flg then moves
	/// scr_msg_idx on the same map or requests a warp to another map, and input counters are
	/// cleared.
	/// </summary>
	private void msg_jmp_chk(GameLib app)
	{
		int i,j;
		//強制ジャンプ処理判定
		if(app.msg_if_jyoken!=-1){	//リセット前との比較など
			if(app.msg_if_jyoken >= 0 && app.msg_if_jyoken <= 1 && app.msg_if_jyoken < app.msg_if_jmp_cnt ){
				if( app.msg_if_jmp_lavel[app.msg_if_jyoken] > 0 	//条件の時にジャンプするラベルが設定されていて
					){
					
					// A nonzero address entry selects mode 3, which later uses the label value
					// itself as the script index; mode 1 searches for the label instead.
					if(app.msg_if_jmp_lavel_adr[app.msg_if_jyoken]!=0){
						app.msg_jmp_flg = 3;
					}else{
						app.msg_jmp_flg = 1;
					}
					
					app.msg_jmp_lavel = app.msg_if_jmp_lavel[app.msg_if_jyoken];
					app.msg_jmp_map = app.msg_if_jmp_map[app.msg_if_jyoken];
					
					app.msg_jmp_x = app.msg_if_jmp_x[app.msg_if_jyoken];
					app.msg_jmp_y = app.msg_if_jmp_y[app.msg_if_jyoken];
					app.msg_jmp_muki = app.msg_if_jmp_muki[app.msg_if_jyoken];
					
				}
			}
			
			// The result is consumed even when no branch applies, so each one is acted on once.
			app.msg_if_jyoken = -1;
			app.uin_sindo = app.sel_idx = app.uin_cnt = app.uin_cnt_max = 0;
		}
		
		//メッセージ
		if(app.msg_jmp_flg!=0){
			
			//マップ限定イベントランダム発動番号
			i = app.scr_now_chk_msg;
			// Labels 10000 to 10169 also select a map event number. flg_eve_sys_set receives the
			// previous scr_hensu[275] before it is replaced; label 10005 stores 5.
			j = app.msg_jmp_lavel - 10000;
			if(j >= 0 && j < 170 ){
				
				flg_eve_sys_set(app,app.scr_hensu[275]);
				app.map_msg_eve = app.scr_hensu[275] = (short)j;
				
			}
			app.scr_hensu[293] = (short)app.msg_jmp_lavel;	//現在スクリプトジャンプ信号値
			if(app.msg_jmp_map==app.scr_hensu[299]){
				
				if(app.scr_msg_idx==-1){
					app.scr_msg_idx = app.scr_msg_idx_mem;
				}
				
				if(app.msg_jmp_flg==3){
					
					app.scr_msg_idx = app.msg_jmp_lavel;
					
				}else if(app.msg_jmp_flg==2){
					
					// Mode 2 searches from scr_hensu[306] and mode 1 from the current position;
					// chk_scr_msg gives -1 when the label is absent.
					app.scr_msg_idx = chk_scr_msg(app , app.scr_hensu[306] , app.msg_jmp_lavel);
				}else{
					
					app.scr_msg_idx = chk_scr_msg(app , app.scr_msg_idx , app.msg_jmp_lavel);
					
				}
				// Coordinates are multiplied by 60 for chara_worp. msg_jmp_x below 0 means stay in
				// place, and it is reset so the move happens once.
				if(app.msg_jmp_x>=0){
					chara_worp(app , (short)(app.msg_jmp_x*60) , (short)(app.msg_jmp_y*60) , (sbyte)app.msg_jmp_muki );
					app.msg_jmp_x = -1;
				}
				
				app.scr_hensu[293] = 9999;
			}else{
				//別マップへのジャンプ
				app.scr_hensu[6] = 6;
				app.worpPosX = app.msg_jmp_x * 60;
				app.worpPosY = app.msg_jmp_y * 60 ;
				app.worpMuki = (sbyte)app.msg_jmp_muki;
				app.worpMap = app.msg_jmp_map;
				app.worpFlg = 2;
				app.mes_worp_flg = 1;
				
			}
			// Cleared so the jump runs only once.
			app.msg_jmp_flg = 0;
			
			app.uin_sindo = app.sel_idx = app.uin_cnt = app.uin_cnt_max = 0;
			
			
		}
		
	}

    /// <summary>
    /// Fills menu_one_page_data, shop_item_list, shop_price_list and shop_buy_num_list from index 0
    /// for shop type num: 1 buy, 2 sell, 7 exchange, 9 kakin_item_para. mnuMax ends as the entry
    /// count. Any other num leaves the list empty but still resets the cursor and scroll state.
    /// </summary>
    private void shop_menu_make(GameLib app , int num , int shop_no)
    {
        app.mnuMax = 0;
        app.scr_hensu[301] = (short)num;
        int i;

        if (num == 1)
        {
            for (i = 0; i < 300; i++)
            {
                // Lists items 0 to 299 whose item_shop_tbl bit shop_no is set. scr_hensu[303] 0
                // keeps items with any of bits 0xb0 in their first data byte, and 1 keeps those
                // with any of bits 0 to 2; the price is the full list price.
                if ( (item_shop_tbl[i] & (1 << shop_no))!=0)
                {
                    if ( (app.scr_hensu[303] == 0 && (item_dat_tbl[i][0] & 0xb0)!=0) || (app.scr_hensu[303] == 1 && (item_dat_tbl[i][0] & 7) != 0))
                    {
                        if(japan){
							app.menu_one_page_data[app.mnuMax] = item_nam_tbl[i];
						}else{
							app.menu_one_page_data[app.mnuMax] = e_item_nam_tbl[i];
						}
                        app.shop_item_list[app.mnuMax] = (short)i;
                        app.shop_price_list[app.mnuMax] = item_price_tbl[i];
                        app.shop_buy_num_list[app.mnuMax] = 0;
                        app.mnuMax++;
                    }
                }
            }
			
			
            app.shop_mode = 0;
            
            app.shop_all_price = 0;
            
            app.selSubMnu = 0;
			
			if(japan){
				app.menu_title = "購入";
			}else{
				app.menu_title = "Buy";
			}
        }
        else if (num == 2)
        {
			
            app.selGrp = app.selOdr = 0;
            // scr_hensu[287] counts from 1. Type 0 lists the entries from scr_hensu[1700] on,
            // where -1 marks an empty slot, then sorts them.
            app.shop_sell_type = (sbyte)(app.scr_hensu[287] - 1);
            if (app.shop_sell_type == 0)
            {//武器・防具
                for (i = 0; i < get_now_wep_have_max(app); i++)
                {
                    if (app.scr_hensu[1700 + i] != -1)
                    {
                        app.have_item_list[app.mnuMax++] = (short)i;
                    }
                }
                wep_sort_list(app ,app.have_item_list,0,app.mnuMax);
                for (i = 0; i < app.mnuMax; i++)
                {
                    int wrk;
                    // An entry's low byte plus 60 is the item id, and its high byte goes to
                    // get_wep_slot_num. The sell price is half the list price plus 5% of that per
                    // slot, in integer math. Example: price 1000 with 2 slots gives 500 +
                    // 500*10/100 = 550.
                    wrk = (short)(app.scr_hensu[1700 + app.have_item_list[i]] & 0xff) + 60;
                    app.shop_item_list[i] = (short)wrk;
                    if (item_price_tbl[wrk] >= 0)
                    {
                        app.shop_price_list[i] = item_price_tbl[wrk] / 2;
                        app.shop_price_list[i] += (app.shop_price_list[i] * ((get_wep_slot_num(app , (short)(((app.scr_hensu[1700 + app.have_item_list[i]] >> 8) & 0xff))) * 5)) / 100);
                    }
                    else
                    {
                        // A negative list price is stored as -1.
                        app.shop_price_list[i] = -1;
                    }

                    app.shop_buy_num_list[i] = 0;
                }
            }
            else
            {
                for (i = 0; i < 300; i++)
                {
                    // Other sell types list items 0 to 299 that have scr_flg[660+i] set and bit 0
                    // of their first data byte clear. The price is half, truncated, so 15 gives 7.
                    if (app.scr_flg[660 + i] != 0 && (item_dat_tbl[i][0] & 1) == 0)
                    {

						if(japan){
							app.menu_one_page_data[app.mnuMax] = item_nam_tbl[i];
						}else{
							app.menu_one_page_data[app.mnuMax] = e_item_nam_tbl[i];
						}
                        app.shop_item_list[app.mnuMax] = (short)i;
                        if (item_price_tbl[i] >= 0)
                        {
                            app.shop_price_list[app.mnuMax] = item_price_tbl[i] / 2;
                        }
                        else
                        {
                            app.shop_price_list[app.mnuMax] = -1;
                        }

                        app.shop_buy_num_list[app.mnuMax] = 0;
                        app.mnuMax++;
                    }
                }
                // Then 44 flags from scr_flg[600] map to item ids 300 to 343.
                for (i = 0; i < 44; i++)
                {
                    if (app.scr_flg[600 + i] != 0)
                    {
                        app.shop_item_list[app.mnuMax] = (short)(i + 300);
						
						if(japan){
							app.menu_one_page_data[app.mnuMax] = item_nam_tbl[app.shop_item_list[app.mnuMax]];
						}else{
							app.menu_one_page_data[app.mnuMax] = e_item_nam_tbl[app.shop_item_list[app.mnuMax]];
						}
							
                        if (item_price_tbl[app.shop_item_list[app.mnuMax]] >= 0)
                        {
                            app.shop_price_list[app.mnuMax] = item_price_tbl[app.shop_item_list[app.mnuMax]] / 2;
                        }
                        else
                        {
                            app.shop_price_list[app.mnuMax] = -1;
                        }
                        app.shop_buy_num_list[app.mnuMax] = 0;
                        app.mnuMax++;
                    }
                }
            }
			
            app.shop_mode = 1;
            app.shop_all_price = 0;
            app.sftKeyChg2 = KEY_DIR_16;
			if(japan){
            	app.menu_title = "売却";
			}else{
				app.menu_title = "Sell";
			}
        }
        else if (num == 7)
        {
			int j;
			
            // item_guild_shop_tbl holds pairs of price then item id. When scr_hensu[90] is 0, only
            // the first 53 pairs are offered.
            j = item_guild_shop_tbl.Length/2;
			//仲間交換所 仲間が一人でも居たら全てのアイテムを交換可能に
            if (app.scr_hensu[90] == 0)j = 53;
            
            i = 0;
			app.shop_mode = 4;
            for ( ; i < j; i++)
            {
				if(japan){
					app.menu_one_page_data[app.mnuMax] = item_nam_tbl[item_guild_shop_tbl[i * 2 + 1]];
				}else{
					app.menu_one_page_data[app.mnuMax] = e_item_nam_tbl[item_guild_shop_tbl[i * 2 + 1]];
				}
                app.shop_item_list[app.mnuMax] = item_guild_shop_tbl[i * 2 + 1];
                app.shop_price_list[app.mnuMax] = item_guild_shop_tbl[i * 2];
                app.shop_buy_num_list[app.mnuMax] = 0;
                app.mnuMax++;
            }
            app.shop_all_price = 0;

			
			if(japan){
            	app.menu_title = "交換";
			}else{
				app.menu_title = "Exchange";
			}
        }
        else if (num == 9)
        {//課金アイテム
            // Column 2 of each kakin_item_para row is the item id and column 0 its price.
            for (i = 0; i < kakin_item_para.GetLength(0); i++)
            {
				
				if(japan){
					app.menu_one_page_data[app.mnuMax] = item_nam_tbl[kakin_item_para[i , 2]];
				}else{
					app.menu_one_page_data[app.mnuMax] = e_item_nam_tbl[kakin_item_para[i , 2]];
				}
                app.shop_item_list[app.mnuMax] = (short)(kakin_item_para[i , 2]);
                app.shop_price_list[app.mnuMax] = kakin_item_para[i , 0];
                app.shop_buy_num_list[app.mnuMax] = 0;
                app.mnuMax++;
            }
            app.shop_mode = 8;
            app.shop_all_price = 0;
            app.selSubMnu = 0;
			
			app.scr_hensu[301] = 0;	//メニュー名は常に購入
			
			analytics_item_init();
			
			if(japan){
            	app.menu_title = "購入";
			}else{
				app.menu_title = "Buy";
			}
        }
        // The shared tail clears selection and cursor state, refreshes player_max and resets
        // scroll and flick positions before page_window_touch_init.
        app.shop_sel_flg = 0;
        app.shop_sel_wait = 0;

        app.menu_csr = app.menu_idx_start = 0;
		
        app.player_max = (sbyte)player_num_get(app);
		
		app.menu_pos_add_x = 0;
        app.menu_pos_spd_x = 0;
		
		app.menu_flick_jump_idx = -1;
		app.menu_flick_jump_csr = -1;
		
		page_window_touch_init(app);
		
    }

}
