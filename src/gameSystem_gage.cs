public partial class gameSystem {

	// 読み込みゲージ　len は 0..360 (draw_gage_len)
	void draw_gage(GameLib app, int len)
	{
		int w = 400;
		int h = 16;
		int x = (960 - w) / 2;
		int y = 560;

		__setColor(app, 0);
		_fillRect(x, y, w, h);
		__setColor(app, 0xffffff);
		_drawRect(x, y, w, h);
		__setColor(app, 0x00ff00);
		// The fill spans the 396-pixel inner width times len/360, so len 90 gives 99 pixels.
		_fillRect(x + 2, y + 2, (w - 4) * len / 360, h - 4);
	}
}
