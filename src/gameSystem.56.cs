/*
 * Runs the in-game menu screens: the back handlers for the tactics and system menus, the system
 * menu with its quit confirmation, a shop screen, and setup of a status screen. Each screen is
 * registered through add_menu as a ctrl, draw and ret delegate triple: ctrl reads input each
 * frame, draw renders, and ret handles going back. The screens share their state through fields on
 * app. genCnt switches the system menu between its button grid and the quit dialog, and a nonzero
 * btl_jump sends a back press down a separate return path that restores selBtlBk.
 */
using UnityEngine;
using System;

public partial class gameSystem {

// システム画面

void menu_senryaku_ret(GameLib app) {
  // While an effect is showing, a back press is ignored and only menu_ret_snd_cancel_flg is set.
  if ((app.efe_draw_flg) != (0)) {
    menu_ret_snd_cancel_flg = 1;
    return;
  }
  // If the quit dialog is open (genCnt nonzero), back closes only the dialog.
  if (app.genCnt != 0) {
    app.genCnt = 0;
    return;
  }
  if (app.btl_jump == 0) {
    // delegate_idx is saved first. If the child ret handler changes it, the cursor state of the
    // parent menu is rebuilt on selMnu.
    int bk_delegate_idx = delegate_idx;
    if (app.selEqu == 0) {
      menu_narabi_ret(app);
    } else {
      menu_tactics_ret(app);
    }
    if (bk_delegate_idx != delegate_idx) {
      app.image_ptn[1] = get_ply_ptn(app, app.scr_hensu[269]);
      app.sftKeyChg2 = 0;
      app.selMnu = 1;
      sel_ctrl_sub_init(app, 2, app.selMnu, KEY_DIR_SC_UP, 4, 1);
      app.selSys = 0;
      app.selGrp = 0;
      app.selOpt = 0;
    }
  } else {
    app.btl_jump = 0;
    app.sftKeyChg = 0;
    app.sftKeyChg2 = 6;
    sel_ctrl_sub_init(app, 2, app.selBtlBk, 8, 4, 1);
    app.ply_stat_draw_flg = 1;
    app.sync_time = 80;
    app.ply_stat_draw_flg = 2;
    shared_data.key_spr_not_draw = 1;
    shared_data.sys_window_flg |= KEY_DIR_18;
    menu_bup_sub_img_del(app);
    // On this branch kill_menu runs only when btl_jump was set; the other branch leaves the menu
    // stack to the child handler.
    kill_menu();
  }
  if (japan) {
    app.menu_title = "MENU";
  } else {
    app.menu_title = "Menu";
  }
}
/// <summary>
/// Records gamPha and the current bgm so they can be restored later.
/// </summary>
void menu_sys_init(GameLib app) {
  app.sftKeyChg = 3;
  app.selSys = 0;
  app.selGrp = 0;
  app.selOpt = 0;
  app.bk_gamPha = app.gamPha;
  app.bk_bgm = shared_data.bgm_no;
  app.genCnt = 0;
  app.ttlDsp = 0;
  // save_item_make runs before the loop reads sav_tmp_dat. ttlDsp becomes 1 if the first value of
  // any of the three slots is nonzero, which enables the Load button (index 1).
  save_item_make(app);
  for (int i = 0; i < 3; i++) {
    if (app.sav_tmp_dat[i][0] != 0) {
      app.ttlDsp = 1;
      break;
    }
  }
  sel_ctrl_sub_init(app, 2, app.selSys, 5, 2, 1);
  add_menu(new Delegate(this.menu_sys_ctrl), new Delegate(this.menu_sys_draw), new Delegate(this.menu_sys_ret));
}
// ----------------------------------------------------------------
void menu_sys_ctrl(GameLib app) {
  // sel_dec lets a press on the entry that is already selected count as a confirm.
  int sel_dec = 0;
  if ((app.efe_draw_flg) == (0)) {
    if ((app.joyCnt & 1225L) == 0) {
      if (app.genCnt == 0) {// select

        // get_sc_key_idx maps the pressed bits to a button index. A different index moves the
        // cursor with a sound; the current index confirms.
        if ((app.joyTrg & 507904) != (0)) {
          int new_val = get_sc_key_idx(app.joyTrg & 507904);
          if (app.selSys != new_val) {
            app.selSys = new_val;
            sel_ctrl_sub_init(app, 2, app.selSys, 5, 2, 1);
            snd_req_sub(app, KEY_DIR_7, 1);
          } else {
                        // カーソルを動かさなくてもボタン
            sel_dec = 1;
          }
        }
      } else {// ゲーム終了確認

        if ((app.joyTrg & 49152) != (0)) {
          int new_val = get_sc_key_idx(app.joyTrg & 49152);
          if (app.selAsk != new_val) {
            app.selAsk = new_val;
            // In touch mode, picking the other answer confirms it at once instead of only moving
            // the highlight.
            if (touch_mode != 0) {
                        // スマホタッチのとき
              sel_dec = 1;
            } else {
              snd_req_sub(app, KEY_DIR_7, 1);
            }
          } else {
                        // カーソルを動かさなくてもボタン
            sel_dec = 1;
          }
        }
      }

    }
    if ((app.joyTrg & _KEY_DIR_SELECT) != (0) || sel_dec != 0) {
      // Load needs ttlDsp, and Save is refused while scr_hensu[261] is nonzero. draw dims the same
      // two buttons.
      if (app.selSys != 1 || app.ttlDsp != 0) {
        if (!(app.selSys == 0 && app.scr_hensu[261] != 0)) {
          snd_req_sub(app, KEY_DIR_8, 1);
          if (app.genCnt == 0) {
            if (app.selSys < 4) {
              app.not_flip_cnt = 1;
              // Indices 0 to 3 call the save, load, rireki and option init methods in array order.
              // Index 4 opens the quit dialog with selAsk at 0.
              app.selMnu = app.selSys + KEY_DIR_SC_UP;
              Delegate[] del = new Delegate[] { new Delegate(this.menu_save_init), new Delegate(this.menu_load_init), new Delegate(this.menu_rireki_init), new Delegate(this.menu_option_init) };
              del[app.selSys](app);
            } else {
              app.selAsk = 0;
              app.genCnt = 1;
            }
          } else if (app.selAsk != 0) {
            // Answer 1 starts effect 14, and the quit itself happens only after that effect ends.
            // Answer 0 closes the dialog.
            efe_set(app, 14, 10, 0, 0, 0);
          } else {
            app.genCnt = 0;
          }
        }
      }
    } else if (app.genCnt == 0) {
          app.selSys = sel_ctrl(app);
    } else if (
    // ゲーム終了確認

      (app.joyCnt & 192) != 0) {
      // Toggles the answer: 1 becomes (1+1)&1 = 0, and 0 becomes 1.
      app.selAsk = (app.selAsk + 1) & 1;
      snd_req_sub(app, KEY_DIR_7, 1);
    }

  } else {// エフェクト表示中

        disp_efe_ctrl(app);
    // Bit 128 marks the end of the effect. If selEqu is 1, it is only cleared. Otherwise any
    // pending btl_shouhi_agp_num is added to kakin_hensu[0] and saved, the count is zeroed, then
    // every menu is removed and gamPha is set to 5.
    if ((app.efe_draw_flg & 128) != (0)) {
      app.efe_draw_flg = 0;
      if (app.selEqu == 1) {
        app.selEqu = 0;
      } else {
        if (app.btl_jump != 0 && app.btl_shouhi_agp_num != 0) {
          sint_add(app, app.kakin_hensu, 0, app.btl_shouhi_agp_num);
          data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
          kakin_point_update(app);
          app.btl_shouhi_agp_num = 0;
        }
        kill_menu_ret_all(app);
        app.gamPha = 5;
      }
    }

  }

}
// ----------------------------------------------------------------
void menu_sys_draw(GameLib app) {
  if (app.genCnt == 0) {
    window_draw(app, 736, 142, 220, 312, 128, 3, 100);
    fillRectRGB(262, 171, 435, 244, int.MinValue, 0, 1);// 上のウェンド上のフェード

    __setColor(app, 16777215);// 文字の塗り(白)

    setHutiColor(app, 0);

    for (int i = 0; i < 3; i++) {
      if (japan) {
        // Each entry has three description lines at index (selSys+KEY_DIR_SC_UP)*3+i.
        drawString_sub(app, menu_setumei_tbl[(app.selSys + KEY_DIR_SC_UP) * 3 + i], 480, 250 + i * KEY_DIR_22, 9);
      } else {
        drawString_sub(app, e_menu_setumei_tbl[(app.selSys + KEY_DIR_SC_UP) * 3 + i], 480, 250 + i * KEY_DIR_22, 9);
      }
    }
    // ボタン

    for (int i = 0; i < 5; i++) {
      int alpha;
      int x, y;
      // Two-column grid: i=3 gives y=154+1*104=258 and x=753+1*110=863, and i=4 starts a third row
      // at (753,362).
      y = 154 + (i / 2) * 104;
      x = 753 + (i % 2) * 110;
      alpha = 100;
      if (i == app.selSys) {
        alpha = icade_col_par_get();
      }
      if ((i == 1 && app.ttlDsp == 0) || (i == 0 && app.scr_hensu[261] != 0)) {
        // Disabled buttons have their alpha scaled to KEY_DIR_ANA_ALL percent.
        alpha = alpha * KEY_DIR_ANA_ALL / 100;
      }

      int idx = 14 + i;
      if (app.dialogFlg != 0) {
        idx = 0;
      }

      draw_menu_icon_button(app, fld_menu_idx_tbl[KEY_DIR_SC_UP + i], x, y, 100, idx, 100, alpha, 0, 0, 0, 0);
    }
  } else {
    if (japan) {
      // The quit dialog uses entry 4 of the question and answer tables, with selAsk highlighted.
      sel_window_draw(app, 8, 205, menu_sel_str_tbl[4], menu_sel_ans_str_tbl[4], 2, app.selAsk, 14, 0);
    } else {
      sel_window_draw(app, 8, 205, e_menu_sel_str_tbl[4], e_menu_sel_ans_str_tbl[4], 2, app.selAsk, 14, 0);
    }
  }
  if ((app.efe_draw_flg) != (0)) {
    efe_draw(app);

  }

}
// ----------------------------------------------------------------
void menu_sys_ret(GameLib app) {
  // Uses the same effect and dialog guards as menu_senryaku_ret. Unlike that method, kill_menu
  // runs on both paths.
  if ((app.efe_draw_flg) != (0)) {
    menu_ret_snd_cancel_flg = 1;
    return;
  }
  if (app.genCnt != 0) {
    app.genCnt = 0;
    return;
  }
  if (app.btl_jump == 0) {
    app.sftKeyChg2 = 0;
    sel_ctrl_sub_init(app, 2, app.selMnu, KEY_DIR_SC_UP, 4, 1);
    app.selSys = 0;
    app.selGrp = 0;
    app.selOpt = 0;
  } else {
    app.btl_jump = 0;
    app.sftKeyChg = 0;
    app.sftKeyChg2 = 6;
    sel_ctrl_sub_init(app, 2, app.selBtlBk, 8, 4, 1);
    app.ply_stat_draw_flg = 1;
    app.sync_time = 80;
    app.ply_stat_draw_flg = 2;
    shared_data.key_spr_not_draw = 1;
    shared_data.sys_window_flg |= KEY_DIR_18;
    menu_bup_sub_img_del(app);
  }
  if (japan) {
    app.menu_title = "MENU";
  } else {
    app.menu_title = "Menu";
  }
  kill_menu();
}
// 課金ショップ

void menu_kakin_init(GameLib app) {
  // selSys is kept in selOptSta so it can be restored when the shop closes.
  app.selOptSta = app.selSys;
  app.selGrp = 0;
  app.selSys = 0;
  app.itemIdx = 0;
  app.itemIdxSta = 0;
  app.sftKeyChg = 4;
  app.sftKeyChg2 = 0;
  app.player_max = (sbyte) player_num_get(app);
  kakin_sel_ctrl_init(app, 0);
  app.kakin_shop_flg = 1;
  // Bit 67108864 of cptDrw is set here and again on every draw call.
  app.cptDrw |= (67108864);
  add_menu(new Delegate(this.menu_kakin_ctrl), new Delegate(this.menu_kakin_draw), new Delegate(this.menu_kakin_ret));
  analytics_send_idx(app, 59, 1);
  app.selEqu = 0;
  // Online Shop
  if (japan) {
    app.menu_title = "課金ショップ";
  } else {
    app.menu_title = "Online Shop";
  }
  app.sub_cock_draw_cancel_flg = 1;
}
void menu_kakin_ctrl(GameLib app) {
  kakin_chk_ctrl(app);
}
void menu_kakin_draw(GameLib app) {
  app.cptDrw |= (67108864);
}
void menu_kakin_ret(GameLib app) {
  // kakin_chk_ctrl also runs on back. The shop closes only once kakin_shop_flg reaches 99;
  // otherwise the press is absorbed.
  kakin_chk_ctrl(app);
  menu_ret_snd_cancel_flg = 1;
  if (app.kakin_shop_flg == 99) {
    app.selOpt = 1;
    app.kakin_shop_flg = 0;
    app.selSys = app.selOptSta;
    sel_ctrl_sub_init(app, 2, app.selMnu, KEY_DIR_SC_UP, 4, 1);
    app.sub_cock_draw_cancel_flg = 0;
    kill_menu();
  }
}
// 勇者ステータス表示

void menu_brave_init(GameLib app) {
  app.sftKeyChg = 3;
  app.sftKeyChg2 = 0;
  app.show_chr_sel = 1;
  app.show_chr = 0;
  app.selGrp = 0;
  app.selOpt = 0;
  app.selPos = 1;
  app.selSys = 1;
  app.selUse = 0;
  app.selOptSta = 0;
  app.itemIdx = 0;
  app.itemIdxSta = 0;
  app.have_item_list_max = 0;
  // The skill list is built for the character in scr_hensu[269 + show_chr], which is 269 for
  // show_chr 0.
  use_skill_list_set(app, 0, app.scr_hensu[269 + app.show_chr], 7);
  app.menu_pos_add_x = 0;
  app.menu_pos_spd_x = 0;
  // A value of -1 in the flick fields means no jump is pending.
  app.menu_flick_jump_idx = -1;
  app.menu_flick_jump_csr = -1;
  page_window_touch_init(app);
  add_menu(new Delegate(this.menu_brave_ctrl), new Delegate(this.menu_brave_draw), new Delegate(this.menu_brave_ret));
}
}
