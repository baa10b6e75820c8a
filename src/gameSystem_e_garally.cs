public partial class gameSystem {

	// ギャラリー画像の番号　ga_gage_0 + 29 は window_draw の暗背景 (KEY_DIR_18)
	public enum e_garally {
		ga_gage_0 = 3,
	}
}
