using UnityEngine;

namespace Glb
{
	public static class Def
	{
		// map_img_set stages, in the order they load.
		public const int IMG_MAP_SET_FONT = 0;
		public const int IMG_MAP_SET_JYOU = 1;
		public const int IMG_MAP_SET_HIJYOU = 2;

		// Sound numbers below SeMax are effects; SeMax..SeMax2-1 are voices (KEY_DIR_27 + n).
		public const int SeMax = 41;
		public const int SeMax2 = 256;

		// Blend ids as they go into req_flg's 0xf0 field; ADD is KEY_DIR_2 there.
		public const int SPR_BLEND_NORMAL = 0;
		public const int SPR_BLEND_ADD = 0x10;
	}

	public static class GTbl
	{
		// Clip names by sound number: se_NNN for effects, bvoi_NNN for voices.
		public static string[] sample_table = sample_table_make();

		static string[] sample_table_make()
		{
			string[] tbl = new string[Def.SeMax2];
			for (int i = 0; i < Def.SeMax2; i++) {
				if (i < Def.SeMax) {
					tbl[i] = string.Format("se_{0:D3}", i);
				}
				else {
					tbl[i] = string.Format("bvoi_{0:D3}", i);
				}
			}
			return tbl;
		}
	}

	public static class Wk
	{
		public static gameSystem game_system;
		public static Camera main_camear;
		public static ParticleScript2 touch_particle;
		public static int mv_req_flg;
		public static int mv_nexus_flg;
	}
}
