public partial class gameSystem {

	// サウンドＯＮ／ＯＦＦの反映
	// A change left pending in shared_data._soundFlg is applied on the next frame of a screen that
	// checks it: the volumes are set again, and the current music starts or stops.
	void snd_on_off_chk(GameLib app)
	{
		if (shared_data._soundFlg == 0) {
			return;
		}
		shared_data._soundFlg = 0;
		snd_vol_chg(app);
		if (app.sys_save[2] != 0 && app.sys_save[KEY_DIR_6] == 0) {
			// bgm_no is -1 when no track is current.
			if (shared_data.bgm_no >= 0) {
				bgm_req(app, shared_data.bgm_no);
			}
		} else {
			snd_stop(app, Slb.AudioTable.CH_BGM);
		}
	}

	// 履歴（システムメニューから）
	// The history is drawn, scrolled and closed by rireki_draw, which cock_disp runs over every
	// other layer while rireki_disp_flg is set; on the map the menu control does not run at all
	// meanwhile. This menu entry puts the dark back under it and goes back to the system menu once
	// the history is closed, by either back key.
	void menu_rireki_init(GameLib app)
	{
		rireki_init(app);
		add_menu(new Delegate(menu_rireki_ctrl), new Delegate(menu_rireki_draw), new Delegate(menu_rireki_ret));
	}

	void menu_rireki_ctrl(GameLib app)
	{
		if (app.rireki_disp_flg == 0) {
			menu_rireki_ret(app);
		}
	}

	void menu_rireki_draw(GameLib app)
	{
		window_draw(app, 0, 0, 960, 640, KEY_DIR_18, 11, 100);
	}

	void menu_rireki_ret(GameLib app)
	{
		app.rireki_disp_flg = 0;
		app.genCnt = 0;
		app.genFlg = 0;
		app.itemIdx = 0;
		app.itemIdxSta = 0;
		app.sftKeyChg = 3;
		app.sftKeyChg2 = 0;
		app.menu_title = japan ? "MENU" : "Menu";
		kill_menu();
	}

	// 魔法（フィールドメニュー）
	// The same set-up as a member change inside menu_skill_ctrl: element tabs of the shown member,
	// the spell list of the first tab, focus on the list when it holds anything.
	void menu_skill_init(GameLib app)
	{
		int chr;
		app.sftKeyChg = 3;
		app.sftKeyChg2 = 0;
		app.player_max = (sbyte)player_num_get(app);
		chr = app.scr_hensu[269 + app.show_chr];
		app.selPos = 0;
		app.selGrp = 0;
		app.itemIdx = 0;
		app.itemIdxSta = 0;
		app.selSubMnu = 0;
		app.item_use_mode = 0;
		use_zoku_set(app, chr, 0);
		use_skill_list_set(app, 1 << app.use_zoku_tbl[0], chr, 0);
		sel_ctrl_init(app, 1, app.selGrp, app.use_zoku_max);
		app.selSys = 0;
		if (app.have_item_list_max > 0) {
			app.selSys = 1;
		}
		app.menu_title = japan ? "魔法" : "Magic";
		app.menu_pos_add_x = 0;
		app.menu_pos_spd_x = 0;
		app.menu_flick_jump_idx = -1;
		app.menu_flick_jump_csr = -1;
		page_window_touch_init(app);
		add_menu(new Delegate(menu_skill_ctrl), new Delegate(menu_skill_draw), new Delegate(menu_skill_ret));
	}
}
