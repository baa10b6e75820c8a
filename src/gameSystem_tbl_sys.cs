/*
 * Supplies the fixed data that the gameSystem partial class reads at run time. This covers menu,
 * notice and option text in Japanese, with an English twin under an e_ prefix, plus four-short
 * sprite patterns for the bust images, shader command fragments, achievement and analytics tables,
 * a quarter-wave sine table, starting character records and per-slot animation state for 3D
 * objects. No method is declared here: each instance field is built when a gameSystem is
 * constructed, while the option, quest-name and starting-character tables are static, so one copy
 * is shared by all instances. Many tables are matched by index and must change together: the
 * Japanese and e_ string pairs, the achievement tables, and the two option-name tables that
 * opt_dat_idx selects from. Several lists close with a row of -1 values, so a new entry goes
 * before that row.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public partial class gameSystem {
	// Achievements (trophy_tbl rows): 0x12 every chest opened, 17 the twelve side quests (flags
	// 520-531) done, 0x13 a weapon customised to level 999.
	string[] achievement_id_tbl = new string[] {"achievement_chests", "achievement_quests", "achievement_weapon"};
	// Premium shop items counted for analytics: item, divisor, event (analytics_send_str); -1 ends.
	int[][] analytics_item_send_idx_tbl = new int[][] {
		new int[] {319, 1, 85}, new int[] {339, 1, 86}, new int[] {340, 1, 87}, new int[] {-1, 0, -1},
	};
	string analytics_privacy_url = "https://www.example.com/privacy/";
	/// <summary>
	/// Five lines for the send-data question, in the order heading, question, reassurance, thanks,
	/// policy label. e_analytics_qes_msg_str holds the same five in English in the same order, so
	/// one index picks the matching line in either language.
	/// </summary>
	string[] analytics_qes_msg_str = new string[] {"ゲーム改善へのご協力のお願い", "匿名のプレイ情報を送ってもよろしいですか？", "個人情報は送りません。", "ご協力ありがとうございます。", "プライバシーポリシー："};
	/// <summary>
	/// Choice labels for that question: index 0 declines and 1 sends. The same two words in the
	/// same order form row 6 of opt_dat_str, and e_analytics_qes_str matches row 6 of e_opt_dat_str
	/// in the same way.
	/// </summary>
	string[] analytics_qes_str = new string[] {"送らない", "送る"};
	/// <summary>
	/// 94 rows, event00 to event93, each holding a category, an action and a third field; only row
	/// 62 puts a .NET composite-format placeholder {0} in that field, the rest leave it empty.
	/// Worked case from analytics_item_send_idx_tbl: item 319 names event 85, so its row is game,
	/// event85; the largest event named there, 87, lies well inside the 94 rows.
	/// </summary>
	string[][] analytics_send_str = new string[][] {
		new string[] {"game", "event00", ""}, new string[] {"game", "event01", ""}, new string[] {"game", "event02", ""},
		new string[] {"game", "event03", ""}, new string[] {"game", "event04", ""}, new string[] {"game", "event05", ""},
		new string[] {"game", "event06", ""}, new string[] {"game", "event07", ""}, new string[] {"game", "event08", ""},
		new string[] {"game", "event09", ""}, new string[] {"game", "event10", ""}, new string[] {"game", "event11", ""},
		new string[] {"game", "event12", ""}, new string[] {"game", "event13", ""}, new string[] {"game", "event14", ""},
		new string[] {"game", "event15", ""}, new string[] {"game", "event16", ""}, new string[] {"game", "event17", ""},
		new string[] {"game", "event18", ""}, new string[] {"game", "event19", ""}, new string[] {"game", "event20", ""},
		new string[] {"game", "event21", ""}, new string[] {"game", "event22", ""}, new string[] {"game", "event23", ""},
		new string[] {"game", "event24", ""}, new string[] {"game", "event25", ""}, new string[] {"game", "event26", ""},
		new string[] {"game", "event27", ""}, new string[] {"game", "event28", ""}, new string[] {"game", "event29", ""},
		new string[] {"game", "event30", ""}, new string[] {"game", "event31", ""}, new string[] {"game", "event32", ""},
		new string[] {"game", "event33", ""}, new string[] {"game", "event34", ""}, new string[] {"game", "event35", ""},
		new string[] {"game", "event36", ""}, new string[] {"game", "event37", ""}, new string[] {"game", "event38", ""},
		new string[] {"game", "event39", ""}, new string[] {"game", "event40", ""}, new string[] {"game", "event41", ""},
		new string[] {"game", "event42", ""}, new string[] {"game", "event43", ""}, new string[] {"game", "event44", ""},
		new string[] {"game", "event45", ""}, new string[] {"game", "event46", ""}, new string[] {"game", "event47", ""},
		new string[] {"game", "event48", ""}, new string[] {"game", "event49", ""}, new string[] {"game", "event50", ""},
		new string[] {"game", "event51", ""}, new string[] {"game", "event52", ""}, new string[] {"game", "event53", ""},
		new string[] {"game", "event54", ""}, new string[] {"game", "event55", ""}, new string[] {"game", "event56", ""},
		new string[] {"game", "event57", ""}, new string[] {"game", "event58", ""}, new string[] {"game", "event59", ""},
		new string[] {"game", "event60", ""}, new string[] {"game", "event61", ""}, new string[] {"game", "event62", "{0}"},
		new string[] {"game", "event63", ""}, new string[] {"game", "event64", ""}, new string[] {"game", "event65", ""},
		new string[] {"game", "event66", ""}, new string[] {"game", "event67", ""}, new string[] {"game", "event68", ""},
		new string[] {"game", "event69", ""}, new string[] {"game", "event70", ""}, new string[] {"game", "event71", ""},
		new string[] {"game", "event72", ""}, new string[] {"game", "event73", ""}, new string[] {"game", "event74", ""},
		new string[] {"game", "event75", ""}, new string[] {"game", "event76", ""}, new string[] {"game", "event77", ""},
		new string[] {"game", "event78", ""}, new string[] {"game", "event79", ""}, new string[] {"game", "event80", ""},
		new string[] {"game", "event81", ""}, new string[] {"game", "event82", ""}, new string[] {"game", "event83", ""},
		new string[] {"game", "event84", ""}, new string[] {"game", "event85", ""}, new string[] {"game", "event86", ""},
		new string[] {"game", "event87", ""}, new string[] {"game", "event88", ""}, new string[] {"game", "event89", ""},
		new string[] {"game", "event90", ""}, new string[] {"game", "event91", ""}, new string[] {"game", "event92", ""},
		new string[] {"game", "event93", ""},
	};
	// The second actor's linked effects (430 + row, as anime_link_tbl): two values, then effect,
	// delay pairs, ended by -1. Nothing asks for the second actor here.
	int[][] anime_link_tbl2 = new int[][] {
		new int[] {0, 0, -1}, new int[] {0, 0, -1}, new int[] {0, 0, -1}, new int[] {0, 0, -1}, new int[] {0, 0, -1}, new int[] {0, 0, -1}, new int[] {0, 0, -1}, new int[] {0, 0, -1},
		new int[] {0, 0, -1}, new int[] {0, 0, -1}, new int[] {0, 0, -1}, new int[] {0, 0, -1}, new int[] {0, 0, -1}, new int[] {0, 0, -1}, new int[] {0, 0, -1}, new int[] {0, 0, -1},
		new int[] {0, 0, -1}, new int[] {0, 0, -1}, new int[] {0, 0, -1}, new int[] {0, 0, -1}, new int[] {0, 0, -1}, new int[] {0, 0, -1}, new int[] {0, 0, -1}, new int[] {0, 0, -1},
		new int[] {0, 0, -1}, new int[] {0, 0, -1}, new int[] {0, 0, -1}, new int[] {0, 0, -1}, new int[] {0, 0, -1}, new int[] {0, 0, -1}, new int[] {0, 0, -1}, new int[] {0, 0, -1},
		new int[] {0, 0, -1}, new int[] {0, 0, -1}, new int[] {0, 0, -1}, new int[] {0, 0, -1}, new int[] {0, 0, -1}, new int[] {0, 0, -1}, new int[] {0, 0, -1}, new int[] {0, 0, -1},
		new int[] {0, 0, -1}, new int[] {0, 0, -1}, new int[] {0, 0, -1}, new int[] {0, 0, -1}, new int[] {0, 0, -1}, new int[] {0, 0, -1}, new int[] {0, 0, -1}, new int[] {0, 0, -1},
		new int[] {0, 0, -1}, new int[] {0, 0, -1}, new int[] {0, 0, -1}, new int[] {0, 0, -1}, new int[] {0, 0, -1}, new int[] {0, 0, -1}, new int[] {0, 0, -1}, new int[] {0, 0, -1},
		new int[] {0, 0, -1}, new int[] {0, 0, -1}, new int[] {0, 0, -1}, new int[] {0, 0, -1}, new int[] {0, 0, -1}, new int[] {0, 0, -1}, new int[] {0, 0, -1}, new int[] {0, 0, -1},
		new int[] {0, 0, -1}, new int[] {0, 0, -1}, new int[] {0, 0, -1}, new int[] {0, 0, -1}, new int[] {0, 0, -1}, new int[] {0, 0, -1}, new int[] {0, 0, -1}, new int[] {0, 0, -1},
		new int[] {0, 0, -1}, new int[] {0, 0, -1}, new int[] {0, 0, -1}, new int[] {0, 0, -1}, new int[] {0, 0, -1}, new int[] {0, 0, -1}, new int[] {0, 0, -1}, new int[] {0, 0, -1},
		new int[] {0, 0, -1}, new int[] {0, 0, -1}, new int[] {0, 0, -1}, new int[] {0, 0, -1},
	};
	/// <summary>
	/// Two labels, index 0 yes and index 1 no; e_ask_str2 keeps the same order in English.
	/// </summary>
	string[] ask_str2 = new string[] {"はい", "いいえ"};
	/// <summary>
	/// A Unity ShaderLab fragment chosen by a 0 or 1 index: entry 1 binds the mesh texture
	/// coordinates to the texcoord input. blend_tbl, combine_tbl, cull_tbl, lighting_tbl and
	/// zwrite_tbl follow the same two-entry pattern.
	/// </summary>
	string[] bind_tbl = new string[] {"", "Bind \"TexCoord\", texcoord"};
	/// <summary>
	/// Index 0 is ordinary alpha blending: the source is scaled by its alpha and the destination by
	/// one minus it. Index 1 adds the alpha-scaled source onto the destination, so it can only
	/// brighten what lies behind.
	/// </summary>
	string[] blend_tbl = new string[] {"Blend SrcAlpha OneMinusSrcAlpha", "Blend SrcAlpha One"};
	// (enemy, boss voice) pairs; no enemy here has a voice.
	int[] boss_voi_tbl_idx = new int[] {-1, -1};
	/// <summary>
	/// Sixteen rows of four floats, with every value 1. Each row as stored therefore leaves a value
	/// unchanged when used as a multiplier, and a row is found only by its index.
	/// </summary>
	float[][] btl_chr_amb_light_col_tbl = new float[][] {
		new float[] {1, 1, 1, 1}, new float[] {1, 1, 1, 1}, new float[] {1, 1, 1, 1}, new float[] {1, 1, 1, 1},
		new float[] {1, 1, 1, 1}, new float[] {1, 1, 1, 1}, new float[] {1, 1, 1, 1}, new float[] {1, 1, 1, 1},
		new float[] {1, 1, 1, 1}, new float[] {1, 1, 1, 1}, new float[] {1, 1, 1, 1}, new float[] {1, 1, 1, 1},
		new float[] {1, 1, 1, 1}, new float[] {1, 1, 1, 1}, new float[] {1, 1, 1, 1}, new float[] {1, 1, 1, 1},
	};
	// Bust images set1_000-007: pattern 0 the body, then the face and mouth parts (face_ptn_ofs_tbl);
	// bup01 ends with a second body, drawn by the status screen for character 1.
	short[] bup00_ptn = new short[] {
		0, 0, 400, 600,
		400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,
		400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,
		400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,
		400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,
		400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,
		400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,
	};
	/// <summary>
	/// Same layout as bup00_ptn, four shorts per pattern: the 0, 0, 400, 600 body comes first, then
	/// 46 face and mouth entries of 400, 0, 64, 64, giving 47 patterns. The extra body at the end
	/// makes this array 48 patterns (192 shorts), so the second body is pattern 47.
	/// </summary>
	short[] bup01_ptn = new short[] {
		0, 0, 400, 600,
		400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,
		400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,
		400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,
		400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,
		400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,
		400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,
		0, 0, 400, 600,
	};
	/// <summary>
	/// Identical in layout and values to bup00_ptn: 47 patterns in 188 shorts, with no second body.
	/// </summary>
	short[] bup02_ptn = new short[] {
		0, 0, 400, 600,
		400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,
		400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,
		400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,
		400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,
		400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,
		400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,
	};
	short[] bup03_ptn = new short[] {
		0, 0, 400, 600,
		400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,
		400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,
		400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,
		400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,
		400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,
		400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,
	};
	short[] bup04_ptn = new short[] {
		0, 0, 400, 600,
		400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,
		400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,
		400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,
		400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,
		400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,
		400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,
	};
	short[] bup05_ptn = new short[] {
		0, 0, 400, 600,
		400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,
		400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,
		400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,
		400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,
		400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,
		400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,
	};
	short[] bup06_ptn = new short[] {
		0, 0, 400, 600,
		400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,
		400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,
		400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,
		400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,
		400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,
		400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,
	};
	/// <summary>
	/// The last bust array; like bup02 to bup06 it has 47 patterns, so of all the bust arrays only
	/// bup01_ptn has a pattern 47.
	/// </summary>
	short[] bup07_ptn = new short[] {
		0, 0, 400, 600,
		400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,
		400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,
		400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,
		400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,
		400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,
		400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,  400, 0, 64, 64,
	};
	/// <summary>
	/// Nine rows are declared but none is filled here. Each row starts null, so it must be assigned
	/// before it is indexed, or the read throws a NullReferenceException.
	/// </summary>
	int[][] bup_num_tbl = new int[9][];
	// Per bust-up place (0 centre, 1 right, drawn mirrored, 2 left): the x of its centre.
	int[] bup_pos_tbl = new int[] {480, 800, 160};
	// Per 3D object slot (GameSys COBJ_MAX): its animation's end, loop, start, hold at end, time.
	int[] cobj_ani_ed = new int[50];
	/// <summary>
	/// Holds 50 slots like the other cobj_ani arrays beside it, each starting false, while the int
	/// arrays start at 0. All five are indexed by the same object slot, so they must keep one
	/// length.
	/// </summary>
	bool[] cobj_ani_loop_flg = new bool[50];
	int[] cobj_ani_st = new int[50];
	int[] cobj_ani_stop = new int[50];
	int[] cobj_ani_tim = new int[50];
	/// <summary>
	/// ShaderLab legacy combiner text, where the part after a comma sets alpha alone. Index 0
	/// multiplies texture by primary colour for both colour and alpha. Index 1 takes colour from
	/// the primary colour alone and alpha from texture times primary.
	/// </summary>
	string[] combine_tbl = new string[] {"Combine texture * primary", "Combine primary, texture * primary"};
	/// <summary>
	/// Index 0 culls back faces; index 1 draws both sides.
	/// </summary>
	string[] cull_tbl = new string[] {"Cull Back", "Cull Off"};
	/// <summary>
	/// One row of five set names. The numbers are not consecutive (000, 003, 007, 008, 010), so the
	/// row cannot be replaced by a numeric range.
	/// </summary>
	string[][] data_in_bundle_tbl = new string[][] {
		new string[] {"set_000", "set_003", "set_007", "set_008", "set_010"},
	};
	/// <summary>
	/// Two entries, both bin; sub_download_file_tbl also has two entries.
	/// </summary>
	string[] download_file_ext_tbl = new string[] {"bin", "bin"};
	string e_analytics_privacy_url = "https://www.example.com/privacy/";
	string[] e_analytics_qes_msg_str = new string[] {"Help us make the game better", "May we send anonymous play data?", "No personal data is sent.", "Thank you for your help.", "Privacy policy:"};
	string[] e_analytics_qes_str = new string[] {"Don't send", "Send"};
	string[] e_ask_str2 = new string[] {"Yes", "No"};
	/// <summary>
	/// English title and line for each achievement, in the order of achievement_id_tbl and
	/// trophy_tbl: row 0 chests (0x12, that is 18), row 1 quests (17), row 2 weapon (0x13, that is
	/// 19). notify_achievement_tbl holds the Japanese pair at the same row.
	/// </summary>
	string[][] e_notify_achievement_tbl = new string[][] {
		new string[] {"Treasure hunter", "You opened every chest."},
		new string[] {"Quest master", "You finished every side quest."},
		new string[] {"Master smith", "A weapon reached level 999."},
	};
	// Per option (opt_dat_idx): the names of its values.
	static string[][] e_opt_dat_str = new string[][] {
		new string[] {"-"}, new string[] {"-"}, new string[] {"-"}, new string[] {"Reset"},
		new string[] {"Normal", "Fast"}, new string[] {"Manual", "Auto"}, new string[] {"Don't send", "Send"},
		new string[] {"Easy", "Normal", "Hard", "Expert"},
		new string[] {"Tap to move", "Drag to move", "Pad", "Large pad"}, new string[] {"Set"},
		new string[] {"Off", "On"}, new string[] {"Off", "On"}, new string[] {"Off", "On"}, new string[] {"Off", "On"},
		new string[] {"Clear", "Solid"}, new string[] {"Off", "On"}, new string[] {"Off", "On"}, new string[] {"Off", "On"},
		new string[] {"Fixed", "Free"}, new string[] {"Reset"},
	};
	/// <summary>
	/// 120 names in 15 rows of 8. Indices 0 to 112 are Chapter 1 to Chapter 113, so index n below
	/// 113 names chapter n + 1; indices 113 to 119 are Request 1 to 7. quest_name_tbl must keep the
	/// same 120 in the same order, and being static, one array serves every gameSystem.
	/// </summary>
	static string[] e_quest_name_tbl = new string[] {
		"Chapter 1", "Chapter 2", "Chapter 3", "Chapter 4", "Chapter 5", "Chapter 6", "Chapter 7", "Chapter 8",
		"Chapter 9", "Chapter 10", "Chapter 11", "Chapter 12", "Chapter 13", "Chapter 14", "Chapter 15", "Chapter 16",
		"Chapter 17", "Chapter 18", "Chapter 19", "Chapter 20", "Chapter 21", "Chapter 22", "Chapter 23", "Chapter 24",
		"Chapter 25", "Chapter 26", "Chapter 27", "Chapter 28", "Chapter 29", "Chapter 30", "Chapter 31", "Chapter 32",
		"Chapter 33", "Chapter 34", "Chapter 35", "Chapter 36", "Chapter 37", "Chapter 38", "Chapter 39", "Chapter 40",
		"Chapter 41", "Chapter 42", "Chapter 43", "Chapter 44", "Chapter 45", "Chapter 46", "Chapter 47", "Chapter 48",
		"Chapter 49", "Chapter 50", "Chapter 51", "Chapter 52", "Chapter 53", "Chapter 54", "Chapter 55", "Chapter 56",
		"Chapter 57", "Chapter 58", "Chapter 59", "Chapter 60", "Chapter 61", "Chapter 62", "Chapter 63", "Chapter 64",
		"Chapter 65", "Chapter 66", "Chapter 67", "Chapter 68", "Chapter 69", "Chapter 70", "Chapter 71", "Chapter 72",
		"Chapter 73", "Chapter 74", "Chapter 75", "Chapter 76", "Chapter 77", "Chapter 78", "Chapter 79", "Chapter 80",
		"Chapter 81", "Chapter 82", "Chapter 83", "Chapter 84", "Chapter 85", "Chapter 86", "Chapter 87", "Chapter 88",
		"Chapter 89", "Chapter 90", "Chapter 91", "Chapter 92", "Chapter 93", "Chapter 94", "Chapter 95", "Chapter 96",
		"Chapter 97", "Chapter 98", "Chapter 99", "Chapter 100", "Chapter 101", "Chapter 102", "Chapter 103", "Chapter 104",
		"Chapter 105", "Chapter 106", "Chapter 107", "Chapter 108", "Chapter 109", "Chapter 110", "Chapter 111", "Chapter 112",
		"Chapter 113", "Request 1", "Request 2", "Request 3", "Request 4", "Request 5", "Request 6", "Request 7",
	};
	/// <summary>
	/// Three choices: external storage, device memory, cancel. res_down_str has the Japanese three
	/// in the same order.
	/// </summary>
	string[] e_res_down_str = new string[] {"Save to external storage", "Save to device memory", "Cancel"};
	/// <summary>
	/// Two choices, download and cancel; res_redown_str is the Japanese pair in the same order.
	/// </summary>
	string[] e_res_redown_str = new string[] {"Download", "Cancel"};
	/// <summary>
	/// Five notice lines, a heading then four body lines; shokai_msg_str holds the Japanese five at
	/// the same indices.
	/// </summary>
	string[] e_shokai_msg_str = new string[] {"Notice", "Please read this before you play.", "On the first start, game data is downloaded.", "Please use a stable connection.", "Tap the screen to go on."};
	/// <summary>
	/// Fifteen names, sys_tex_00 to sys_tex_14, the same list in the same order as texture_tbl.
	/// </summary>
	string[] e_texture_tbl = new string[] {"sys_tex_00", "sys_tex_01", "sys_tex_02", "sys_tex_03", "sys_tex_04", "sys_tex_05", "sys_tex_06", "sys_tex_07", "sys_tex_08", "sys_tex_09", "sys_tex_10", "sys_tex_11", "sys_tex_12", "sys_tex_13", "sys_tex_14"};
	/// <summary>
	/// Eight sbyte slots, all 0 at construction; game_center_save_back_trans below also has eight.
	/// </summary>
	sbyte[] game_center_save_back = new sbyte[8];
	sbyte[] game_center_save_back_trans = new sbyte[8];
	/// <summary>
	/// Two rows of six values that differ only at index 2, which is 3 in row 0 and 8 in row 1.
	/// </summary>
	int[][] get_res_mode_tbl = new int[][] {
		new int[] {1, 2, 3, 7, 9, 4},
		new int[] {1, 2, 8, 7, 9, 4},
	};
	// Per topic (ten, as the help grid shows them): its lines, 15 or more (one view); see
	// menu_help_draw for the line markup.
	string[][] help = new string[][] {
		new string[] {
			"@0*操作方法",
			"",
			"*タップ：ボタンや項目を選びます。",
			"*もう一度タップすると決定します。",
			"*ドラッグ：リストやバーを動かします。",
			"*フリック：ページをめくります。",
			"",
			"@1*移動",
			"*フィールドでは行きたい所をタップします。",
			"*オプションでドラッグやパッドにもできます。",
			"",
			"@1*戻る",
			"*右下の戻るボタンか、",
			"*端末の戻るキーで一つ前に戻ります。",
			"*タイトルで戻るキーを押すと",
			"*ゲームを終えるか聞かれます。",
			"",
			"#000$-350$パッドの位置はオプションで変えられます。",
			"",
			"*おわり",
		},
		new string[] {
			"@0*フィールド",
			"",
			"*人や物の前でタップすると話したり調べたりします。",
			"*宝箱はタップで開けます。",
			"*出口に入ると次のマップへ移ります。",
			"",
			"@1*ミニマップ",
			"*今いる場所が分かります。",
			"",
			"",
			"",
			"",
			"",
			"",
			"",
		},
		new string[] {
			"@0*メニュー",
			"",
			"*メニューボタンで開きます。",
			"*道具、スキル、装備、状態、",
			"*クエスト、システムがあります。",
			"*システムからセーブ、ロード、",
			"*オプションを選べます。",
			"",
			"",
			"",
			"",
			"",
			"",
			"",
			"",
		},
		new string[] {
			"@0*戦闘",
			"",
			"*敵に出会うと戦闘になります。",
			"*仲間ごとにコマンドを選びます。",
			"*オートにすると仲間が自分で戦います。",
			"*敵をすべて倒すと勝ちです。",
			"*経験値とお金が手に入ります。",
			"",
			"",
			"",
			"",
			"",
			"",
			"",
			"",
		},
		new string[] {
			"@0*スキル",
			"",
			"*スキルはＳＰを使って出します。",
			"*レベルが上がると覚えます。",
			"*フィールドで使えるスキルもあります。",
			"",
			"",
			"",
			"",
			"",
			"",
			"",
			"",
			"",
			"",
		},
		new string[] {
			"@0*装備",
			"",
			"*装備画面で武器、防具、装飾品を選びます。",
			"*最強装備でまとめて選べます。",
			"",
			"",
			"",
			"",
			"",
			"",
			"",
			"",
			"",
			"",
			"",
		},
		new string[] {
			"@0*アイテム",
			"",
			"*道具画面で使う道具を選びます。",
			"*使う相手を選ぶと使えます。",
			"*戦闘中にも使えます。",
			"",
			"",
			"",
			"",
			"",
			"",
			"",
			"",
			"",
			"",
		},
		new string[] {
			"@0*お店と宿屋",
			"",
			"*お店では道具や装備を売り買いします。",
			"*宿屋に泊まるとＨＰとＳＰが回復します。",
			"",
			"",
			"",
			"",
			"",
			"",
			"",
			"",
			"",
			"",
			"",
		},
		new string[] {
			"@0*クエスト",
			"",
			"*クエスト画面で進めている物語と",
			"*受けた依頼を見られます。",
			"*迷ったら確かめましょう。",
			"",
			"",
			"",
			"",
			"",
			"",
			"",
			"",
			"",
			"",
		},
		new string[] {
			"@0*セーブ",
			"",
			"*メニューのシステムからセーブします。",
			"*記録は三つまで残せます。",
			"*歩くのを止めたときやイベントの後は",
			"*自動で中断セーブされます。",
			"*タイトルのつづきからで再開できます。",
			"",
			"",
			"",
			"",
			"",
			"",
			"",
			"",
		},
	};
	// Per character: level, the three element slots (-1 empty), weapon (0x1000 + item: a weapon
	// with its own record), armour and accessory (-1 none), then seven starting skills (-1 none).
	static short[][] ini_ply_data = new short[][] {
		new short[] {1, 0, -1, -1, 0x1000 + 60, 180, -1, 0, 1, -1, -1, -1, -1, -1},
		new short[] {1, 1, -1, -1, 0x1000 + 90, 180, -1, 10, -1, -1, -1, -1, -1, -1},
		new short[] {1, 2, -1, -1, 0x1000 + 120, 180, -1, 20, -1, -1, -1, -1, -1, -1},
		new short[] {1, 3, -1, -1, 0x1000 + 150, 180, -1, -1, -1, -1, -1, -1, -1, -1},
		new short[] {1, 4, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1},
		new short[] {1, 0, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1},
		new short[] {1, 1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1},
		new short[] {1, 2, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1},
	};
	// Per character: the levels of elements 0, 1 and 2.
	static short[][] ini_zoku_data = new short[][] {
		new short[] {0, 0, 0}, new short[] {0, 0, 0}, new short[] {0, 0, 0}, new short[] {0, 0, 0},
		new short[] {0, 0, 0}, new short[] {0, 0, 0}, new short[] {0, 0, 0}, new short[] {0, 0, 0},
	};
	/// <summary>
	/// A single four-short pattern, 0, 0, 256, 128, in the same layout as the bust patterns.
	/// </summary>
	short[] kumo03_ptn = new short[] {0, 0, 256, 128};
	/// <summary>
	/// Index 0 turns ShaderLab fixed-function lighting off; index 1 turns it on.
	/// </summary>
	string[] lighting_tbl = new string[] {"Lighting Off", "Lighting On"};
	/// <summary>
	/// A single-element array holding 60; logo_pha_chg below is likewise a single element, 5.
	/// </summary>
	int[] logo_cnt_tim = new int[] {60};
	int[] logo_pha_chg = new int[] {5};
	// Effects placed by their target (pos_mov_efe_chk): effect, how (0-3); -1 none.
	int[][] mov_efe_tbl = new int[][] {
		new int[] {-1, 0},
	};
	/// <summary>
	/// Japanese title and line per achievement, in the same row order as e_notify_achievement_tbl,
	/// achievement_id_tbl and trophy_tbl. A new achievement therefore needs a row at the same index
	/// in all four, placed before the -1 row of trophy_tbl.
	/// </summary>
	string[][] notify_achievement_tbl = new string[][] {
		new string[] {"宝探しの名人", "すべての宝箱を開けた。"},
		new string[] {"依頼の達人", "すべての依頼を果たした。"},
		new string[] {"鍛冶の名人", "武器がレベル999になった。"},
	};
	string now_ply_motion_name2 = "";
	string ns_msg_null = "";
	/// <summary>
	/// Entry n is 10 to the power n for n from 1 to 9, while entry 0 is 0 rather than 1. The top
	/// entry, 1000000000, is the largest power of ten an int can hold (int.MaxValue is 2147483647),
	/// so the table cannot grow past index 9 as int.
	/// </summary>
	int[] num_keta_tbl = new int[] {0, 10, 100, 1000, 10000, 100000, 1000000, 10000000, 100000000, 1000000000};
	/// <summary>
	/// Eight zero characters.
	/// </summary>
	string nums = "00000000";
	// Per facing (0 right, 1 up, 2 left, 3 down, 4-7 diagonals), for cel_move_cnt 4: probe rows x, y,
	// slide facing; row 0 one step ahead (fast moves), row 2 the slow probe; {-1, -1} ends, {-1, -2}
	// tests the probe. No slide rows here.
	int[][][] nuru_chk_tbl_base = new int[][][] {
		new int[][] { new int[] {15, 0, 0}, new int[] {-1, -1, 0}, new int[] {0, 0, 0}, new int[] {-1, -1, 0} },
		new int[][] { new int[] {0, -15, 1}, new int[] {-1, -1, 0}, new int[] {0, 0, 1}, new int[] {-1, -1, 0} },
		new int[][] { new int[] {-15, 0, 2}, new int[] {-1, -1, 0}, new int[] {0, 0, 2}, new int[] {-1, -1, 0} },
		new int[][] { new int[] {0, 15, 3}, new int[] {-1, -1, 0}, new int[] {0, 0, 3}, new int[] {-1, -1, 0} },
		new int[][] { new int[] {15, -15, 4}, new int[] {-1, -1, 0}, new int[] {0, 0, 4}, new int[] {-1, -1, 0} },
		new int[][] { new int[] {-15, -15, 5}, new int[] {-1, -1, 0}, new int[] {0, 0, 5}, new int[] {-1, -1, 0} },
		new int[][] { new int[] {-15, 15, 6}, new int[] {-1, -1, 0}, new int[] {0, 0, 6}, new int[] {-1, -1, 0} },
		new int[][] { new int[] {15, 15, 7}, new int[] {-1, -1, 0}, new int[] {0, 0, 7}, new int[] {-1, -1, 0} },
	};
	/// <summary>
	/// Rows of four values. The second row is all -1, the same closing pattern used by trophy_tbl
	/// and analytics_item_send_idx_tbl, which leaves 6, 3, 0, 61 as the only other row.
	/// </summary>
	int[][] opt_chg_chk_tbl = new int[][] {
		new int[] {6, 3, 0, 61},
		new int[] {-1, -1, -1, -1},
	};
	// The option rows in order, as menu_option_ctrl numbers them (3 reset volume, 7 difficulty,
	// 8 controls, 9 pad position, 11 vibration, 19 reset all): the option shown on each row.
	static int[] opt_dat_idx = new int[] {0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19};
	/// <summary>
	/// Japanese value names for each option, twenty rows matching e_opt_dat_str row for row, with
	/// the same count of values. Difficulty (row 7) and controls (row 8) have 4 values; rows 0 to
	/// 3, 9 and 19 have 1; the rest have 2. Because opt_dat_idx holds 0 to 19 in order, row n of
	/// the option list shows row n here.
	/// </summary>
	static string[][] opt_dat_str = new string[][] {
		new string[] {"－"}, new string[] {"－"}, new string[] {"－"}, new string[] {"初期化"},
		new string[] {"ふつう", "速い"}, new string[] {"手動", "オート"}, new string[] {"送らない", "送る"},
		new string[] {"ＥＡＳＹ", "ＮＯＲＭＡＬ", "ＨＡＲＤ", "ＨＥＬＬ"},
		new string[] {"タップ移動", "ドラッグ移動", "パッド", "大きいパッド"}, new string[] {"設定"},
		new string[] {"オフ", "オン"}, new string[] {"オフ", "オン"}, new string[] {"オフ", "オン"}, new string[] {"オフ", "オン"},
		new string[] {"透ける", "透けない"}, new string[] {"オフ", "オン"}, new string[] {"オフ", "オン"}, new string[] {"オフ", "オン"},
		new string[] {"固定", "自由"}, new string[] {"初期化"},
	};
	/// <summary>
	/// A single entry, 100.
	/// </summary>
	int[] point_add_num = new int[] {100};
	// The story scroll (phase 43): per line, the colour (col_tbl index, as text) and the line.
	string[][] prologue2_str = new string[][] {
		new string[] {"0", "Long ago, a shadow fell over the kingdom."},
		new string[] {"0", "A young hero set out from a quiet field,"},
		new string[] {"0", "crossed the wide lands and found friends."},
		new string[] {"0", ""},
		new string[] {"4", "Together they stood against the dark,"},
		new string[] {"4", "and the light came back to the land."},
		new string[] {"0", ""},
		new string[] {"0", "This is their story."},
	};
	/// <summary>
	/// One ShaderLab Properties line declaring _Color as a Color with default (1,1,1,1).
	/// </summary>
	string[] properties_tbl = new string[] {"_Color (\"Color\", Color) = (1,1,1,1)"};
	/// <summary>
	/// Japanese twin of e_quest_name_tbl, written with full-width digits: 113 chapter names then 7
	/// request names, 120 in all, each at the same index as its English name.
	/// </summary>
	static string[] quest_name_tbl = new string[] {
		"第１話", "第２話", "第３話", "第４話", "第５話", "第６話", "第７話", "第８話",
		"第９話", "第１０話", "第１１話", "第１２話", "第１３話", "第１４話", "第１５話", "第１６話",
		"第１７話", "第１８話", "第１９話", "第２０話", "第２１話", "第２２話", "第２３話", "第２４話",
		"第２５話", "第２６話", "第２７話", "第２８話", "第２９話", "第３０話", "第３１話", "第３２話",
		"第３３話", "第３４話", "第３５話", "第３６話", "第３７話", "第３８話", "第３９話", "第４０話",
		"第４１話", "第４２話", "第４３話", "第４４話", "第４５話", "第４６話", "第４７話", "第４８話",
		"第４９話", "第５０話", "第５１話", "第５２話", "第５３話", "第５４話", "第５５話", "第５６話",
		"第５７話", "第５８話", "第５９話", "第６０話", "第６１話", "第６２話", "第６３話", "第６４話",
		"第６５話", "第６６話", "第６７話", "第６８話", "第６９話", "第７０話", "第７１話", "第７２話",
		"第７３話", "第７４話", "第７５話", "第７６話", "第７７話", "第７８話", "第７９話", "第８０話",
		"第８１話", "第８２話", "第８３話", "第８４話", "第８５話", "第８６話", "第８７話", "第８８話",
		"第８９話", "第９０話", "第９１話", "第９２話", "第９３話", "第９４話", "第９５話", "第９６話",
		"第９７話", "第９８話", "第９９話", "第１００話", "第１０１話", "第１０２話", "第１０３話", "第１０４話",
		"第１０５話", "第１０６話", "第１０７話", "第１０８話", "第１０９話", "第１１０話", "第１１１話", "第１１２話",
		"第１１３話", "依頼１", "依頼２", "依頼３", "依頼４", "依頼５", "依頼６", "依頼７",
	};
	/// <summary>
	/// Three choices: delete the device copy, delete the external copy, cancel. The two storage
	/// choices run in the reverse order of res_down_str, which lists external storage first.
	/// </summary>
	string[] res_del_str = new string[] {"Delete the device copy", "Delete the external copy", "Cancel"};
	string[] res_down_str = new string[] {"外部ストレージに保存", "本体に保存", "キャンセル"};
	string[] res_redown_str = new string[] {"ダウンロード", "キャンセル"};
	string[] shokai_msg_str = new string[] {"ご案内", "遊ぶ前にお読みください。", "初めての起動でゲームのデータをダウンロードします。", "通信の安定した所でお使いください。", "画面をタップすると進みます。"};
	/// <summary>
	/// 91 entries for whole-degree angles 0 to 90, scaled so that 65536 stands for 1.0. For
	/// example, entry 30 is 32768 (one half), entry 45 is 46341 (65536 times 0.7071) and entry 90
	/// is 65536. Other quadrants are not stored. Multiplying any entry of 32768 or more by 65536
	/// already exceeds int.MaxValue.
	/// </summary>
	int[] sin90_tbl = new int[] {
		0, 1144, 2287, 3430, 4572, 5712, 6850, 7987, 9121, 10252, 11380, 12505, 13626,
		14742, 15855, 16962, 18064, 19161, 20252, 21336, 22415, 23486, 24550, 25607, 26656, 27697,
		28729, 29753, 30767, 31772, 32768, 33754, 34729, 35693, 36647, 37590, 38521, 39441, 40348,
		41243, 42126, 42995, 43852, 44695, 45525, 46341, 47143, 47930, 48703, 49461, 50203, 50931,
		51643, 52339, 53020, 53684, 54332, 54963, 55578, 56175, 56756, 57319, 57865, 58393, 58903,
		59396, 59870, 60326, 60764, 61183, 61584, 61966, 62328, 62672, 62997, 63303, 63589, 63856,
		64104, 64332, 64540, 64729, 64898, 65048, 65177, 65287, 65376, 65446, 65496, 65526, 65536,
	};
	/// <summary>
	/// Two entries, both 1, one for each entry of download_file_ext_tbl.
	/// </summary>
	int[] sub_download_file_tbl = new int[] {1, 1};
	/// <summary>
	/// The same fifteen names as e_texture_tbl, so either table yields the same texture name for a
	/// given index.
	/// </summary>
	string[] texture_tbl = new string[] {"sys_tex_00", "sys_tex_01", "sys_tex_02", "sys_tex_03", "sys_tex_04", "sys_tex_05", "sys_tex_06", "sys_tex_07", "sys_tex_08", "sys_tex_09", "sys_tex_10", "sys_tex_11", "sys_tex_12", "sys_tex_13", "sys_tex_14"};
	/// <summary>
	/// A single pattern, 0, 0, 600, 200.
	/// </summary>
	short[] title_new_ptn = new short[] {0, 0, 600, 200};
	// Achievements: kind (0), number; ends with -1.
	int[][] trophy_tbl = new int[][] {
		new int[] {0, 0x12}, new int[] {0, 17}, new int[] {0, 0x13},
		new int[] {-1, -1},
	};
	/// <summary>
	/// Index 0 leaves the depth buffer unwritten and index 1 writes depth. This is the last of the
	/// two-entry ShaderLab tables, along with bind_tbl, blend_tbl, combine_tbl, cull_tbl and
	/// lighting_tbl.
	/// </summary>
	string[] zwrite_tbl = new string[] {"ZWrite Off", "ZWrite On"};
}
