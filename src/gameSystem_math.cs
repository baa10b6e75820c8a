public partial class gameSystem {

	// 固定小数点の掛け算　b は sin_get/cos_get の 16.16 (sin90_tbl) の値
	short mulFX(GameLib app, int a, int b)
	{
		return (short)(((long)a * b) >> 16);
	}

	// (x1,y1) から (x2,y2) への角度　0-359、右が0で反時計回り、上が90
	short sub_deg_get(GameLib app, int x1, int y1, int x2, int y2)
	{
		// _atan2 gives radians * 4096, and 12867 is pi * 4096. Screen y grows downward, so it is
		// turned over to make 90 point up.
		int arc = _atan2(y1 - y2, x2 - x1);
		int deg = (arc * 180 + (arc < 0 ? -6433 : 6433)) / 12867;
		if (deg < 0) {
			deg += 360;
		}
		if (deg >= 360) {
			deg -= 360;
		}
		return (short)deg;
	}

	// ２点間の距離
	int sub_dis_get(GameLib app, int x1, int y1, int x2, int y2)
	{
		return get_distance(x1, y1, x2, y2);
	}

	// ２点間の距離（簡易）　長い方＋短い方の半分
	int sub_dis_get_light(GameLib app, int x1, int y1, int x2, int y2)
	{
		int xd = x1 - x2;
		int yd = y1 - y2;
		if (xd < 0) {
			xd *= -1;
		}
		if (yd < 0) {
			yd *= -1;
		}
		if (xd > yd) {
			return xd + yd / 2;
		}
		return yd + xd / 2;
	}
}
