/*
 * Runs one step of an event-script interpreter and its message window for the state object `app`.
 * With no message active and no wait pending, it fetches opcodes at `app.scr_idx` through
 * `get_scr_code` and executes them until one of three things happens: an end opcode, a blocking
 * opcode, or an opcode that sets `scr_msg_idx`. Otherwise it reads message bytes from `scr_data`
 * at `scr_msg_idx` into up to three `scr_msg` lines and `a_msg`, expanding commands and tags, and
 * then acts on the resulting `scr_msg_wait` state: choice input, page breaks, or key wait and
 * gradual reveal. Mode 1 reads a whole message in one call, while mode 0 also polls the skip and
 * history buttons. The opcode branch returns 0 and the message branch returns 1.
 */
using System;
using System.Text;

public partial class gameSystem
{
	/// <summary>
	/// `mode` only affects the message branch. 1 keeps reading bytes until the message ends. 0
	/// reads more than one byte per call only at message speed 0 with no waits, and also handles
	/// player input.
	/// </summary>
	private int scr_go_sub(gameSystem.GameLib app, int mode)
	{
		// Operand scratch values shared by all opcode cases. Each case reads the operands it needs
		// again before using them.
		int opcode = 0;
		int arg1 = 0;
		int arg2 = 0;
		int arg3 = 0;
		int arg4 = 0;
		int arg5 = 0;
		// Set by a command byte in the digit range. The next line-end byte then blanks the current
		// line instead of moving to the next one. It is reset after every line end.
		int lineSkip = 0;
		// Reusable buffer for concatenation. Every use sets `Length` back to 0, so nothing leaks
		// from one append to the next.
		StringBuilder stringBuilder = new StringBuilder();
		int result = 0;
		// The interpreter runs only when no message is being read (`scr_msg_idx` is -1) and no
		// message wait is pending.
		if (app.scr_msg_idx == -1 && app.scr_msg_wait == 0)
		{
			int stop = 0;
			// Resets the choice depth that a later prompt command sets again. The choice-result
			// lookup adds this depth, so a stale value would select the wrong reply.
			app.uin_sindo = 0;
			do
			{
				// The opcode takes one index unit. Operands follow at `scr_idx`, `+2`, `+4` and so
				// on. Throughout the cases, read mode 2 is used for jump targets and destination
				// slots, and mode 1 for operand values.
				opcode = get_scr_code(app, app.scr_idx++, 0);
				switch (opcode)
				{
				// End of script. If a flag or variable write since the last check set `chrMakChk`,
				// the action in `scr_hensu[1]` is tested against make-table entry 0, and the
				// characters are rebuilt on a match.
				case 0:
					if (app.chrMakChk && app.scr_hensu[1] != 0)
					{
						if (this.scr_action_chk(app, app.scr_hensu[1], this.tbl_make_base[0], this.tbl_make_makFlg[0]) >= 0)
						{
							this.char_make_ctrl(app);
						}
						// Cleared so that the deferred character check runs once per batch of
						// writes.
						app.chrMakChk = false;
					}
					stop = 1;
					break;
				case 1:
					// Unconditional jump: the operand becomes the new script position.
					app.scr_idx = get_scr_code(app, app.scr_idx, 2);
					break;
				case 2:
					// Starts a message at the operand address and steps `scr_idx` past the
					// operand, so the script resumes after it once the message ends. The do-while
					// ends because `scr_msg_idx` is no longer -1.
					app.joy_wait = 3L;
					app.scr_msg_idx = get_scr_code(app, app.scr_idx, 2);
					app.scr_idx += 2;
					this.scr_msg_clr(app);
					break;
				case 3:
					// Stores an immediate value into a work slot. A value of 0 is written as 1,
					// and a negative destination skips the write. The instruction always spans
					// four units.
					arg1 = get_scr_code(app, app.scr_idx, 1);
					if (arg1 == 0)
					{
						arg1 = 1;
					}
					arg2 = get_scr_code(app, app.scr_idx + 2, 2);
					if (arg2 >= 0)
					{
						this.set_scr_work(app, arg2, arg1);
					}
					app.scr_idx += 4;
					break;
				case 4:
				{
					// Jump table. The first operand is the table base, the second is the address
					// of a one-value selector, and each entry is two units wide. For example, base
					// 100 with selector 3 reads the target from 106.
					int tableIdx = get_scr_code(app, app.scr_idx, 2);
					int selAddr = get_scr_code(app, app.scr_idx + 2, 2);
					int sel = get_scr_code(app, selAddr, 1);
					tableIdx += sel * 2;
					app.scr_idx = get_scr_code(app, tableIdx, 2);
					break;
				}
				case 6:
				case 7:
				case 8:
				{
					// Opcodes 6, 7 and 8 pick make-table row 0, 1 or 2. `scr_action_chk` returns
					// the position of a matching action, or a negative value when there is none,
					// in which case nothing else happens.
					int actionIdx = get_scr_code(app, app.scr_idx, 2);
					app.scr_idx += 2;
					int makeBase = this.tbl_make_base[opcode - 6];
					int actionPos = this.scr_action_chk(app, actionIdx, makeBase, this.tbl_make_makFlg[opcode - 6]);
					if (actionPos >= 0)
					{
						// Moves one past the matched position so that the following reads take the
						// data stored after the match.
						actionPos++;
						switch (opcode)
						{
						case 6:
							this.char_make_ctrl(app);
							break;
						case 7:
							// Stores the byte after the match into `scr_hensu[3]`. If `gchr_flg`
							// for the player is 0 and that value is 4 or `KEY_DIR_8`, the
							// characters are rebuilt and the batch stops here.
							app.scr_hensu[3] = (short)this.get_byte_code(app, actionPos);
							if (app.gchr_flg[app.plyIdx] == 0 && (app.scr_hensu[3] == 4 || app.scr_hensu[3] == KEY_DIR_8))
							{
								this.char_make_ctrl(app);
								stop = 1;
							}
							break;
						case 8:
							// Starts the message whose address follows the match. This ends the
							// opcode loop on its next test.
							app.scr_msg_idx = get_scr_code(app, actionPos, 2);
							break;
						}
					}
					break;
				}
				// Opcodes 9 to 14 compare two values (equal, not equal, less, greater,
				// less-or-equal, greater-or-equal). They jump to the third operand when the test
				// holds and otherwise skip the six-unit instruction. For example, 5 and 7 under
				// opcode 11 jump, while under opcode 12 they fall through.
				case 9:
					arg1 = get_scr_code(app, app.scr_idx, 1);
					arg2 = get_scr_code(app, app.scr_idx + 2, 1);
					if (arg1 == arg2)
					{
						app.scr_idx = get_scr_code(app, app.scr_idx + 4, 2);
					}
					else
					{
						app.scr_idx += 6;
					}
					break;
				case 10:
					arg1 = get_scr_code(app, app.scr_idx, 1);
					arg2 = get_scr_code(app, app.scr_idx + 2, 1);
					if (arg1 != arg2)
					{
						app.scr_idx = get_scr_code(app, app.scr_idx + 4, 2);
					}
					else
					{
						app.scr_idx += 6;
					}
					break;
				case 11:
					arg1 = get_scr_code(app, app.scr_idx, 1);
					arg2 = get_scr_code(app, app.scr_idx + 2, 1);
					if (arg1 < arg2)
					{
						app.scr_idx = get_scr_code(app, app.scr_idx + 4, 2);
					}
					else
					{
						app.scr_idx += 6;
					}
					break;
				case 12:
					arg1 = get_scr_code(app, app.scr_idx, 1);
					arg2 = get_scr_code(app, app.scr_idx + 2, 1);
					if (arg1 > arg2)
					{
						app.scr_idx = get_scr_code(app, app.scr_idx + 4, 2);
					}
					else
					{
						app.scr_idx += 6;
					}
					break;
				case 13:
					arg1 = get_scr_code(app, app.scr_idx, 1);
					arg2 = get_scr_code(app, app.scr_idx + 2, 1);
					if (arg1 <= arg2)
					{
						app.scr_idx = get_scr_code(app, app.scr_idx + 4, 2);
					}
					else
					{
						app.scr_idx += 6;
					}
					break;
				case 14:
					arg1 = get_scr_code(app, app.scr_idx, 1);
					arg2 = get_scr_code(app, app.scr_idx + 2, 1);
					if (arg1 >= arg2)
					{
						app.scr_idx = get_scr_code(app, app.scr_idx + 4, 2);
					}
					else
					{
						app.scr_idx += 6;
					}
					break;
				case 15:
				case 16:
				case 17:
				case 18:
				case 19:
					// Reading the first operand both as a value (`arg1`) and as a slot address
					// (`arg3`) writes the result back into the slot the left operand came from.
					// For example, a slot holding 7 with opcode 19 and operand 3 becomes 1.
					arg1 = get_scr_code(app, app.scr_idx, 1);
					arg3 = get_scr_code(app, app.scr_idx, 2);
					arg2 = get_scr_code(app, app.scr_idx + 2, 1);
					switch (opcode)
					{
					case 15:
						arg1 += arg2;
						break;
					case 16:
						arg1 -= arg2;
						break;
					case 17:
						arg1 *= arg2;
						break;
					case 18:
						// Division or modulo by zero yields 0 instead of raising an exception.
						if (arg2 == 0)
						{
							arg1 = 0;
						}
						else
						{
							arg1 /= arg2;
						}
						break;
					case 19:
						if (arg2 == 0)
						{
							arg1 = 0;
						}
						else
						{
							arg1 %= arg2;
						}
						break;
					}
					this.set_scr_work(app, arg3, arg1);
					app.scr_idx += 4;
					break;
				case 21:
				case 32:
					// Stores an immediate into a work slot. The operand is read in mode 1 only
					// when the opcode equals `KEY_DIR_7`, and in mode 2 otherwise.
					arg2 = get_scr_code(app, app.scr_idx + 2, (opcode == KEY_DIR_7) ? 1 : 2);
					arg1 = get_scr_code(app, app.scr_idx, 2);
					this.set_scr_work(app, arg1, arg2);
					app.scr_idx += 4;
					break;
				case 22:
				case 37:
					app.joy_wait = 3L;
					// Looks up a message from two keys. A nonzero `scr_work32`, which opcode 38
					// leaves when its value exceeds 65535, replaces the second operand and is
					// consumed. If `chk_scr_msg` returns -1, no message starts and the loop
					// carries on.
					arg1 = get_scr_code(app, app.scr_idx, (opcode == KEY_DIR_8) ? 2 : 1);
					if (app.scr_work32 != 0)
					{
						arg2 = app.scr_work32;
						app.scr_work32 = 0;
					}
					else
					{
						arg2 = get_scr_code(app, app.scr_idx + 2, 1);
					}
					app.scr_msg_idx = this.chk_scr_msg(app, arg1, arg2);
					if (app.scr_msg_idx != -1)
					{
						this.scr_msg_clr(app);
					}
					app.scr_idx += 4;
					break;
				case 23:
				{
					// Writes a flag. Flags 230 to 399 accept a nonzero value only when
					// `flg_eve_sys_set_chk` allows index `arg1 - 230`. Writing 0 is never blocked.
					arg1 = get_scr_code(app, app.scr_idx, 1);
					arg2 = get_scr_code(app, app.scr_idx + 2, 1);
					if (arg2 == 0 || arg1 < 230 || arg1 >= 400 || this.flg_eve_sys_set_chk(app, arg1 - 230))
					{
						app.scr_flg[arg1] = (sbyte)arg2;
					}
					// Writing flag 1 also steps `gchr_muki` of `eve_chr_num` down by one, wrapping
					// from 0 to 3.
					if (arg1 == 1)
					{
						app.gchr_muki[app.eve_chr_num]--;
						if (app.gchr_muki[app.eve_chr_num] < 0)
						{
							app.gchr_muki[app.eve_chr_num] = 3;
						}
					}
					else if (arg1 == KEY_SENSOR_INIT && arg2 == 1 && app.scr_flg[KEY_DIR_23] == 1)
					{
						app.scr_flg[KEY_DIR_25] = app.gchr_muki[app.plyIdx];
					}
					else if (arg1 == 58 && arg2 == 1 && app.scr_flg[KEY_DIR_23] == 2)
					{
						app.scr_flg[KEY_DIR_26] = app.gchr_muki[app.plyIdx];
					}
					else if (arg1 == KEY_DIR_23 && arg2 == 2 && this.kakoi_hit_chk(app, 2) > 0)
					{
						app.air_ship_ofy = 0;
						app.air_ship_addy = KEY_DIR_SC_UP;
					}
					app.scr_idx += 4;
					// Every flag except `KEY_DIR_22` arms the deferred character check that the
					// end opcode performs.
					if (arg1 != KEY_DIR_22)
					{
						app.chrMakChk = true;
					}
					break;
				}
				case 24:
				{
					// Writes a script variable. Indexes 3996 to 3999 are pseudo-variables that
					// store or send analytics and trophy values instead; they set `arg1` to -1 so
					// that no variable is written.
					arg1 = get_scr_code(app, app.scr_idx, 1);
					arg2 = get_scr_code(app, app.scr_idx + 2, 1);
					if (arg1 == 3998)
					{
						this.code_analytics_value = arg2;
						arg1 = -1;
					}
					else if (arg1 == 3999)
					{
						// An unset analytics value is sent as 1. It is cleared after each send, so
						// every send needs its own 3998 write first.
						if (this.code_analytics_value == 0)
						{
							this.code_analytics_value = 1;
						}
						this.analytics_send_idx(app, arg2, (long)this.code_analytics_value);
						this.code_analytics_value = 0;
						arg1 = -1;
					}
					else if (arg1 == 3996)
					{
						this.code_trophy_num = arg2;
						arg1 = -1;
					}
					else if (arg1 == 3997)
					{
						this.scr_trophy_set(app, this.code_trophy_num, arg2);
						arg1 = -1;
					}
					else if (arg1 == KEY_DIR_SC_UP)
					{
						// For this index the operand selects the stored value. 2 is kept as is, 3
						// becomes `srnd` modulo `scr_hensu[298] + 1` (so 4 gives 0 to 4), 14
						// becomes 30000 plus `makParDat[0]`, and anything else becomes 0.
						if (arg2 == 2)
						{
						}
						else if (arg2 == 3)
						{
							arg2 = this.srnd(app) % (app.scr_hensu[298] + 1);
						}
						else if (arg2 == 14)
						{
							arg2 = 30000 + app.makParDat[0];
						}
						else
						{
							arg2 = 0;
						}
					}
					if (arg1 >= 0)
					{
						app.scr_hensu[arg1] = (short)arg2;
					}
					// Writing 278 triggers event-message checks. With 0, variable 275 is first set
					// to 9999 and checked, and then the event flag at 230 plus `map_msg_eve` is
					// set when it is below 2000 and `flg_eve_sys_set_chk` allows it.
					if (arg1 == 278)
					{
						if (arg2 != 0)
						{
							if (arg2 == 1)
							{
								this.eve_msg_go_chk(app);
							}
							else if (arg2 == 2)
							{
								this.eve_msg_go_chk_sub(app, app.scr_hensu[275]);
							}
						}
						else
						{
							int msgNo = 9999;
							app.scr_hensu[275] = (short)msgNo;
							this.eve_msg_go_chk_sub(app, (short)msgNo);
							if (msgNo == 9999)
							{
								int flgIdx = 230 + app.map_msg_eve;
								if (flgIdx < 2000 && this.flg_eve_sys_set_chk(app, flgIdx - 230))
								{
									app.scr_flg[flgIdx] = 1;
								}
							}
						}
					}
					else if (arg1 == 275 && arg2 == 9998)
					{
						// Writing 9998 into 275 is replaced by the result of `chk_event` for
						// `scr_hensu[1090]`.
						app.scr_hensu[275] = this.chk_event(app, 0, app.scr_hensu[1090]);
					}
					else if (arg1 == 301)
					{
						// Writing 301 rebuilds the shop menu from the new value and the first make
						// parameter.
						this.shop_menu_make(app, app.scr_hensu[301], app.makParDat[0]);
					}
					app.scr_idx += 4;
					app.chrMakChk = true;
					break;
				}
				case 25:
					// Jumps when `scr_flg[arg1]` equals `arg2`, and otherwise skips the six-unit
					// instruction.
					arg1 = get_scr_code(app, app.scr_idx, 1);
					arg2 = get_scr_code(app, app.scr_idx + 2, 1);
					arg3 = get_scr_code(app, app.scr_idx + 4, 2);
					if (app.scr_flg[arg1] == arg2)
					{
						app.scr_idx = arg3;
					}
					else
					{
						app.scr_idx += 6;
					}
					break;
				case 26:
				{
					arg1 = get_scr_code(app, app.scr_idx, 1);
					arg2 = get_scr_code(app, app.scr_idx + 2, 1);
					arg3 = get_scr_code(app, app.scr_idx + 4, 1);
					arg4 = get_scr_code(app, app.scr_idx + 6, 2);
					// `chk_hensu` decides the branch, with the operands reordered. Nonzero jumps
					// to the fourth operand; otherwise the eight-unit instruction is skipped.
					if (this.chk_hensu(app, arg2, arg3, arg1) != 0)
					{
						app.scr_idx = arg4;
					}
					else
					{
						app.scr_idx += 8;
					}
					break;
				}
				case 27:
				case 28:
					arg1 = get_scr_code(app, app.scr_idx, 2);
					arg2 = get_scr_code(app, app.scr_idx + 2, 1);
					// Copies a flag (opcode `KEY_DIR_13`) or a variable into a work slot. The
					// second operand is the source index.
					if (opcode == KEY_DIR_13)
					{
						arg2 = app.scr_flg[arg2];
					}
					else
					{
						arg2 = app.scr_hensu[arg2];
					}
					this.set_scr_work(app, arg1, arg2);
					app.scr_idx += 4;
					break;
				case 29:
				case 30:
					// Subroutine call. The return address two units past the opcode is pushed on
					// `ret_idx`. The stack holds seven entries, and when it is full the call is
					// not made.
					if (app.ret_cnt < 7)
					{
						app.ret_idx[app.ret_cnt++] = app.scr_idx + 2;
						app.scr_idx = get_scr_code(app, app.scr_idx, (opcode == KEY_DIR_15) ? 2 : 1);
					}
					break;
				case 31:
					// Return pops the last address. With an empty stack the opcode does nothing.
					if (app.ret_cnt > 0)
					{
						app.scr_idx = app.ret_idx[--app.ret_cnt];
					}
					break;
				case 33:
				{
					// Warp. It clears warp characters, resets routing and both zoom targets, and
					// then returns early if the player's `gchr_hp` is 0.
					this.worp_chr_clr(app);
					GSYS.route_ctrl_init(1);
					zoom_ty = (zoom_tx = -1);
					if (app.gchr_hp[app.plyIdx] == 0)
					{
						break;
					}
					this.efe_wait_set(app, 1);
					arg1 = get_scr_code(app, app.scr_idx, 1);
					app.worpPosX = -1;
					// Operand 99 selects `worpFlg` 1 and any other value selects 2.
					if (arg1 == 99)
					{
						app.worpFlg = 1;
					}
					else
					{
						app.worpFlg = 2;
					}
					// `makParCnt` selects the warp form. 1 names a target map (except for values
					// 192 to 196). More than 3 gives x, y, `worpMuki` and map. Exactly 3 moves the
					// character at once through `chara_worp`. 0 derives the map.
					if (app.makParCnt == 1)
					{
						switch (app.makParDat[0])
						{
						case 192:
						case 193:
						case 194:
						case 195:
						case 196:
							app.scr_hensu[6] = 3;
							break;
						default:
							app.worpMap = app.makParDat[0];
							app.scr_hensu[6] = 6;
							break;
						}
					}
					else if (app.makParCnt > 3)
					{
						app.worpPosX = app.makParDat[0];
						app.worpPosY = app.makParDat[1];
						app.worpMuki = (sbyte)app.makParDat[2];
						app.worpMap = app.makParDat[3];
						app.scr_hensu[6] = 6;
					}
					else if (app.makParCnt == 3)
					{
						this.chara_worp(app, (short)app.makParDat[0], (short)app.makParDat[1], (sbyte)app.makParDat[2]);
						if (app.scr_tobi_flg != 0)
						{
							app.scr_tobi_flg = 2;
						}
					}
					else if (app.makParCnt == 0)
					{
						// The map number is `scr_hensu[299]` times 4 plus `scr_hensu[300]`, so 2
						// and 1 give map 9.
						app.worpMap = (app.scr_hensu[299] << 2) + app.scr_hensu[300];
						app.scr_hensu[6] = 6;
					}
					app.scr_idx += 2;
					break;
				}
				case 34:
					// When `chr_mov_ctrl` reports the move unfinished, `scr_idx` is stepped back
					// onto the opcode and the batch stops, so the same move is retried on the next
					// call.
					arg1 = get_scr_code(app, app.scr_idx, 2);
					if (this.chr_mov_ctrl(app, arg1))
					{
						app.scr_idx += 2;
					}
					else
					{
						app.scr_idx--;
						stop = 1;
					}
					break;
				case 35:
				{
					// Table call. The target is chosen as in opcode 4, and the return address
					// skips both four-unit operands. It is not made when seven returns are already
					// stacked.
					if (app.ret_cnt < 7)
					{
						int tableIdx = get_scr_code(app, app.scr_idx, 2);
						int selAddr = get_scr_code(app, app.scr_idx + 2, 2);
						int sel = get_scr_code(app, selAddr, 1);
						tableIdx += sel * 2;
						app.ret_idx[app.ret_cnt++] = app.scr_idx + 4;
						app.scr_idx = get_scr_code(app, tableIdx, 2);
					}
					break;
				}
				case 36:
					arg1 = get_scr_code(app, app.scr_idx, 1);
					arg2 = get_scr_code(app, app.scr_idx + 2, 1);
					// `item_chk_cnt` is set even when the item value 65535 skips the check.
					// Otherwise the result of `item_check` goes into `scr_flg[1]`.
					app.item_chk_cnt = get_scr_code(app, app.scr_idx + 4, 1);
					if (arg1 != 65535)
					{
						app.scr_flg[1] = (sbyte)this.item_chk(app, arg1, arg2);
					}
					app.scr_idx += 6;
					break;
				case 38:
					arg1 = get_scr_code(app, app.scr_idx, 1);
					// For the value 6666, the two bytes of `scr_hensu[288]` are packed into
					// decimal. For example, high byte 3 and low byte 5 give 20000 + 3000 + 5 =
					// 23005.
					if (arg1 == 6666)
					{
						arg1 = get_scr_code(app, app.scr_idx, 2);
						arg2 = 20000 + (app.scr_hensu[288] >> 8 & 255) * 1000 + (app.scr_hensu[288] & 255);
						this.set_scr_work(app, arg1, arg2);
						app.scr_idx += 2;
					}
					else
					{
						arg1 = get_scr_code(app, app.scr_idx, 2);
						// The fallback value is `scr_hensu[10]`, with 200 treated as 0. It is
						// replaced by a code built from the make parameters when the optional flag
						// gate passes.
						arg2 = app.scr_hensu[10];
						if (arg2 == 200)
						{
							arg2 = 0;
						}
						bool enabled = true;
						// With four or more parameters, `makParDat[2]` names a flag and
						// `makParDat[3]` selects the gate. With 0 the flag must be 0; with any
						// other value the flag must be 1, 2 or 4. A closed gate yields 8888.
						if (app.makParCnt >= 4)
						{
							if (app.makParDat[3] == 0)
							{
								if (app.scr_flg[app.makParDat[2]] != 0)
								{
									enabled = false;
								}
							}
							else if (app.scr_flg[app.makParDat[2]] != 1 && app.scr_flg[app.makParDat[2]] != 2 && app.scr_flg[app.makParDat[2]] != 4)
							{
								enabled = false;
							}
						}
						if (enabled)
						{
							if (app.makParCnt >= 3)
							{
								// With three or more parameters the result is 30000 + p0×10000 +
								// p1×100 + p2 mod 100. For example, 1, 2, 34 give 40234.
								arg2 = app.makParDat[2] % 100;
								arg2 += 30000 + app.makParDat[0] * 10000 + app.makParDat[1] * 100;
							}
							else
							{
								if (app.makParCnt >= 2)
								{
									arg2 = app.makParDat[1];
								}
								// With fewer parameters, p1 (or the fallback) is taken modulo 1000
								// and p0×1000 is added. For example, 3 and 25 give 3025.
								arg2 %= 1000;
								if (app.makParCnt >= 1)
								{
									arg2 += app.makParDat[0] * 1000;
								}
							}
						}
						else
						{
							arg2 = 8888;
						}
						app.scr_work32 = 0;
						// A value above 65535 cannot go into a work slot. It is parked in
						// `scr_work32` for the next message lookup (opcode 22 or 37) instead. For
						// example, p0 = 4 with three parameters gives at least 70000.
						if (arg2 > 65535)
						{
							app.scr_work32 = arg2;
						}
						else
						{
							this.set_scr_work(app, arg1, arg2);
						}
						app.scr_idx += 2;
					}
					break;
				case 39:
				{
					arg1 = get_scr_code(app, app.scr_idx, 2);
					// Treasure pickup for the hit character. Each hit owns three consecutive
					// `makParDat` entries (type, number, count), of which only the low byte is
					// used.
					if (app.chkChrHit >= 0)
					{
						int itemIdx = -1;
						int itemType = app.makParDat[app.chkChrHit * 3] & 255;
						int itemNo = app.makParDat[app.chkChrHit * 3 + 1] & 255;
						int itemCount = app.makParDat[app.chkChrHit * 3 + 2] & 255;
						if (itemType == 5)
						{
							// Gold is count times number, added to the 32-bit value at `scr_hensu`
							// 308. If the sum would exceed 99999999, the money stays unchanged and
							// `scr_flg[2]` becomes 2; on success it becomes 1.
							itemCount *= itemNo;
							int gold = this.sint_get(app, app.scr_hensu, 308);
							gold += itemCount;
							if (gold <= 99999999)
							{
								this.sint_set(app, app.scr_hensu, 308, gold);
								app.scr_flg[2] = 1;
							}
							else
							{
								app.scr_flg[2] = 2;
							}
							if (japan)
							{
								app.code_put_work_str[0] = string.Format("{0} GOLD", itemCount);
							}
							else
							{
								app.code_put_work_str[0] = string.Format("{0} gold", itemCount);
							}
							app.code_put_work[0] = 1;
						}
						else if (itemType == 1)
						{
							// Weapon parameters are rebuilt. Entry 0 is 1 when extras exist, and
							// the extras come from make index 3 onward. Each pair after the fourth
							// counts as one option, so a `makParCnt` of 8 gives 2 options.
							for (int i = 0; i < app.tbox_wep_param.Length; i++)
							{
								app.tbox_wep_param[i] = 0;
							}
							int optionCnt = 0;
							if (app.makParCnt > 3)
							{
								for (int j = 3; j < app.makParCnt; j++)
								{
									app.tbox_wep_param[1 + (j - 3)] = (short)(app.makParDat[app.chkChrHit * 3 + j] & 255);
								}
								app.tbox_wep_param[0] = 1;
								if (app.makParCnt > 4)
								{
									optionCnt = (app.makParCnt - 4) / 2;
								}
							}
							// The item index is a per-type base plus the number. The icon pattern
							// and colour come from it, and `item_chk` with mode 2 is applied to
							// it.
							itemIdx = this.item_base_tbl[itemType] + itemNo;
							app.item_col_idx2 = this.item_icon_ptn_get(app, itemIdx);
							app.item_col_idx = col_idx_tbl[optionCnt];
							this.item_chk(app, itemIdx, 2);
							app.code_put_work_str[0] = this.get_wep_name_code(app, itemIdx, app.tbox_wep_param[1], optionCnt, 1);
							app.code_put_work[0] = itemCount;
						}
						else
						{
							itemIdx = this.item_base_tbl[itemType] + itemNo;
							app.item_col_idx2 = this.item_icon_ptn_get(app, itemIdx);
							app.item_col_idx = 10 + itemType;
							this.item_chk(app, itemIdx, 2);
							if (japan)
							{
								app.code_put_work_str[0] = item_nam_tbl[itemIdx];
							}
							else
							{
								app.code_put_work_str[0] = e_item_nam_tbl[itemIdx];
							}
							app.code_put_work[0] = itemCount;
						}
						// The displayed amount is also stored in `scr_hensu[318]`.
						app.scr_hensu[318] = (short)app.code_put_work[0];
						// Unless gold overflowed, a sound plays and the chest is recorded as
						// opened. Its slot is the map's item number plus this chest's offset from
						// `tboxIdx`, and bit slot+1 is set in the field starting at index 319 +
						// `scr_hensu[299]`×2, but only while the slot is below `KEY_DIR_18` and
						// inside the map's chest count.
						if (app.scr_flg[2] != 2)
						{
							this.snd_req_sub(app, 10, 3);
							int eve_chr_num = app.eve_chr_num;
							int map_item_num = this.get_map_item_num(app, app.scr_hensu[299], app.scr_hensu[300]);
							int boxIdx = eve_chr_num - app.tboxIdx + map_item_num;
							int map_item_cnt = this.get_map_item_cnt(app, app.scr_hensu[299], app.scr_hensu[300]);
							if (boxIdx < KEY_DIR_18 && map_item_cnt > 0 && eve_chr_num - app.tboxIdx < map_item_cnt)
							{
								this.sint_bit_set(app, app.scr_hensu, 319 + app.scr_hensu[299] * 2, 2, boxIdx + 1, 1);
								this.Update_Counter(app, 1105, 1);
								this.tbx_open_set(app, eve_chr_num);
								this.mini_map_point_set(app, app.gchr_x[eve_chr_num], app.gchr_y[eve_chr_num], app.gchr_atr_size_x[eve_chr_num], app.gchr_atr_size_y[eve_chr_num], -1);
							}
						}
						app.scr_tbox_msg_flg = 1;
						// The item index is written into the work slot. For gold it stays -1.
						arg2 = itemIdx;
						this.set_scr_work(app, arg1, arg2);
					}
					app.scr_idx += 2;
					break;
				}
				case 40:
				{
					// Same table selection as the jump table, but the chosen entry is written into
					// a work slot and the six-unit instruction is skipped.
					arg1 = get_scr_code(app, app.scr_idx, 2);
					int tableIdx = get_scr_code(app, app.scr_idx + 2, 2);
					int selAddr = get_scr_code(app, app.scr_idx + 4, 2);
					int sel = get_scr_code(app, selAddr, 1);
					tableIdx += sel * 2;
					arg2 = get_scr_code(app, tableIdx, 2);
					this.set_scr_work(app, arg1, arg2);
					app.scr_idx += 6;
					break;
				}
				case 41:
					arg1 = get_scr_code(app, app.scr_idx, 1);
					// Copies make parameter `arg1` into a work slot only when that many parameters
					// exist.
					if (app.makParCnt > arg1)
					{
						arg2 = get_scr_code(app, app.scr_idx + 2, 2);
						this.set_scr_work(app, arg2, app.makParDat[arg1]);
					}
					app.scr_idx += 4;
					break;
				case 42:
					arg1 = get_scr_code(app, app.scr_idx, 1);
					// Effect. On the first pass (`efe_draw_flg` 0) the effect is started,
					// `scr_idx` is rewound onto the opcode and the batch stops. Later passes poll
					// `disp_efe_ctrl` until it returns true, then skip the ten-unit operands and
					// clear the flag.
					if (app.efe_draw_flg == 0)
					{
						arg2 = get_scr_code(app, app.scr_idx + 2, 1);
						arg3 = get_scr_code(app, app.scr_idx + 4, 1);
						arg4 = get_scr_code(app, app.scr_idx + 6, 1);
						arg5 = get_scr_code(app, app.scr_idx + 8, 1);
						this.efe_set(app, arg1, arg2, arg3, arg4, arg5);
						app.scr_idx--;
						stop = 1;
					}
					else if (this.disp_efe_ctrl(app))
					{
						app.scr_idx += 10;
						app.efe_draw_flg = 0;
					}
					else
					{
						app.scr_idx--;
						stop = 1;
					}
					break;
				case 43:
					arg1 = get_scr_code(app, app.scr_idx, 1);
					// The value 9999 stops sound channel 0. Any other value requests that
					// background music.
					if (arg1 == 9999)
					{
						this.snd_stop(app, 0);
					}
					else
					{
						this.bgm_req(app, arg1);
					}
					app.scr_idx += 2;
					break;
				case 44:
					app.scr_idx += 2;
					break;
				case 45:
					arg1 = get_scr_code(app, app.scr_idx, 1);
					// The value 5555 takes the sound from the low byte of the first make
					// parameter. Values not below `KEY_DIR_27` are skipped but still consumed.
					if (arg1 == 5555)
					{
						arg1 = app.makParDat[0] & 255;
					}
					if (arg1 < KEY_DIR_27)
					{
						this.snd_req_sub(app, arg1, 1);
					}
					app.scr_idx += 2;
					break;
				case 255:
					app.scr_idx += 2;
					break;
				// Unknown opcodes consume only their opcode unit, so the next unit is read as an
				// opcode.
				default:
					break;
				}
			}
			while (app.scr_msg_idx == -1 && stop == 0);
			// Cleared after every opcode batch, however the batch ended.
			app.scr_flg[KEY_DIR_21] = 0;
		}
		else
		{
			// While a map name is being shown and flag 71 is clear, only the running effect is
			// advanced (or cleared when bit 128 is set) and no text is read.
			if (app.map_name_pha != 0 && app.scr_flg[71] == 0)
			{
				if (app.efe_draw_flg != 0)
				{
					if ((app.efe_draw_flg & 128) == 0)
					{
						this.disp_efe_ctrl(app);
					}
					else
					{
						app.efe_draw_flg = 0;
					}
				}
				return 1;
			}
			// Set when this call consumed message bytes. The final key-wait test only accepts
			// input on calls that read nothing.
			int msgRead = 0;
			bool again;
			do
			{
				// Page-level trackers. `noText` stays 1 until a visible character arrives,
				// `hasTag` records that a tag was seen, and `joinLine` stays 1 only while every
				// tag type is 106. A page break reads them to choose wait 1, 4 or 6.
				int joinLine = 1;
				int noText = 1;
				int hasTag = 0;
				msgRead = 0;
				int topState = 0;
				// Byte loop. It continues while a message is open and either mode is 1, or reveal
				// speed is 0 with no wait and no wait counter running.
				do
				{
					if (app.scr_msg_idx != -1)
					{
						int code = app.scr_data[app.scr_msg_idx] & 255;
						// Byte 255 followed by a value of 252 or more ends the message. The
						// position is kept in `scr_msg_idx_mem`, and a wait is requested unless a
						// page break has just been handled.
						if (code == 255 && (app.scr_data[app.scr_msg_idx + 1] & 255) >= 252)
						{
							if (app.old_scr_msg_wait == 0)
							{
								app.scr_msg_wait = 1;
							}
							app.scr_msg_idx_mem = app.scr_msg_idx;
							app.scr_msg_idx = -1;
						}
						if (app.scr_msg_idx != -1 && app.scr_msg_wait == 0)
						{
							msgRead = 1;
							// The wait counter from the timed-pause command counts down one step
							// per byte read.
							if (app.scr_msg_wait_cnt != 0)
							{
								app.scr_msg_wait_cnt--;
							}
							// A line-end byte advances to the next of three lines. On the third
							// line it requests a page wait instead. It is ignored right after a
							// page break (`old_scr_msg_wait` set).
							if (code == 0)
							{
								if (app.old_scr_msg_wait == 0)
								{
									if (app.scr_msg_line < 3)
									{
										if (lineSkip == 0)
										{
											app.scr_msg_line++;
										}
										else
										{
											app.scr_msg[app.scr_msg_line] = string.Empty;
											app.a_msg[app.scr_msg_line].Length = 0;
											if (app.scr_msg_line == 0)
											{
												noText = 1;
												hasTag = 0;
												msgRead = 0;
												joinLine = 1;
											}
										}
									}
									else
									{
										app.scr_msg_wait = 1;
									}
								}
								app.scr_msg_idx++;
								lineSkip = 0;
							}
							else
							{
								string text = string.Empty;
								int charCnt = 0;
								int startIdx = app.scr_msg_idx;
								app.scr_msg_idx++;
								int next = app.scr_data[app.scr_msg_idx] & 255;
								// Lead bytes from 128 to 159 and from 224 upward start a two-byte
								// Shift-JIS character, so both bytes are converted and consumed
								// together.
								if (code >= 128 && (code < 160 || code >= 224))
								{
									text = this.sjis_to_unicode(app.scr_data, app.scr_msg_idx - 1, 2);
									app.scr_msg_idx++;
									noText = 0;
									app.msg_null_flg = 0;
									charCnt = 1;
									app.a_msg[app.scr_msg_line].Append(text);
								}
								else if (code == 92)
								{
									if (next == 71)
									{
										this.msg_game_set(app);
										app.scr_msg_wait = 5;
									}
									else if (next == 80)
									{
										// A choice entry is written into the line as the marker
										// `%@`. The range of lines holding entries is tracked for
										// later shuffling.
										text = "%@";
										app.scr_msg_idx++;
										app.sel_cnt++;
										if (app.rnd_line_sta > app.scr_msg_line)
										{
											app.rnd_line_sta = app.scr_msg_line;
										}
										if (app.rnd_line_end < app.scr_msg_line)
										{
											app.rnd_line_end = app.scr_msg_line;
										}
									}
									else if (next == 85)
									{
										// Choice prompt. An optional digit byte sets the depth
										// (offset from `KEY_DIR_SHARP`) and is consumed. The
										// stored depth is that offset plus 1, or 1 when no digit
										// follows, and wait 2 hands control to the choice handler.
										int depth = app.scr_data[app.scr_msg_idx + 1] & 255;
										app.uin_sindo = 0;
										if (depth >= KEY_DIR_SHARP && depth <= 57)
										{
											app.uin_sindo = (short)(depth - KEY_DIR_SHARP);
											app.scr_msg_idx++;
										}
										app.uin_sindo += 1;
										app.scr_msg_wait = 2;
										app.scr_msg_idx++;
										app.not_flip_cnt = 1;
										if (app.shop_sel_wait != 0)
										{
											app.not_flip_cnt = (int)app.shop_sel_wait;
										}
									}
									else if (next == 67)
									{
										// Cancel index, parsed from the single character that
										// follows.
										app.can_idx = int.Parse(this.sjis_to_unicode(app.scr_data, app.scr_msg_idx + 1, 1));
										app.scr_msg_idx += 2;
									}
									else if (next == 82)
									{
										// Shuffles the choice lines. They are copied to
										// `rnd_msg_tmp` first so the permutation reads the
										// original order. The `rnd_sel_tbl` row is `srnd & 1` for
										// two lines or `srnd & 7` otherwise, and that row also
										// maps the selection back when the choice is confirmed.
										int lineCnt = app.rnd_line_end - app.rnd_line_sta + 1;
										for (int i = 0; i < lineCnt; i++)
										{
											app.rnd_msg_tmp[i] = app.scr_msg[app.rnd_line_sta + i];
										}
										if (lineCnt == 2)
										{
											app.rnd_idx = (this.srnd(app) & 1);
										}
										else
										{
											app.rnd_idx = (this.srnd(app) & 7);
										}
										for (int i = 0; i < lineCnt; i++)
										{
											app.scr_msg[app.rnd_line_sta + i] = app.rnd_msg_tmp[this.rnd_sel_tbl[app.rnd_idx][i]];
										}
										app.scr_msg_idx++;
									}
									else if (next == 84)
									{
										app.kaiwa_sel_flg = 1;
										app.kaiwa_time = 0;
										// The time limit is three parsed characters divided by 10
										// and capped at `KEY_DIR_16`. For example, "090" adds 9
										// per call, and the choice auto-confirms when the sum
										// reaches 270.
										app.kaiwa_time_add = (sbyte)int.Parse(this.sjis_to_unicode(app.scr_data, app.scr_msg_idx + 1, 3));
										app.kaiwa_time_add /= 10;
										if (app.kaiwa_time_add > KEY_DIR_16)
										{
											app.kaiwa_time_add = KEY_DIR_16;
										}
										app.scr_msg_idx += 4;
									}
									else if (next == 83)
									{
										// Preset selection from one parsed character, which also
										// clears column 2 of that entry's `uin_posi`.
										app.sel_idx = (sbyte)int.Parse(this.sjis_to_unicode(app.scr_data, app.scr_msg_idx + 1, 1));
										app.scr_msg_idx += 2;
										app.uin_posi[(int)app.sel_idx][2] = 0;
									}
									else if (next == 75 || next == 78 || next == 66)
									{
										// Page-break commands. 78 also arms waiting for movement,
										// and 66 keeps the picture on clear.
										if (next == 78)
										{
											app.mov_next_chk = true;
										}
										else if (next == 66)
										{
											app.bup_not_clr = true;
										}
										app.scr_msg_idx++;
										// A normal page waits for a key (1). A page holding only
										// tags instead breaks at once (4), or re-reads immediately
										// (6) when all its tags were type 106.
										if (app.top_msg_flg == 0)
										{
											app.scr_msg_wait = 1;
											if (noText != 0 && hasTag != 0)
											{
												app.scr_msg_wait = 4;
												if (joinLine == 1)
												{
													app.scr_msg_wait = 6;
												}
											}
										}
										else
										{
											// When a top-message tag is active, commands and
											// strings are stripped from the line and it is merged
											// onto the line above. `top_msg_flg` 2 then stops any
											// further appending.
											StringBuilder stringBuilder2 = new StringBuilder();
											this.del_msg_com(app, app.scr_msg[app.scr_msg_line]);
											this.del_msg_str(app, stringBuilder2, app.scr_msg[app.scr_msg_line]);
											app.scr_msg[app.scr_msg_line] = stringBuilder2.ToString();
											if (app.scr_msg_line > 0)
											{
												app.scr_msg[app.scr_msg_line - 1] += app.scr_msg[app.scr_msg_line];
												app.scr_msg[app.scr_msg_line] = string.Empty;
												app.scr_msg_line = 0;
											}
											app.top_msg_flg = 2;
											topState = 0;
										}
									}
									else if (next == 87)
									{
										// A timed pause: the wait counter is loaded and a key wait
										// is requested.
										app.scr_msg_wait_cnt = KEY_DIR_16;
										app.scr_msg_wait = 1;
										app.scr_msg_idx++;
									}
									else if (next == 77)
									{
										// Maximum choice count, from one parsed character.
										app.uin_cnt_max = (sbyte)int.Parse(this.sjis_to_unicode(app.scr_data, app.scr_msg_idx + 1, 1));
										app.scr_msg_idx += 2;
									}
									else if (next == 69)
									{
										// Explicit end of message, handled like the 255
										// terminator, except that a page of only tags asks for the
										// page-break state.
										app.scr_msg_idx_mem = app.scr_msg_idx;
										app.scr_msg_idx = -1;
										if (app.old_scr_msg_wait == 0)
										{
											app.scr_msg_wait = 1;
										}
										if (noText != 0 && hasTag != 0)
										{
											app.scr_msg_wait = 4;
										}
									}
									else if (next >= KEY_DIR_SHARP && next <= 57)
									{
										lineSkip = 1;
									}
								}
								else
								{
									// Single-byte character. A byte equal to `KEY_DIR_23` opens a
									// tag that runs until the next `KEY_DIR_23`, 0 or 255, and the
									// tag's second byte selects its kind.
									text = this.sjis_to_unicode(app.scr_data, app.scr_msg_idx - 1, 1);
									if (code == KEY_DIR_23)
									{
										int tagEnd = 0;
										int isName = 0;
										int isWork = 0;
										code = app.scr_data[app.scr_msg_idx] & 255;
										hasTag = 1;
										if (code != 106)
										{
											joinLine = 0;
										}
										if (code == 110)
										{
											isName = 1;
										}
										else if (code == 84)
										{
											app.top_msg_flg = 1;
											topState = 1;
										}
										else if (code == 98)
										{
											isWork = 1;
										}
										do
										{
											code = app.scr_data[app.scr_msg_idx] & 255;
											if (code != 0 && code != 255)
											{
												if (code != KEY_DIR_23)
												{
													stringBuilder.Append(text);
													stringBuilder.Append(this.sjis_to_unicode(app.scr_data, app.scr_msg_idx, 1));
													text = stringBuilder.ToString();
													stringBuilder.Length = 0;
												}
												else
												{
													tagEnd = 1;
												}
												app.scr_msg_idx++;
											}
											else
											{
												tagEnd = 1;
											}
										}
										while (tagEnd == 0);
										if (isName != 0)
										{
											// The tag text still begins with its opening byte, so
											// index 2 is the name number and index 3 is the
											// length. "A" means 10, and the length is capped at
											// the name's actual length.
											int nameIdx = int.Parse(text.Substring(2, 1));
											string s = text.Substring(3, 1);
											int nameLen;
											if (japan)
											{
												if (s == "A")
												{
													nameLen = 10;
												}
												else
												{
													nameLen = int.Parse(s);
												}
											}
											else if (s == "A")
											{
												nameLen = 10;
											}
											else
											{
												nameLen = int.Parse(s);
											}
											if (nameIdx < 8)
											{
												if (nameLen > app.ply_name_tbl[nameIdx].Length)
												{
													nameLen = app.ply_name_tbl[nameIdx].Length;
												}
												text = app.ply_name_tbl[nameIdx].Substring(0, nameLen);
											}
											else if (nameIdx == 8)
											{
												// Name number 8 is a numeric value. The 32-bit value
												// at index 1079 is used when flag 201 is set, and
												// `btl_total_dam` when flag 202 is set.
												if (app.scr_flg[201] != 0)
												{
													text = this.slong_get(app, app.scr_hensu, 1079).ToString();
												}
												else if (app.scr_flg[202] != 0)
												{
													text = app.btl_total_dam.ToString();
												}
											}
											else if (japan)
											{
												// Any other number uses the group-name table at
												// variable index `KEY_DIR_4`×12 + `KEY_DIR_5`×4 +
												// `KEY_DIR_SHARP`. For example, 1, 2 and 3 give 23.
												text = this.tougijyou_emy_grp_name[app.scr_hensu[KEY_DIR_4] * 4 * 3 + app.scr_hensu[KEY_DIR_5] * 4 + app.scr_hensu[KEY_DIR_SHARP]];
											}
											else
											{
												text = this.e_tougijyou_emy_grp_name[app.scr_hensu[KEY_DIR_4] * 4 * 3 + app.scr_hensu[KEY_DIR_5] * 4 + app.scr_hensu[KEY_DIR_SHARP]];
											}
											charCnt = text.Length;
											app.a_msg[app.scr_msg_line].Append(text);
										}
										else if (isWork != 0)
										{
											// Work-string tag. When the stored string contains a
											// `%C` marker, the part between index 3 and the next
											// `%C` is kept and stored back. The line receives the
											// placeholder `%w2`, while `a_msg` gets the real text.
											int workIdx = int.Parse(text.Substring(2, 1));
											string work = text = app.code_put_work_str[workIdx];
											charCnt = text.Length;
											if (text.IndexOf("%C") >= 0)
											{
												int end = text.IndexOf("%C", 3);
												work = text.Substring(3, end - 3);
												charCnt = work.Length;
												app.code_put_work_str[workIdx] = work;
											}
											text = "%w2";
											app.a_msg[app.scr_msg_line].Append(work);
										}
									}
									else
									{
										noText = 0;
										app.msg_null_flg = 0;
										charCnt = 1;
										app.a_msg[app.scr_msg_line].Append(text);
									}
									// When `top_msg_flg` is left over from an earlier call and no
									// top tag was read on this pass, the byte is pushed back to
									// `startIdx` and a page break is requested, so the character
									// is read again on a fresh page.
									if (app.top_msg_flg != 0 && topState == 0)
									{
										app.top_msg_flg = 0;
										app.scr_msg_wait = 4;
										topState = 2;
										app.scr_msg_idx = startIdx;
									}
								}
								app.old_scr_msg_wait = 0;
								// Appends the decoded text to the current line. Each character
								// adds 1 to the line count and `KEY_DIR_6` to `scr_msg_cnt_max`,
								// which sets how far the reveal must run.
								if (app.top_msg_flg != 2 && topState != 2 && app.scr_msg_line < 3)
								{
									stringBuilder.Append(app.scr_msg[app.scr_msg_line]);
									stringBuilder.Append(text);
									app.scr_msg[app.scr_msg_line] = stringBuilder.ToString();
									stringBuilder.Length = 0;
									app.scr_msg_cnt[app.scr_msg_line] += charCnt;
									app.scr_msg_cnt_max += charCnt * KEY_DIR_6;
								}
							}
						}
					}
				}
				while (app.scr_msg_idx != -1 && (mode == 1 || (app.scr_msg_spd == 0 && app.scr_msg_wait == 0 && app.scr_msg_wait_cnt == 0)));
				again = false;
				// Wait 6 is a silent page turn: the page's codes are applied and the next message
				// is set, and reading starts over without waiting for input.
				if (app.scr_msg_wait == 6)
				{
					this.scr_msg_code_set(app);
					this.next_msg_set(app, 0);
					again = true;
				}
			}
			while (again);
			// Soft-key labels are cleared on every call except during wait 5.
			if (app.scr_msg_wait != 5)
			{
				app.sftKeyChg = 0;
				app.sftKeyChg2 = 0;
			}
			app.cptDrw |= app.msgFlg;
			// While an effect of type 1 to 3 is drawing, or effect requests exceed `tefe_lock_cnt`
			// outside `KEY_DIR_MAX`, bits 8 and 512 of `cptDrw` are cleared (-521 is ~520), unless
			// the next-move flag is set.
			if ((app.efe_draw_flg & 127) == 2 || (app.efe_draw_flg & 127) == 3 || (app.efe_draw_flg & 127) == 1 || (this.shared_data.effect_req_cnt > app.tefe_lock_cnt && app.gamPha != KEY_DIR_MAX))
			{
				if (!app.mov_next_flg)
				{
					app.cptDrw &= -521;
				}
			}
			if (mode == 0)
			{
				app.map_rewrite_flg = 1;
				// Skip is offered only in modes 4 and `KEY_DIR_8` of `scr_hensu[3]`, with no
				// history or warp message open. Using it sets flag 136 to 2, ends the message,
				// stops moves and trims the top-message table.
				if (app.scr_flg[137] == 0 && (app.scr_hensu[3] == 4 || app.scr_hensu[3] == KEY_DIR_8) && app.rireki_disp_flg == 0 && app.mes_worp_flg == 0 && app.scr_hensu[276] == 0 && app.scr_flg[136] == 0)
				{
					app.sftKeyChg = KEY_DIR_3;
					if (this.double_touch_chk(-1) || (app.joyTrg & _KEY_DIR_SOFT1) != 0L)
					{
						this.snd_req_sub(app, KEY_DIR_8, 1);
						app.scr_flg[136] = 2;
						app.old_scr_msg_wait = 0;
						app.scr_msg_wait = 1;
						app.scr_msg_idx = -1;
						app.move_chr_cnt = (app.move_act_flg = 0);
						this.next_msg_set(app, 1);
						for (int k = 0; k < KEY_DIR_16; k++)
						{
							if (app.top_msg_tbl[k][6] > 2)
							{
								app.top_msg_tbl[k][6] = 2;
							}
							if (app.top_msg_tbl[k][5] > 0)
							{
								app.top_msg_tbl[k][0] = 9999;
								app.top_msg[k] = string.Empty;
							}
						}
						this.double_touch_init(false);
						return 1;
					}
				}
				// History can be opened only outside the listed menu and shop states. The choice
				// count is preserved in `uin_cnt_copy` so the choice can be rebuilt on return.
				if (app.scr_flg[177] == 0 && app.scr_flg[136] != 2)
				{
					if (app.rireki_disp_flg == 0 && app.yad_plate_flg == 0 && app.scr_hensu[277] != 5 && app.scr_hensu[301] == 0 && app.scr_msg_shop_msg_flg == 0 && app.scr_hensu[277] != 8 && app.scr_hensu[277] != 9 && app.scr_hensu[277] != 4 && (app.scr_hensu[276] == 0 || (app.scr_hensu[277] != 0 && app.scr_hensu[277] != 2)))
					{
						app.sftKeyChg2 = KEY_DIR_27;
						if ((app.joyTrg & 512L) != 0L || this.hp_history_btn_chk())
						{
							this.snd_req_sub(app, KEY_DIR_8, 1);
							this.rireki_init(app);
							if (app.scr_msg_wait == 2)
							{
								if (app.uin_cnt > 0)
								{
									app.uin_cnt_copy = app.uin_cnt;
								}
								app.uin_cnt = 0;
							}
							else if (app.scr_msg_wait == 3 || app.scr_msg_wait == 4)
							{
								this.cptDraw_clr(app, app.bup_not_clr);
							}
							return 1;
						}
					}
				}
				if (app.scr_msg_wait == 2)
				{
					if (app.uin_cnt > 0)
					{
						// `uin_cnt` is nonzero only when choice entries exist. It holds two
						// entries per option, so the selection wraps modulo `uin_cnt / 2`.
						bool cancel = false;
						int decide = 0;
						app.kaiwa_time += app.kaiwa_time_add;
						if (app.scr_msg_sel_wait == 0)
						{
							if ((app.mnuFlg & KEY_DIR_2) != 0)
							{
								int cancelKey = SYS_KEY_BUTTON_ON;
								app.sftKeyChg = 3;
								if ((app.joyTrg & cancelKey) != 0L)
								{
									// Without a cancel index, cancelling picks option `sel_cnt / 2
									// - 1` when `sel_cnt` is at least 4, and otherwise 0. For
									// example, a `sel_cnt` of 6 gives 2.
									if (app.can_idx == -1)
									{
										if (app.sel_cnt >= 4)
										{
											app.sel_idx = (short)(app.sel_cnt / 2 - 1);
										}
										else
										{
											app.sel_idx = 0;
										}
									}
									else
									{
										app.sel_idx = (short)app.can_idx;
									}
									cancel = true;
								}
							}
							else if (app.scr_hensu[3] == KEY_DIR_9 || app.scr_hensu[3] == KEY_DIR_10 || app.scr_hensu[3] == KEY_DIR_11 || app.scr_hensu[3] == KEY_DIR_17 || app.scr_hensu[3] == KEY_DIR_18 || app.scr_hensu[3] == KEY_DIR_16 || app.scr_hensu[3] == KEY_DIR_22)
							{
								int cancelKey = SYS_KEY_BUTTON_ON;
								app.sftKeyChg = 4;
								if ((app.joyTrg & cancelKey) != 0L)
								{
									if (app.scr_hensu[3] == KEY_DIR_16)
									{
										app.sel_idx = 9;
									}
									else
									{
										app.sel_idx = 2;
									}
									cancel = true;
								}
							}
							else if (app.scr_hensu[3] == 4 && app.scr_flg[KEY_DIR_ALL] != 0)
							{
								app.sftKeyChg = 3;
								if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L)
								{
									app.sel_idx = 9;
									cancel = true;
								}
							}
							// Screen keys in mask 114688 are ignored while any `joyCnt` bit in
							// 1225 is held. Tapping the highlighted option confirms it. A tap on
							// another option either just moves the highlight with a sound or, in
							// the remaining modes, confirms it at once.
							long touchKey = app.joyTrg & 114688L;
							if ((app.joyCnt & 1225L) == 0L && !cancel && 0L != touchKey)
							{
								int keyIdx = this.get_sc_key_idx(touchKey);
								if (app.sel_idx == keyIdx)
								{
									decide = 1;
								}
								else if (this.touch_mode == 0 || app.scr_hensu[3] == 4 || app.scr_hensu[3] == KEY_DIR_8 || app.scr_hensu[3] == KEY_DIR_9 || app.scr_hensu[3] == KEY_DIR_10 || app.scr_hensu[3] == KEY_DIR_16 || app.scr_hensu[3] == KEY_DIR_11 || app.scr_hensu[3] == KEY_DIR_22 || app.scr_hensu[3] == KEY_DIR_18 || app.yad_plate_flg == 2)
								{
									this.snd_req_sub(app, KEY_DIR_7, 1);
								}
								else
								{
									decide = 1;
								}
								app.sel_idx = (short)keyIdx;
							}
						}
						else
						{
							// Counting down the confirm delay. When it reaches 0, `decide` 2
							// commits the choice on this call.
							app.scr_msg_sel_wait--;
							if (app.scr_msg_sel_wait == 0)
							{
								decide = 2;
							}
						}
						if (app.scr_msg_sel_wait == 0 && app.scr_msg_draw_chk == 0)
						{
							if (cancel || decide != 0 || (app.joyTrg & _KEY_DIR_SELECT) != 0L || (app.kaiwa_sel_flg != 0 && app.kaiwa_time >= 270))
							{
								// A first confirm plays a sound and starts the `KEY_DIR_1` delay
								// instead of committing. Cancel, the delay's end, or an unlisted
								// `yad_plate_flg` commits directly.
								if (decide != 2 && !cancel && (app.yad_plate_flg == 0 || app.yad_plate_flg == 1 || app.yad_plate_flg == 2))
								{
									if (!cancel)
									{
										this.snd_req_sub(app, KEY_DIR_8, 1);
									}
									else
									{
										this.snd_req_sub(app, KEY_DIR_8, 1);
									}
									if (decide != 0 || (app.joyTrg & _KEY_DIR_SELECT) != 0L || app.kaiwa_sel_flg != 0)
									{
										app.scr_msg_sel_wait = KEY_DIR_1;
									}
								}
								else
								{
									if (cancel || decide == 1 || (decide == 0 && (app.joyTrg & _KEY_DIR_SELECT) != 0L))
									{
										if (!cancel)
										{
											this.snd_req_sub(app, KEY_DIR_8, 1);
										}
										else
										{
											this.snd_req_sub(app, KEY_DIR_8, 1);
										}
									}
									app.scr_msg_wait = 0;
									if (!cancel && app.rnd_idx != -1)
									{
										// Shuffled choices are mapped back through the same
										// `rnd_sel_tbl` row, so the script sees the option's
										// original position.
										app.sel_idx = (short)this.rnd_sel_tbl[app.rnd_idx][(int)app.sel_idx];
									}
									app.scr_hensu[4] = app.sel_idx;
									// The reply message key is 4000 + selection + (depth − 1)×10.
									// For example, option 1 at depth 2 gives 4011.
									app.scr_msg_idx = this.chk_scr_msg(app, app.scr_msg_idx, 4000 + app.sel_idx + (app.uin_sindo - 1) * 10);
									this.scr_msg_clr(app);
									// Per-message request and state flags are cleared so the reply
									// starts clean.
									app.scr_bgm_req_flg = (app.scr_snd_req_flg = 0);
									app.mes_medal_flg = (app.mes_gold_flg = (app.mes_vib_flg = 0));
									app.mes_fuki_bit = 0;
									app.tefe_set_flg = (app.top_msg_set_flg = (app.item_clr_flg = (app.item_set_flg = (app.mes_befe_bit = (app.mes_hen_bit = (app.mes_flg_bit = 0))))));
									app.mes_flg_hen_rnd_cnt = (app.mes_flg_hen_rnd_bit = 0);
									app.mes_kakin_point_flg = 0;
									app.cptDrw &= -9;
									if (app.scr_hensu[7] == 0)
									{
										app.map_rewrite_flg = 1;
									}
									this.bup_set(app, 0, 3);
									app.not_flip_cnt = 3;
									if (app.scr_hensu[3] == KEY_DIR_19)
									{
										app.not_flip_cnt = 0;
									}
									else if (app.scr_hensu[3] == KEY_DIR_9 || app.scr_hensu[3] == KEY_DIR_10)
									{
										app.not_flip_cnt = 4;
									}
									// If the menu bit 64 is set, it is cleared in both `mnuFlg`
									// and `cptDrw`, and the previous cursor colour is restored.
									if ((app.mnuFlg & USER_KEY_BUTTON_MAX) != 0)
									{
										app.mnuFlg &= -65;
										app.cptDrw &= -65;
										app.cur_col = app.last_cur_col;
										app.map_rewrite_flg = 1;
									}
								}
							}
							else if ((app.joyCnt & 8L) != 0L)
							{
								// `joyCnt` bit 8 moves the selection forward and bit 1 moves it
								// back, both wrapping. For example, with `uin_cnt` 6 stepping back
								// from 0 gives 2.
								app.sel_idx += 1;
								app.sel_idx %= (short)(app.uin_cnt / 2);
								this.snd_req_sub(app, KEY_DIR_7, 1);
							}
							else if ((app.joyCnt & 1L) != 0L)
							{
								app.sel_idx -= 1;
								if ((int)app.sel_idx < 0)
								{
									app.sel_idx += (short)(app.uin_cnt / 2);
								}
								this.snd_req_sub(app, KEY_DIR_7, 1);
							}
						}
						app.uin_cnt_copy = app.uin_cnt;
					}
					// `uin_cnt` is zeroed on every call, with its last value kept in
					// `uin_cnt_copy`.
					app.uin_cnt = 0;
				}
				else if (app.scr_msg_wait == 5)
				{
					// Wait 5 ends only when `scr_hensu[276]` is 1. The choice and picture state
					// are then reset and the next message is set.
					if (app.scr_hensu[276] == 1)
					{
						app.scr_hensu[276] = 0;
						this.next_msg_set(app, 0);
						this.bup_init(app);
						app.uin_sindo = 0;
						app.sel_idx = 0;
						app.uin_cnt = 0;
						app.uin_cnt_max = 0;
						app.uin_cnt_copy = 0;
						app.map_rewrite_flg = 1;
						app.cptDrw &= -9;
					}
				}
				else if (app.scr_msg_wait == 3)
				{
					// Wait 3 holds the page until effects finish and moves are done (or one move
					// is left with a pending after-event), then sets the next message. The capture
					// is cleared on every call meanwhile.
					bool bup_not_clr = app.bup_not_clr;
					if (app.efe_draw_flg != 0)
					{
						if ((app.efe_draw_flg & 128) == 0)
						{
							this.disp_efe_ctrl(app);
						}
						else
						{
							app.efe_draw_flg = 0;
						}
					}
					else if (this.shared_data.effect_req_cnt <= app.tefe_lock_cnt)
					{
						if (app.move_chr_cnt == 0 || (app.move_aft_eve != -1 && app.move_chr_cnt == 1) || app.mov_next_chk)
						{
							if (app.mov_next_chk)
							{
								app.mov_next_flg = true;
								app.mov_next_chk = false;
							}
							this.next_msg_set(app, 0);
						}
					}
					this.cptDraw_clr(app, bup_not_clr);
					this.shared_data.sys_window_flg |= 1;
				}
				else if (app.scr_msg_wait == 4)
				{
					// Wait 4 applies the page codes and clears the window, and `old_scr_msg_wait`
					// makes the first line end of the next page be ignored. It then passes to wait
					// 3.
					this.scr_msg_code_set(app);
					this.cptDraw_clr(app, app.bup_not_clr);
					app.old_scr_msg_wait = 1;
					this.scr_msg_clr(app);
					app.scr_msg_wait = 3;
					this.mes_chr_make_chk(app);
					this.shared_data.sys_window_flg |= 1;
				}
				else
				{
					// Input is accepted only on a call that read no bytes while no effect is
					// drawing or pending. The fallback case is the key-wait and reveal state.
					bool keyWait = msgRead == 0 && (app.efe_draw_flg == 0 || (app.efe_draw_flg & 128) != 0) && (this.shared_data.effect_req_cnt <= app.tefe_lock_cnt || app.gamPha == KEY_DIR_MAX);
					// Three triggers advance the page: a confirm key held when text exists, a
					// finished move in next-move mode, or an empty message with a finished keyless
					// effect.
					if (keyWait && ((app.msg_null_flg == 0 && !app.mov_next_flg && ((app.joyCntPad & _KEY_DIR_SELECT) != 0L || (app.joyCnt & _KEY_DIR_SELECT) != 0L)) || (app.mov_next_flg && (app.move_chr_cnt == 0 || (app.move_aft_eve != -1 && app.move_chr_cnt == 1))) || (app.msg_null_flg == 1 && (app.efe_draw_flg & 128) != 0 && app.efe_draw_key_wait == 0)))
					{
						if (app.joyCntPad == 0L)
						{
							app.joyCntPadCnt = 10L;
						}
						if ((app.efe_draw_flg & 128) != 0 && app.efe_draw_key_wait == 0)
						{
							app.scr_msg_put_cnt = app.scr_msg_cnt_max;
						}
						app.mov_next_flg = false;
						// The first press completes the reveal and the second goes to the next
						// message. `scr_msg_draw_chk` above 0 holds both.
						if (app.scr_msg_draw_chk <= 0)
						{
							if (app.scr_msg_put_cnt < app.scr_msg_cnt_max)
							{
								app.scr_msg_put_cnt = app.scr_msg_cnt_max;
								app.joy_wait = 3L;
							}
							else
							{
								this.snd_stop(app, 1);
								this.next_msg_set(app, 1);
							}
						}
					}
					else
					{
						// The reveal advances by `scr_msg_cnt_add` only when `not_flip_cnt` is 0.
						// It is clamped at the maximum and is instant when `sys_save[6]` is 2.
						if (app.not_flip_cnt == 0)
						{
							app.scr_msg_put_cnt += app.scr_msg_cnt_add;
						}
						if (app.scr_msg_put_cnt >= app.scr_msg_cnt_max || app.sys_save[6] == 2)
						{
							app.scr_msg_put_cnt = app.scr_msg_cnt_max;
						}
						if (!keyWait && app.mov_next_flg && app.efe_draw_flg != 0)
						{
							if ((app.efe_draw_flg & 128) == 0)
							{
								this.disp_efe_ctrl(app);
							}
							else
							{
								app.efe_draw_flg = 0;
							}
						}
					}
				}
			}
			// The message branch always reports 1, while the opcode branch keeps 0.
			result = 1;
		}
		return result;
	}
}
