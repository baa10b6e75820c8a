public partial class gameSystem {

	// カーソル初期化
	// vec 0 縦並び（上下）、1 横並び（左右）、2 xlen 列の表（左右で列、上下で行）
	// loop 0 端で止まる、それ以外は反対側へ回る
	void sel_ctrl_sub_init(GameLib app, int vec, int sel, int max, int xlen, int loop)
	{
		app.selVec = vec;
		app.selNum = sel;
		app.selMax = max;
		app.selXlen = xlen;
		app.selLoopMode = loop;
	}

	void sel_ctrl_init(GameLib app, int vec, int sel, int max)
	{
		sel_ctrl_sub_init(app, vec, sel, max, 1, 1);
	}

	// カーソル移動　joyCnt（リピート付き）で selNum を動かし、その値を返す
	int sel_ctrl(GameLib app)
	{
		int sel = app.selNum;
		int max = app.selMax;
		int xlen = app.selXlen;
		long prev_key = 0x1;
		long next_key = 0x8;

		if (max <= 0) {
			return app.selNum;
		}
		if (app.selVec == 2) {
			if ((app.joyCnt & 0x1) != 0) {
				if (sel - xlen >= 0) {
					sel -= xlen;
				} else if (app.selLoopMode != 0) {
					// The same column on the last row that holds it.
					sel += (max - 1 - sel) / xlen * xlen;
				}
			} else if ((app.joyCnt & 0x8) != 0) {
				if (sel + xlen < max) {
					sel += xlen;
				} else if (app.selLoopMode != 0) {
					sel %= xlen;
				}
			} else if ((app.joyCnt & 0x80) != 0) {
				if (sel % xlen > 0) {
					sel--;
				} else if (app.selLoopMode != 0) {
					sel += xlen - 1;
					if (sel >= max) {
						sel = max - 1;
					}
				}
			} else if ((app.joyCnt & 0x40) != 0) {
				if (sel % xlen < xlen - 1 && sel + 1 < max) {
					sel++;
				} else if (app.selLoopMode != 0) {
					sel -= sel % xlen;
				}
			}
		} else {
			if (app.selVec == 1) {
				prev_key = 0x80;
				next_key = 0x40;
			}
			if ((app.joyCnt & prev_key) != 0) {
				sel--;
				if (sel < 0) {
					sel = (app.selLoopMode != 0) ? max - 1 : 0;
				}
			} else if ((app.joyCnt & next_key) != 0) {
				sel++;
				if (sel >= max) {
					sel = (app.selLoopMode != 0) ? 0 : max - 1;
				}
			}
		}
		if (sel != app.selNum) {
			snd_req_sub(app, KEY_DIR_7, 1);
			app.selNum = sel;
		}
		return app.selNum;
	}
}
