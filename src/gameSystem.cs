public partial class gameSystem
{
		/// <summary>
		/// Draws one map cell from the map texture at (x, y). The index is laid out row by row,
		/// map_cel_line_x cells per row. Any index at or above SYS_KEY_BUTTON_ON draws nothing.
		/// </summary>
		private void id_drawImageNum(GameLib app, int idx, int x, int y)
		{
				if (idx >= SYS_KEY_BUTTON_ON) {
						return ;
				}
				// % and * share precedence and evaluate left to right, so this is (idx %
				// map_cel_line_x) * map_cel_size. For example, with 16 cells per row, size 32 and
				// idx 35, the source is column 3 at x 96 and row 2 at y 64.
				int num = idx % app.map_cel_line_x * app.map_cel_size;
				int num2 = idx / app.map_cel_line_x * app.map_cel_size;
				drawAtPointMapBuff_Write_id(this.shared_data.map_write_texture, x, y, num, num2, app.map_cel_size, app.map_cel_size, 1);
		}
		/// <summary>
		/// Returns the level-based value of stat get_stat (0..5) for character idx. The stat_tbl
		/// row is scaled by the percentage in lvup_par_tbl for the character's rank in that stat,
		/// then the per-character correction from chr_stat_hosei is added.
		/// </summary>
		private int lv_base_data_get(GameLib app, int get_stat, int idx, int lv)
		{
				int num;
				// Stored levels 0..98 read their own stat_tbl row. Callers elsewhere add 1 to the
				// stored level when averaging party levels.
				if (lv < 99) {
						num = (int)this.stat_tbl[lv][get_stat] * this.lvup_par_tbl[this.chr_up_rank[idx][get_stat]] / 100 + this.chr_stat_hosei[idx][get_stat];
				}
				else {
						// From 99 up, row 98 is the base and each extra level adds a flat step: 50
						// for stat 0, 7 for stat 1, 2 for the rest. For example, stored level 101
						// gives (101 + 1 - 99) * 50 = 150 extra for stat 0.
						num = (int)this.stat_tbl[98][get_stat] * this.lvup_par_tbl[this.chr_up_rank[idx][get_stat]] / 100 + this.chr_stat_hosei[idx][get_stat];
						if (get_stat == 0) {
								num += (lv + 1 - 99) * 50;
						}
						else if (get_stat == 1) {
								num += (lv + 1 - 99) * 7;
						}
						else {
								num += (lv + 1 - 99) * 2;
						}
				}
				return num;
		}
		/// <summary>
		/// Rebuilds character idx after a level change, using the level stored at 738 + idx.
		/// exp_flg selects the next-level threshold at 746 + idx * 2: 0 adds to it, 2 overwrites
		/// it, and any other value leaves it unchanged except at the top band.
		/// </summary>
		private void lvup_dat_set(GameLib app, int idx, int exp_flg)
		{
				// Each base stat is written, then passed through stat_add_set with mode 1 and
				// amount 0. That adds nothing, but it clamps the stat to its cap and runs
				// all_stat_add, which recomputes the equipment percentage bonuses against the new
				// base.
				sint_set2(app, app.scr_hensu, 402 + idx, 1123 + idx, this.lv_base_data_get(app, 0, idx, (int)app.scr_hensu[738 + idx]));
				this.stat_add_set(app, idx, 0, 0, 1);
				app.scr_hensu[418 + idx] = (short)this.lv_base_data_get(app, 1, idx, (int)app.scr_hensu[738 + idx]);
				this.stat_add_set(app, idx, 1, 0, 1);
				app.scr_hensu[474 + idx] = (short)this.lv_base_data_get(app, 2, idx, (int)app.scr_hensu[738 + idx]);
				this.stat_add_set(app, idx, 2, 0, 1);
				app.scr_hensu[490 + idx] = (short)this.lv_base_data_get(app, 3, idx, (int)app.scr_hensu[738 + idx]);
				this.stat_add_set(app, idx, 3, 0, 1);
				app.scr_hensu[498 + idx] = (short)this.lv_base_data_get(app, 4, idx, (int)app.scr_hensu[738 + idx]);
				this.stat_add_set(app, idx, 4, 0, 1);
				app.scr_hensu[506 + idx] = (short)this.lv_base_data_get(app, 5, idx, (int)app.scr_hensu[738 + idx]);
				this.stat_add_set(app, idx, 5, 0, 1);
				// After all six stats are rebuilt, the slot at 394 + idx is refilled from
				// chr_para_get(..., 8). The slot at 410 + idx is refilled with the full stat-1
				// total of base, added and bonus.
				sint_set2(app, app.scr_hensu, 394 + idx, 1115 + idx, chr_para_get(app, idx, 8));
				app.scr_hensu[410 + idx] = (short)((int)app.scr_hensu[418 + idx] + (int)app.scr_hensu[554 + idx] + (int)app.scr_hensu[730 + idx]);
				// Below stored level 98 the threshold comes straight from ply_next_lv indexed by
				// level.
				if (app.scr_hensu[738 + idx] < 98) {
						if (exp_flg == 0) {
								sint_add(app, app.scr_hensu, 746 + idx * 2, this.ply_next_lv[(int)app.scr_hensu[738 + idx]]);
						}
						else if (exp_flg == 2) {
								sint_set(app, app.scr_hensu, 746 + idx * 2, this.ply_next_lv[(int)app.scr_hensu[738 + idx]]);
						}
				}
				else if (app.scr_hensu[738 + idx] < 998) {
						// From 98 to 997 the threshold comes from ply_next_lv2 in bands of 100
						// levels, clamped to the table. Integer division truncates toward zero, so
						// level 98 gives (98 - 99) / 100 = 0, and level 350 gives 251 / 100 = 2.
						int num = (app.scr_hensu[738 + idx] - 99) / 100;
						if (num < 0) {
								num = 0;
						}
						else if (num >= this.ply_next_lv2.Length) {
								num = this.ply_next_lv2.Length - 1;
						}
						if (exp_flg == 0) {
								sint_add(app, app.scr_hensu, 746 + idx * 2, this.ply_next_lv2[num]);
						}
						else if (exp_flg == 2) {
								sint_set(app, app.scr_hensu, 746 + idx * 2, this.ply_next_lv2[num]);
						}
				}
				else {
						// At stored level 998 and above the threshold is always set to 0, whatever
						// exp_flg is.
						sint_set(app, app.scr_hensu, 746 + idx * 2, 0);
				}
				// Derived from the level and capped at 999. For example, level 9 gives (10 / 2 +
				// 1) * 10 = 60, and level 199 gives 1010, which is capped to 999. The result is
				// then copied into 800 + idx.
				app.scr_hensu[792 + idx] = (short)(((int)(app.scr_hensu[738 + idx] + 1) / 2 + 1) * 10);
				if (app.scr_hensu[792 + idx] > 999) {
						app.scr_hensu[792 + idx] = 999;
				}
				app.scr_hensu[800 + idx] = app.scr_hensu[792 + idx];
		}
		/// <summary>
		/// Recomputes the percentage bonus slots for character chr from equipment and skills. array
		/// holds eight percentages: indexes 0..5 scale the six stats, and 6 and 7 feed two derived
		/// values. A nonzero hp_mode leaves the current values at 394 and 410 untouched even when
		/// the new maximum is lower.
		/// </summary>
		private void all_stat_add(GameLib app, int chr, int hp_mode)
		{
				int[] array = new int[8];
				// The three offset tables are parallel, one column per stat. array4 is the level
				// base written by lvup_dat_set, array3 is the added amount set by stat_add_set,
				// and array2 is the percentage bonus this method writes.
				int[] array2 = new int[]{
						722,
						730,
						936,
						944,
						960,
						952
				};
				int[] array3 = new int[]{
						546,
						554,
						562,
						570,
						586,
						578,
						968,
						976
				};
				int[] array4 = new int[]{
						402,
						418,
						474,
						490,
						498,
						506
				};
				int num = 4;
				int i = 0;
				while (i < 8) {
						array[i] = 0;
						i++;
				}
				// Each of the four equipment slots adds its equ_up_stat_tbl row, indexed by item
				// id minus 60. Slot 0 accepts ids 60..179, the other slots accept 60..299, and ids
				// outside these ranges add nothing.
				for (i = 0; i < num; i++) {
						if (i == 0) {
								if (app.scr_hensu[this.soubi_idx_tbl[i] + chr] >= 60 && app.scr_hensu[this.soubi_idx_tbl[i] + chr] < 180) {
										int j = 0;
										while ((int)j < 8) {
												array[(int)j] += (int)this.equ_up_stat_tbl[app.scr_hensu[this.soubi_idx_tbl[i] + chr] - 60][(int)j];
												j += 1;
										}
										// Slot 0 also reads four parameter pairs of the weapon
										// value at 1694 + chr. Parameter 10 + j picks a target and
										// parameter 2 + j gives the amount: codes 1..4 go to
										// indexes 2..5, 5 goes to 0, 6 goes to 1, and any other
										// code is ignored.
										int num2 = app.scr_hensu[1694 + chr];
										j = 0;
										while ((int)j < 4) {
												switch (this.get_wep_param(app, num2, 10 + j)) {
												case 1:
														{
																int num3 = this.get_wep_param(app, num2, 2 + j);
																array[2] += num3;
																break;
														}
												case 2:
														{
																int num3 = this.get_wep_param(app, num2, 2 + j);
																array[3] += num3;
																break;
														}
												case 3:
														{
																int num3 = this.get_wep_param(app, num2, 2 + j);
																array[4] += num3;
																break;
														}
												case 4:
														{
																int num3 = this.get_wep_param(app, num2, 2 + j);
																array[5] += num3;
																break;
														}
												case 5:
														{
																int num3 = this.get_wep_param(app, num2, 2 + j);
																array[0] += num3;
																break;
														}
												case 6:
														{
																int num3 = this.get_wep_param(app, num2, 2 + j);
																array[1] += num3;
																break;
														}
												}
												j += 1;
										}
								}
						}
						else if (app.scr_hensu[this.soubi_idx_tbl[i] + chr] >= 60 && app.scr_hensu[this.soubi_idx_tbl[i] + chr] < 300) {
								int j = 0;
								while ((int)j < 8) {
										array[(int)j] += (int)this.equ_up_stat_tbl[app.scr_hensu[this.soubi_idx_tbl[i] + chr] - 60][(int)j];
										j += 1;
								}
						}
				}
				// Skill bonuses are added after equipment, so both feed the same clamp below.
				get_skill_per_up(app, chr, array);
				for (i = 0; i < 8; i++) {
						// Each percentage is floored at -100, so a bonus can at most cancel base
						// plus added, never turn the stat negative.
						if (array[i] < -100) {
								array[i] = -100;
						}
						if (i < 6) {
								int num4;
								if (i == 0) {
										num4 = sint_get2(app, app.scr_hensu, array4[i] + chr, 1123 + chr) + sint_get2(app, app.scr_hensu, array3[i] + chr, 1131 + chr);
										// The bonus is a percentage of base plus added. For
										// example, base 200, added 50 and 20% give 250 * 20 / 100
										// = 50.
										sint_set2(app, app.scr_hensu, array2[i] + chr, 1139 + chr, num4 * array[i] / 100);
								}
								else {
										num4 = (int)app.scr_hensu[array4[i] + chr] + (int)app.scr_hensu[array3[i] + chr];
										app.scr_hensu[array2[i] + chr] = (short)(num4 * array[i] / 100);
								}
								if (i == 0) {
										num4 = chr_para_get(app, chr, 8);
										// Stat 0 is capped at 99999 by shrinking the bonus so that
										// base + added + bonus equals exactly 99999.
										if (num4 >= 99999) {
												sint_set2(app, app.scr_hensu, array2[i] + chr, 1139 + chr, 99999 - (sint_get2(app, app.scr_hensu, array4[i] + chr, 1123 + chr) + sint_get2(app, app.scr_hensu, array3[i] + chr, 1131 + chr)));
										}
										// When hp_mode is 0, the slot at 394 + chr is lowered to
										// the new maximum if it now exceeds it.
										if (hp_mode == 0 && chr_para_get(app, chr, 8) < chr_para_get(app, chr, 6)) {
												sint_set2(app, app.scr_hensu, 394 + chr, 1115 + chr, chr_para_get(app, chr, 8));
										}
								}
								else if (i == 1) {
										num4 = (int)app.scr_hensu[array4[i] + chr] + (int)app.scr_hensu[array3[i] + chr] + (int)app.scr_hensu[array2[i] + chr];
										// Stat 1 and the other stats are capped at 9999 the same
										// way, by shrinking the bonus. Only stat 1 also lowers its
										// current value at 410 + chr.
										if (num4 > 9999) {
												app.scr_hensu[array2[i] + chr] = (short)(9999 - ((int)app.scr_hensu[array4[i] + chr] + (int)app.scr_hensu[array3[i] + chr]));
										}
										if (hp_mode == 0 && (int)app.scr_hensu[array4[i] + chr] + (int)app.scr_hensu[array3[i] + chr] + (int)app.scr_hensu[array2[i] + chr] < (int)app.scr_hensu[410 + chr]) {
												app.scr_hensu[410 + chr] = (short)((int)app.scr_hensu[array4[i] + chr] + (int)app.scr_hensu[array3[i] + chr] + (int)app.scr_hensu[array2[i] + chr]);
										}
								}
								else {
										num4 = (int)app.scr_hensu[array4[i] + chr] + (int)app.scr_hensu[array3[i] + chr] + (int)app.scr_hensu[array2[i] + chr];
										if (num4 > 9999) {
												app.scr_hensu[array2[i] + chr] = (short)(9999 - ((int)app.scr_hensu[array4[i] + chr] + (int)app.scr_hensu[array3[i] + chr]));
										}
								}
						}
						else {
								// Indexes 6 and 7 start from the full totals of stats 2 and 3. The
								// result is written into the 968 and 976 slots of array3, not into
								// array2.
								int num4 = (int)app.scr_hensu[array4[2 + (i - 6)] + chr] + (int)app.scr_hensu[array3[2 + (i - 6)] + chr] + (int)app.scr_hensu[array2[2 + (i - 6)] + chr];
								// Index 6 checks equipment slot 0 and adds get_equ_wep_atk. Index
								// 7 checks slot 1 and adds the amr_def_tbl entry for item id minus
								// 180. Either one is added only when the item id is 60..299.
								if (app.scr_hensu[this.soubi_idx_tbl[i - 6] + chr] >= 60 && app.scr_hensu[this.soubi_idx_tbl[i - 6] + chr] < 300) {
										if (i == 6) {
												num4 += this.get_equ_wep_atk(app, chr, 3);
										}
										else {
												num4 += (int)this.amr_def_tbl[app.scr_hensu[this.soubi_idx_tbl[i - 6] + chr] - 180];
										}
								}
								app.scr_hensu[array3[i] + chr] = (short)(num4 * array[i] / 100);
						}
				}
		}
		/// <summary>
		/// Changes the added amount of stat idx for character chr and keeps the totals within their
		/// caps. Mode 0 overwrites the amount. Mode 1 adds to it and then recomputes bonuses. Any
		/// other mode ignores num and, for idx above 1, reloads the level base.
		/// </summary>
		private void stat_add_set(GameLib app, int chr, int idx, int num, int mode)
		{
				int[] array = new int[]{
						722,
						730,
						936,
						944,
						960,
						952
				};
				int[] array2 = new int[]{
						546,
						554,
						562,
						570,
						586,
						578
				};
				int[] array3 = new int[]{
						402,
						418,
						474,
						490,
						498,
						506
				};
				// Only stats 0..5 exist here; other indexes return with nothing changed.
				if (idx >= 6) {
						return ;
				}
				if (mode == 0) {
						if (idx == 0) {
								// Stat 0 always goes through the sint_*2 helpers with a second
								// slot at 1131 + chr. Stats 1..5 are plain short slots.
								sint_set2(app, app.scr_hensu, array2[idx] + chr, 1131 + chr, num);
						}
						else {
								app.scr_hensu[array2[idx] + chr] = (short)num;
						}
				}
				else if (mode == 1) {
						if (idx == 0) {
								sint_add2(app, app.scr_hensu, array2[idx] + chr, 1131 + chr, num);
								int num2 = sint_get2(app, app.scr_hensu, array3[idx] + chr, 1123 + chr) + sint_get2(app, app.scr_hensu, array2[idx] + chr, 1131 + chr);
								// The cap is enforced by lowering the level base, not the added
								// amount, so the added amount the caller asked for is kept.
								if (num2 > 99999) {
										sint_set2(app, app.scr_hensu, array3[idx] + chr, 1123 + chr, 99999 - sint_get2(app, app.scr_hensu, array2[idx] + chr, 1131 + chr));
								}
						}
						else {
								app.scr_hensu[array2[idx] + chr] += (short)num;
								int num2 = (int)app.scr_hensu[array3[idx] + chr] + (int)app.scr_hensu[array2[idx] + chr];
								if (num2 > 9999) {
										app.scr_hensu[array3[idx] + chr] = (short)(9999 - (int)app.scr_hensu[array2[idx] + chr]);
								}
						}
						// Bonuses depend on base plus added, so they are recomputed after every
						// mode-1 change with hp_mode 0.
						this.all_stat_add(app, chr, 0);
				}
				else if (idx > 1) {
						app.scr_hensu[array3[idx] + chr] = (short)this.lv_base_data_get(app, idx, chr, (int)app.scr_hensu[738 + chr]);
				}
				// In every mode the final check includes the bonus. If base + added + bonus
				// exceeds the cap, the base is lowered. For example, base 9000, added 800 and
				// bonus 500 give 10300, so the base becomes 9999 - 1300 = 8699.
				if (idx == 0) {
						int num2 = sint_get2(app, app.scr_hensu, array3[idx] + chr, 1123 + chr) + sint_get2(app, app.scr_hensu, array2[idx] + chr, 1131 + chr) + sint_get2(app, app.scr_hensu, array[idx] + chr, 1139 + chr);
						if (num2 > 99999) {
								sint_set2(app, app.scr_hensu, array3[idx] + chr, 1123 + chr, 99999 - (sint_get2(app, app.scr_hensu, array2[idx] + chr, 1131 + chr) + sint_get2(app, app.scr_hensu, array[idx] + chr, 1139 + chr)));
						}
						// The current value at 394 + chr is lowered to the new stat-0 total when
						// it is above it.
						if (sint_get2(app, app.scr_hensu, array3[idx] + chr, 1123 + chr) + sint_get2(app, app.scr_hensu, array2[idx] + chr, 1131 + chr) + sint_get2(app, app.scr_hensu, array[idx] + chr, 1139 + chr) < sint_get2(app, app.scr_hensu, 394 + chr, 1115 + chr)) {
								sint_set2(app, app.scr_hensu, 394 + chr, 1115 + chr, sint_get2(app, app.scr_hensu, array3[idx] + chr, 1123 + chr) + sint_get2(app, app.scr_hensu, array2[idx] + chr, 1131 + chr) + sint_get2(app, app.scr_hensu, array[idx] + chr, 1139 + chr));
						}
				}
				else if (idx == 1) {
						int num2 = app.scr_hensu[array3[idx] + chr] + app.scr_hensu[array2[idx] + chr] + app.scr_hensu[array[idx] + chr];
						if (num2 > 9999) {
								app.scr_hensu[array3[idx] + chr] = (short)(9999 - ((int)app.scr_hensu[array2[idx] + chr] + (int)app.scr_hensu[array[idx] + chr]));
						}
						// For stat 1 the current value at 410 + chr is lowered the same way.
						if (app.scr_hensu[array3[idx] + chr] + app.scr_hensu[array2[idx] + chr] + app.scr_hensu[array[idx] + chr] < app.scr_hensu[410 + chr]) {
								app.scr_hensu[410 + chr] = (short)((int)app.scr_hensu[array3[idx] + chr] + (int)app.scr_hensu[array2[idx] + chr] + (int)app.scr_hensu[array[idx] + chr]);
						}
				}
				else {
						int num2 = app.scr_hensu[array3[idx] + chr] + app.scr_hensu[array2[idx] + chr] + app.scr_hensu[array[idx] + chr];
						if (num2 > 9999) {
								app.scr_hensu[array3[idx] + chr] = (short)(9999 - ((int)app.scr_hensu[array2[idx] + chr] + (int)app.scr_hensu[array[idx] + chr]));
						}
				}
		}
		/// <summary>
		/// Reads stat idx of character chr. Mode 0 returns base + added + bonus. Mode 2 returns
		/// that total with all equipment removed, and leaves the equipment as it was. Any other
		/// mode returns the level base from the table plus the added amount, without any bonus.
		/// </summary>
		private int get_stat(GameLib app, int chr, int idx, int mode)
		{
				int[] array = new int[]{
						722,
						730,
						936,
						944,
						960,
						952
				};
				int[] array2 = new int[]{
						546,
						554,
						562,
						570,
						586,
						578
				};
				int[] array3 = new int[]{
						402,
						418,
						474,
						490,
						498,
						506
				};
				if (mode == 0) {
						if (idx == 0) {
								return sint_get2(app, app.scr_hensu, array3[idx] + chr, 1123 + chr) + sint_get2(app, app.scr_hensu, array2[idx] + chr, 1131 + chr) + sint_get2(app, app.scr_hensu, array[idx] + chr, 1139 + chr);
						}
						return (int)app.scr_hensu[array3[idx] + chr] + (int)app.scr_hensu[array2[idx] + chr] + (int)app.scr_hensu[array[idx] + chr];
				}
				else {
						if (mode == 2) {
								// Saves the four equipment ids and the weapon value at 1694 + chr,
								// then unequips every slot by passing 9999 to item_soubi_sub. This
								// lets the total be read without equipment effects.
								int[] array4 = new int[4];
								int j = 0;
								for (int i = 0; i < 4; i++) {
										array4[i] = (int)app.scr_hensu[this.soubi_idx_tbl[i] + chr];
										if (i == 0) {
												j = (int)app.scr_hensu[1694 + chr];
										}
										this.item_soubi_sub(app, i, 9999, chr, -1, 1, 1);
								}
								int num;
								if (idx == 0) {
										num = sint_get2(app, app.scr_hensu, array3[idx] + chr, 1123 + chr) + sint_get2(app, app.scr_hensu, array2[idx] + chr, 1131 + chr) + sint_get2(app, app.scr_hensu, array[idx] + chr, 1139 + chr);
								}
								else {
										num = (int)app.scr_hensu[array3[idx] + chr] + (int)app.scr_hensu[array2[idx] + chr] + (int)app.scr_hensu[array[idx] + chr];
								}
								for (int i = 0; i < 4; i++) {
										// Re-equips every saved slot whose id is not negative.
										// Slot 0 packs a positive weapon value into bits 16..23
										// above the 16-bit item id. For example, weapon value 3
										// and id 70 become (3 << 16) | 70 = 196678.
										if (array4[i] >= 0) {
												if (i == 0 && j > 0) {
														array4[i] = ((j & 255) << 16 | (array4[i] & 65535));
												}
												this.item_soubi_sub(app, i, array4[i], chr, -1, 1, 1);
										}
								}
								return num;
						}
						if (idx == 0) {
								return this.lv_base_data_get(app, idx, chr, (int)app.scr_hensu[738 + chr]) + sint_get2(app, app.scr_hensu, array2[idx] + chr, 1131 + chr);
						}
						return this.lv_base_data_get(app, idx, chr, (int)app.scr_hensu[738 + chr]) + (int)app.scr_hensu[array2[idx] + chr];
				}
		}
		/// <summary>
		/// Chooses a count for the player's current map tile from a table of (value, count) pairs
		/// indexed by group * 2. The second element of the pair is stored in app.emy_takara_num.
		/// The result is -1 when the tile's group is negative, unless scr_flg[37] is 1, in which
		/// case sea_monster_group_get supplies the group.
		/// </summary>
		private int haichi_kibako_idx(GameLib app)
		{
				int num = -1;
				int i = app.gchr_x[app.plyIdx] / app.map_cel_size;
				int num2 = app.gchr_y[app.plyIdx] / app.map_cel_size;
				int num3 = (int)app.map_emy_data[i][num2];
				sbyte[] array = new sbyte[]{
						-1,
						1,
						-1,
						1,
						0,
						1,
						0,
						1,
						0,
						1,
						1,
						1,
						1,
						1,
						2,
						1,
						2,
						1,
						3,
						1,
						3,
						1,
						3,
						1,
						5,
						1,
						5,
						1,
						5,
						5,
						-1,
						1,
						5,
						1,
						5,
						1,
						5,
						1,
						5,
						1,
						-1,
						1,
						-1,
						1,
						-1,
						1,
						-1,
						1,
						0,
						1,
						0,
						1,
						0,
						1,
						0,
						1,
						0,
						1,
						0,
						1,
						1,
						1,
						1,
						1,
						1,
						1,
						1,
						1,
						2,
						1,
						2,
						1,
						3,
						1,
						3,
						1,
						3,
						1,
						3,
						1,
						3,
						1,
						3,
						1,
						3,
						1,
						3,
						1,
						3,
						1,
						4,
						1,
						4,
						1,
						4,
						1,
						4,
						1,
						5,
						1,
						5,
						1,
						5,
						1,
						5,
						1,
						5,
						1,
						5,
						1,
						5,
						1,
						1,
						1,
						3,
						1,
						5,
						1,
						5,
						1
				};
				if (num3 >= 0 || app.scr_flg[37] == 1) {
						if (app.scr_flg[37] == 1) {
								num3 = this.sea_monster_group_get(app, i, num2);
						}
						int num4 = (int)array[num3 * 2];
						num = num4;
						int num5 = num4;
						app.emy_takara_num = (int)array[num3 * 2 + 1];
						// The loop runs at most value times. Each pass stops with 75% chance,
						// otherwise lowers the result by one, and it never goes below 0. For
						// example, value 3 stays 3 with 75% chance and reaches 0 with 0.25^3
						// chance. A value of -1 skips the loop and is returned unchanged.
						for (int j = 0; j < num5; j++) {
								if (this.srnd(app) % 100 < 75 || num == 0) {
										break;
								}
								num--;
						}
				}
				return num;
		}
		/// <summary>
		/// Works the same way as haichi_kibako_idx with its own table, and stores the count in
		/// app.emy_iwa_num.
		/// </summary>
		private int haichi_iwa_idx(GameLib app)
		{
				int num = -1;
				int i = app.gchr_x[app.plyIdx] / app.map_cel_size;
				int num2 = app.gchr_y[app.plyIdx] / app.map_cel_size;
				int num3 = (int)app.map_emy_data[i][num2];
				sbyte[] array = new sbyte[]{
						-1,
						1,
						-1,
						1,
						0,
						1,
						0,
						1,
						0,
						1,
						1,
						1,
						1,
						1,
						2,
						1,
						2,
						1,
						3,
						1,
						3,
						1,
						4,
						1,
						5,
						1,
						5,
						1,
						-1,
						1,
						5,
						5,
						5,
						1,
						5,
						1,
						5,
						1,
						5,
						1,
						-1,
						1,
						-1,
						1,
						-1,
						1,
						-1,
						1,
						0,
						1,
						0,
						1,
						0,
						1,
						0,
						1,
						0,
						1,
						0,
						1,
						1,
						1,
						1,
						1,
						1,
						1,
						1,
						1,
						2,
						1,
						2,
						1,
						3,
						1,
						3,
						1,
						3,
						1,
						3,
						1,
						3,
						1,
						3,
						1,
						3,
						1,
						4,
						1,
						4,
						1,
						4,
						1,
						5,
						1,
						5,
						1,
						5,
						1,
						5,
						1,
						5,
						1,
						5,
						1,
						5,
						1,
						5,
						1,
						5,
						1,
						5,
						1,
						1,
						1,
						3,
						1,
						5,
						1,
						5,
						1
				};
				if (num3 >= 0 || app.scr_flg[37] == 1) {
						if (app.scr_flg[37] == 1) {
								num3 = this.sea_monster_group_get(app, i, num2);
						}
						int num4 = (int)array[num3 * 2];
						num = num4;
						int num5 = num4;
						app.emy_iwa_num = (int)array[num3 * 2 + 1];
						for (int j = 0; j < num5; j++) {
								if (this.srnd(app) % 100 < 75 || num == 0) {
										break;
								}
								num--;
						}
				}
				return num;
		}
		/// <summary>
		/// Returns 0 when the party's average level reaches the area's scaled monster level, and 1
		/// otherwise, including when area is negative or past the table.
		/// </summary>
		private int monster_lv_chk(GameLib app, int area)
		{
				int num = 1;
				int num2 = 0;
				int num4 = 0;
				if (app.scr_flg[37] == 1) {
						area = this.sea_monster_group_get(app, app.gchr_x[app.plyIdx] / app.map_cel_size, app.gchr_y[app.plyIdx] / app.map_cel_size);
				}
				if (area >= 0) {
						for (int i = 0; i < 6; i++) {
								if (app.scr_hensu[269 + i] >= 0) {
										// Only party slots 269..274 that hold a member index of 0
										// or more count. Each adds its stored level plus 1.
										num2 += (int)app.scr_hensu[738 + app.scr_hensu[269 + i]] + 1;
										num4++;
								}
						}
						num2 /= num4;
						// The area level is scaled by the slv_late percentage chosen by
						// scr_flg[140]. For example, table value 20 and rate 150 give 30, so an
						// average of 31 returns 0.
						if (area < this.map_monster_lv_tbl.Length && num2 >= (int)this.map_monster_lv_tbl[area] * this.slv_late[(int)app.scr_flg[140]] / 100) {
								num = 0;
						}
				}
				return num;
		}
		/// <summary>
		/// Returns the party average level minus the scaled area level, using the same averaging as
		/// monster_lv_chk. It returns 0 when the area is negative or past the table. With the
		/// example above it returns 31 - 30 = 1.
		/// </summary>
		private int monster_lv_chk_sub(GameLib app, int area)
		{
				int num = 0;
				int num2 = 0;
				int num4 = 0;
				if (app.scr_flg[37] == 1) {
						area = this.sea_monster_group_get(app, app.gchr_x[app.plyIdx] / app.map_cel_size, app.gchr_y[app.plyIdx] / app.map_cel_size);
				}
				if (area >= 0) {
						for (int i = 0; i < 6; i++) {
								if (app.scr_hensu[269 + i] >= 0) {
										num2 += (int)app.scr_hensu[738 + app.scr_hensu[269 + i]] + 1;
										num4++;
								}
						}
						num2 /= num4;
						if (area < this.map_monster_lv_tbl.Length) {
								num = num2 - (int)this.map_monster_lv_tbl[area] * this.slv_late[(int)app.scr_flg[140]] / 100;
						}
				}
				return num;
		}
		/// <summary>
		/// Picks the group used while scr_flg[37] is 1. It is 56 by default and 57 once
		/// scr_hensu[22] reaches 185. Group 58 applies inside tiles x 32..85 and y 26..60 and takes
		/// precedence over both.
		/// </summary>
		private int sea_monster_group_get(GameLib app, int emx, int emy)
		{
				int num = 56;
				if (app.scr_hensu[22] >= 185) {
						num = 57;
				}
				if (emx >= 32 && emx <= 85 && emy >= 26 && emy <= 60) {
						num = 58;
				}
				return num;
		}
		private int abs(GameLib app, int num)
		{
				if (num < 0) {
						num *= -1;
				}
				return num;
		}
		/// <summary>
		/// Multiplies two 16.16 fixed-point values. For example, 1.5 (98304) times 2.0 (131072)
		/// gives 12884901888, and &gt;&gt; 16 turns that into 196608, which is 3.0. The product is
		/// formed in long before shifting, then truncated to int.
		/// </summary>
		private int fixmul(GameLib app, long x, long y)
		{
				return (int)(x * y >> 16);
		}
		/// <summary>
		/// Divides two 16.16 fixed-point values by shifting the dividend up first. For example, 3.0
		/// (196608) divided by 2.0 (131072) gives 98304, which is 1.5. A zero y throws
		/// DivideByZeroException.
		/// </summary>
		private int fixdiv(GameLib app, long x, long y)
		{
				return (int)((x << 16) / y);
		}
		/// <summary>
		/// Bit 1 of flg draws the string centred on x. Otherwise it is drawn from x.
		/// </summary>
		private void j_drawString(GameLib app, string str, int x, int y, int flg)
		{
				if ((flg & 1) != 0) {
						this._drawStringWidthCenter(str, x, y);
				}
				else {
						this._drawStringWidth(str, x, y);
				}
		}
		/// <summary>
		/// Draws text shifted down by app.fonty. Bit 1 centres the text. Bits 2, 4 and 8 pick a
		/// style, checked in that order, so the lowest set style bit wins: 2 draws twice 1 px
		/// apart, 4 draws an outline, 8 draws a drop shadow.
		/// </summary>
		private void drawString_sub(GameLib app, string str, int x, int y, int type)
		{
				int num = 0;
				if ((type & 1) != 0) {
						num |= 1;
				}
				if ((type & 2) != 0) {
						this.j_drawString(app, str, x, y + app.fonty, num);
						this.j_drawString(app, str, x + 1, y + app.fonty, num);
						return ;
				}
				if ((type & 4) != 0) {
						// The outline draws four copies 2 px left, up, right and down in huti_col.
						// It then restores shared_data.now_col so that the centre copy on top, and
						// later text, use the caller's colour.
						this._setColor(app.huti_col);
						this.j_drawString(app, str, x - 2, y + app.fonty, num);
						this.j_drawString(app, str, x, y + app.fonty - 2, num);
						this.j_drawString(app, str, x + 2, y + app.fonty, num);
						this.j_drawString(app, str, x, y + app.fonty + 2, num);
						this.__setColor(app, this.shared_data.now_col);
						this.j_drawString(app, str, x, y + app.fonty, num);
						return ;
				}
				if ((type & 8) != 0) {
						// The shadow is one copy 1 px right and down in shadow_col, drawn before
						// the main text so the text covers it.
						this._setColor(app.shadow_col);
						this.j_drawString(app, str, x + 1, y + 1 + app.fonty, num);
						this.__setColor(app, this.shared_data.now_col);
						this.j_drawString(app, str, x, y + app.fonty, num);
						return ;
				}
				this.j_drawString(app, str, x, y + app.fonty, num);
		}
		/// <summary>
		/// Draws the string one character at a time with a fixed advance of ofx pixels, using the
		/// same style bits as the other overload.
		/// </summary>
		private void drawString_sub(GameLib app, string str, int x, int y, int type, int ofx)
		{
				int num = 0;
				if ((type & 1) != 0) {
						// Centring shifts the start left by half the total advance. For example,
						// "ABCD" with ofx 12 starts 24 px left of x. Each character is then drawn
						// uncentred because num stays 0.
						x -= str.Length * ofx / 2;
				}
				for (int i = 0; i < str.Length; i++) {
						if ((type & 2) != 0) {
								this.j_drawString(app, str.Substring(i, 1), x, y + app.fonty, num);
								this.j_drawString(app, str.Substring(i, 1), x + 1, y + app.fonty, num);
						}
						else if ((type & 4) != 0) {
								this._setColor(app.huti_col);
								this.j_drawString(app, str.Substring(i, 1), x - 2, y + app.fonty, num);
								this.j_drawString(app, str.Substring(i, 1), x, y + app.fonty - 2, num);
								this.j_drawString(app, str.Substring(i, 1), x + 2, y + app.fonty, num);
								this.j_drawString(app, str.Substring(i, 1), x, y + app.fonty + 2, num);
								this.__setColor(app, this.shared_data.now_col);
								this.j_drawString(app, str.Substring(i, 1), x, y + app.fonty, num);
						}
						else if ((type & 8) != 0) {
								this._setColor(app.shadow_col);
								this.j_drawString(app, str.Substring(i, 1), x + 1, y + 1 + app.fonty, num);
								this.__setColor(app, this.shared_data.now_col);
								this.j_drawString(app, str.Substring(i, 1), x, y + app.fonty, num);
						}
						else {
								this.j_drawString(app, str.Substring(i, 1), x, y + app.fonty, num);
						}
						x += ofx;
				}
		}
		private void drawImageNum(GameLib app, int idx, int x, int y)
		{
				if (idx >= SYS_KEY_BUTTON_ON) {
						return ;
				}
				int num = idx % app.map_cel_line_x * app.map_cel_size;
				int num2 = idx / app.map_cel_line_x * app.map_cel_size;
				this.drawAtPointMapBuff_Write(this.shared_data.map_write_texture, x, y, num, num2, app.map_cel_size, app.map_cel_size, 1);
		}
		private void _drawImageNum(GameLib app, int idx, int x, int y)
		{
				this.java__drawImageNum(idx, x, y);
		}
		/// <summary>
		/// A rounded rectangle whose arc size equals its full width and height is an ellipse. This
		/// fills the ellipse with centre (x, y) and radii rx and ry.
		/// </summary>
		private void fillCircle(GameLib app, int x, int y, int rx, int ry)
		{
				this.fillRoundRect(x - rx, y - ry, rx * 2, ry * 2, rx * 2, ry * 2);
		}
		private void drawCircle(GameLib app, int x, int y, int rx, int ry)
		{
				this.drawRoundRect(x - rx, y - ry, rx * 2, ry * 2, rx * 2, ry * 2);
		}
		/// <summary>
		/// Fills a vertical gradient from col at the top towards col2 in bands of sy / dankai rows,
		/// at least 1 row each. Each channel is taken from the 0xRRGGBB bit fields and interpolated
		/// separately. dankai must be nonzero.
		/// </summary>
		private void fillRectGradationY(GameLib app, int x1, int y1, int sx, int sy, int col, int col2, int dankai)
		{
				int num = y1 + sy;
				int num2 = sy / dankai;
				if (num2 < 1) {
						num2 = 1;
				}
				int num3 = col >> 16 & 255;
				int num4 = col >> 8 & 255;
				int num5 = col & 255;
				int num6 = col2 >> 16 & 255;
				int num7 = col2 >> 8 & 255;
				int num8 = col2 & 255;
				int num9 = 0;
				// A band is drawn only if it fits wholly inside the rectangle, so when sy is not a
				// multiple of the band height up to band - 1 rows at the bottom are left unfilled.
				while (y1 <= num - num2) {
						// The blend factor is the band's row offset over sy - 1. For example, sy
						// 100 and dankai 10 give bands at offsets 0..90, so the last band is 90/99
						// of the way to col2 rather than col2 itself.
						int num10 = num3 + (num6 - num3) * num9 / (sy - 1);
						int num11 = num4 + (num7 - num4) * num9 / (sy - 1);
						int num12 = num5 + (num8 - num5) * num9 / (sy - 1);
						this.__setColor(app, ((num10 << 16) + (num11 << 8) + num12));
						this._fillRect(x1, y1, sx, num2);
						num9 += num2;
						y1 += num2;
				}
		}
		/// <summary>
		/// Maps shared_data.alpha_mode 0, 1 and any other value to drawing flag 1, 2 and 3.
		/// fillRectHalfAng and fillTriangleHalf use the same mapping.
		/// </summary>
		private void fillRectHalf(GameLib app, int x, int y, int z, int wh, int ht, int color)
		{
				if (this.shared_data.alpha_mode == 0) {
						this.fillRectPoly(x, y, z, wh, ht, color, 1);
				}
				else if (this.shared_data.alpha_mode == 1) {
						this.fillRectPoly(x, y, z, wh, ht, color, 2);
				}
				else {
						this.fillRectPoly(x, y, z, wh, ht, color, 3);
				}
		}
		private void fillRectHalfAng(GameLib app, int x, int y, int z, int wh, int ht, int color, int ang)
		{
				if (this.shared_data.alpha_mode == 0) {
						this.fillRectPolyAng(x, y, z, wh, ht, color, 1, ang);
				}
				else if (this.shared_data.alpha_mode == 1) {
						this.fillRectPolyAng(x, y, z, wh, ht, color, 2, ang);
				}
				else {
						this.fillRectPolyAng(x, y, z, wh, ht, color, 3, ang);
				}
		}
		private void fillRectPoly(int x, int y, int z, int wh, int ht, int color, int flg)
		{
				int[] array = new int[]{
						color
				};
				int[] array2 = array;
				// The single colour is passed as a one-element array.
				this.drawPoly_col(x, y, wh, ht, 0, array2, array.Length, flg);
		}
		private void fillTriangleHalf(GameLib app, int x1, int y1, int x2, int y2, int x3, int y3, int z, int color)
		{
				if (this.shared_data.alpha_mode == 0) {
						this.fillTrianglePoly(x1, y1, x2, y2, x3, y3, z, color, 1);
				}
				else if (this.shared_data.alpha_mode == 1) {
						this.fillTrianglePoly(x1, y1, x2, y2, x3, y3, z, color, 2);
				}
				else {
						this.fillTrianglePoly(x1, y1, x2, y2, x3, y3, z, color, 3);
				}
		}
		private void fillTrianglePoly(int x1, int y1, int x2, int y2, int x3, int y3, int z, int color, int flg)
		{
				int[] array = new int[]{
						color
				};
				int[] array2 = new int[]{
						x1,
						y1,
						x2,
						y2,
						x3,
						y3
				};
				int[] array3 = array2;
				// The three vertices are passed as six x, y coordinates in one array.
				this.drawTriangle_col(array3, array3.Length, 0, array, array.Length, flg);
		}
		/// <summary>
		/// app.all_idx maps the image index to the texture that holds it.
		/// </summary>
		private void drawTex3D(GameLib app, int img_idx, int x, int y, int z, int alpha_flg, int size)
		{
				this.drawTex3D_img(app, app.all_idx[img_idx], img_idx, x, y, z, alpha_flg, size);
		}
		private void drawTex3D_img(GameLib app, int tex_idx, int img_idx, int x, int y, int z, int alpha_flg, int size)
		{
				this.drawTex3D_img_sub(app, tex_idx, img_idx, x, y, z, alpha_flg, size, 0, 0, 0, 0);
		}
		private void drawTex3D_img_sub(GameLib app, int tex_idx, int img_idx, int x, int y, int z, int alpha_flg, int size, int cx, int cy, int cw, int ch)
		{
				// app.all_ptn stores four entries per image: source x, y, width and height. Only
				// the low 16 bits of each are used.
				int num = img_idx * 4;
				int num2 = (int)app.all_ptn[num + 2] & 65535;
				int num3 = (int)app.all_ptn[num + 3] & 65535;
				int num4 = num2 * size / 100;
				int num5 = num3 * size / 100;
				// Nothing is drawn when tex_idx is negative or the texture has not been loaded.
				if (tex_idx >= 0 && app.texture_load_flg[tex_idx]) {
						int num6 = x;
						int num7 = y;
						// Odd trans_mode values 1, 3, 5 and 7 swap the scaled width and height.
						if (app.trans_mode == 1 || app.trans_mode == 3 || app.trans_mode == 5 || app.trans_mode == 7) {
								num2 = num4;
								num4 = num5;
								num5 = num2;
						}
						if (x < 0) {
								num4 = num4 + x;
								x = 0;
						}
						if (y < 0) {
								num5 = num5 + y;
								y = 0;
						}
						// drawTex_base receives the x and y saved before clipping, together with
						// the unscaled pattern rectangle, and size is passed along for it to
						// apply. The draw is flushed right away.
						this.drawTex_base(app, tex_idx, num6, num7, z, alpha_flg, (int)app.all_ptn[num] & 65535, (int)app.all_ptn[num + 1] & 65535, (int)app.all_ptn[num + 2] & 65535, (int)app.all_ptn[num + 3] & 65535, size);
						this.i3d_flush(app);
				}
		}
		/// <summary>
		/// Draws a whole loaded texture at its stored size, scaled by app.draw_tex_scale. A nonzero
		/// center_flg moves it up and left by half its size so that (x, y) is its centre.
		/// </summary>
		private void drawTex(GameLib app, int tex_idx, int x, int y, int alpha_flg, int center_flg, int clip_flg)
		{
				if (tex_idx < 0 || !app.texture_load_flg[tex_idx]) {
						return ;
				}
				int sx = app._tex_size[tex_idx][0];
				int sy = app._tex_size[tex_idx][1];
				if (center_flg != 0) {
						x -= sx / 2;
						y -= sy / 2;
				}
				this.drawTex_base(app, tex_idx, x, y, 0, alpha_flg, 0, 0, sx, sy, app.draw_tex_scale);
				// Any clip_flg other than 2 flushes immediately. With 2 the flush is left to a
				// later call, so several draws can be queued first.
				if (clip_flg != 2) {
						this.i3d_flush(app);
				}
		}
}
