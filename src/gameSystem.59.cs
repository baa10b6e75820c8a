/*
 * Draws and drives the monster encyclopedia screen, and provides two list widgets (a grid list and
 * a wrapping drum-roll list) with their input handlers. menu_zukan_draw reads the selected entry
 * through app.itemIdx, app.have_item_list and app.monster_dat_tbl[0]. It renders a model from
 * object slot 8, a stats and drops header, the drum-roll list of entries, and two option buttons.
 * zukan_mon_img_get and zukan_mon_img_del load and free that model slot and texture slot 108 +
 * idx. menu_zukan_map_init pushes a menu that reuses the same draw routine, and menu_zukan_map_ret
 * clears app.zukan_jump_flg. Each list draw routine shares its scroll start, passed by ref, and
 * its drag state with the matching ctrl routine.
 */
using UnityEngine;
using System;

public partial class gameSystem {

 /// <summary>
 /// Let v = have_item_list[itemIdx]. If v &gt; -1 and the bit tested below is set, full stats are
 /// shown. If v is -1, or v &gt; -1 with the bit clear, the stats are replaced by dashes. If v &lt;
 /// -1, neither the number nor the stat rows are drawn. The model is drawn for any v &gt; -1, so an
 /// entry whose stats are dashed can still show its model.
 /// </summary>
 void menu_zukan_draw(GameLib app)
 {
  int a, s, w, d, f, i;
  string str= string.Empty;
  // Labels for the two side buttons, indexed by the loop counter d further down; titleZ_e holds
  // the non-Japanese texts.
  string[] titleZ = {
   "出現エリア"
   ,"検索頭出し" };
  string[] titleZ_e = {
   "Location"
   ,"Search" };
  __setColor(app,16777215);
  if(app.have_item_list[app.itemIdx] > -1) {
   // While genCnt is nonzero, the model is not drawn and the loading text is shown instead;
   // menu_zukan_map_ctrl counts genCnt down from 3.
   if(app.genCnt == 0) {
    // A group value of 3 takes a 2D request path instead of the 3D camera pass over the full
    // 960x640 area.
    if(app.now_monster_group_tbl[0] != 3) {
     draw3d_start(0 ,0 ,960 ,640);
     draw3d_camera2(_cam ,_rot ,app._up ,field_of_view);
     if(GSYS.cobj_data_obj[(int)(8)] != null) {
      g3d_req(GSYS.cobj_data_obj[(int)(8)]);
     }
     draw3d_end();
    }
    else {
     // Pending requests are flushed before the region changes, so earlier draws keep the old
     // region. The region is 948x628 at (6,6), shifted by the screen offsets, with its center at
     // half size (474,314).
     req_flush((int)(1));
     g2d_req_init(layer_zoom[cam_layer] ,(float)((int)(6+screen_ofx)) ,(float)((int)(6-screen_ofy)) ,(float)((int)(948)) ,(float)(628) ,(float)(474) ,(float)(314));
     if(GSYS.cobj_data_obj[(int)(8)] != null) {
      g3d_req(GSYS.cobj_data_obj[(int)(8)]);
     }
     // The second flush submits the model inside that region; the re-init then restores the
     // default region for everything drawn after it.
     req_flush((int)(1));
     g2d_req_init(layer_zoom[cam_layer]);
    }
   }
   else {
    __setColor(app,16777215);
    drawStringCenter((string)("Now Loading...") ,(int)(480) ,(int)(320));
   }
  }
  window_draw(app ,(int)(6) ,(int)(8) ,(int)(948) ,(int)(138) ,(int)(4) ,(int)(1) ,(int)(100));
  __setColor(app,16777215);
  setShadowColor(app ,(int)(0));
  if(app.have_item_list[app.itemIdx] >= -1) {
   if(japan) {
    drawString_sub(app ,(string)("Ｎｏ．") ,(int)((int)(KEY_DIR_8)) ,(int)((int)(KEY_DIR_6)) ,(int)(8));
   }
   else {
    drawString_sub(app ,(string)("No. ") ,(int)((int)(KEY_DIR_8)) ,(int)((int)(KEY_DIR_6)) ,(int)(8));
   }
   // zukan_no_get turns the flat list index into the displayed number, printed as 3 digits.
   draw_kazu_str_sub(app ,zukan_no_get(app ,app.itemIdx) ,(int)(3) ,(int)(118) ,(int)((int)(KEY_DIR_6)) ,(int)(1) ,(int)(8) ,(int)((int)(KEY_DIR_2)));
  }
  // Full stats need the bit at index v << 1 read by byte_bit_get (v = 5 tests index 10).
  if(app.have_item_list[app.itemIdx] > -1 && byte_bit_get(app ,app.scr_flg ,(int)(1331) ,(int)(100) ,(int)(app.have_item_list[app.itemIdx] << 1)) != 0) {
   // HP starts from field 6 of the monster record. It is multiplied by 100 when v is below
   // KEY_DIR_16, and by 10 when bit 1 of field KEY_DIR_7 is set.
   i= (int)(app.monster_dat_tbl[0][6]);
   if(app.have_item_list[app.itemIdx]<(int)(KEY_DIR_16)) {
    i *= (int)(100);
   }
   if((app.monster_dat_tbl[0][(int)(KEY_DIR_7)]&1) != 0) {
    i *= (int)(10);
   }
   {
    // scr_flg[140] must be 0..3 to index this table. hpRate ends up equal to the table value, so
    // with base HP 7 and scr_flg[140] = 2 the result is 7*150/100 = 10 after integer truncation.
    int[] hpRateTbl= {60,100,150,200};
    int hpRate= 100;
    hpRate= (int)(hpRate*hpRateTbl[(int)(app.scr_flg[140])]/100);
    i= (int)(i*hpRate/100);
   }
   if(japan) {
    str= string.Format((string)("属性：{0}") ,(object)(zukan_zoku_name_tbl[(int)(app.monster_dat_tbl[0][(int)(KEY_DIR_SC_DN)])]));
   }
   else {
    str= string.Format((string)("ELM: {0}") ,(object)(e_zukan_zoku_name_tbl[(int)(app.monster_dat_tbl[0][(int)(KEY_DIR_SC_DN)])]));
   }
   drawString_sub(app ,str ,(int)(153) ,(int)((int)(KEY_DIR_6)) ,(int)(8));
   if(japan) {
    drawString_sub(app ,(string)("ＨＰ") ,(int)(294) ,(int)((int)(KEY_DIR_6)) ,(int)(8));
   }
   else {
    drawString_sub(app ,(string)("HP:") ,(int)(294) ,(int)((int)(KEY_DIR_6)) ,(int)(8));
   }
   // A computed HP of zero is shown as the infinity sign rather than a number.
   if(i == 0) {
    drawString_sub(app ,(string)("∞") ,(int)(439) ,(int)((int)(KEY_DIR_6)) ,(int)(8));
   }
   else {
    draw_kazu_str_sub(app ,i ,(int)(1) ,(int)(439) ,(int)((int)(KEY_DIR_6)) ,(int)(1) ,(int)(8) ,(int)((int)(KEY_DIR_2)));
   }
   // s collects EXP from field 14 and w collects gold from field KEY_DIR_1. Bit 2048 of field
   // KEY_DIR_7 scales both by 10.
   s= w= 0;
   if((app.monster_dat_tbl[0][(int)(KEY_DIR_7)]&2048) != 0) {
    s= (int)((int)((int)((int)((int)((int)(app.monster_dat_tbl[0][(int)(14)]) * ((int)(100)))/100)) * ((int)(10))));
    w += (int)((int)((int)((int)((int)((int)(app.monster_dat_tbl[0][(int)(KEY_DIR_1)]) * ((int)(100)))/100)) * ((int)(10))));
   }
   else {
    s= (int)((int)((int)((int)(app.monster_dat_tbl[0][(int)(14)]) * ((int)(100)))/100));
    w += (int)((int)((int)((int)(app.monster_dat_tbl[0][(int)(KEY_DIR_1)]) * ((int)(100)))/100));
   }
   // Same setting as the HP table, but only values 2 and 3 change EXP and gold: 2 applies 150%
   // with truncation (33 becomes 49) and 3 doubles them. Values 0 and 1 leave EXP and gold as they
   // are, even though HP uses 60% or 100% for them.
   if(app.scr_flg[140] == 2) {
    s= (int)((int)((int)((int)((int)((int)(s) * ((int)(150)))/100))));
    w= (int)((int)((int)((int)((int)((int)(w) * ((int)(150)))/100))));
   }
   else if(app.scr_flg[140] == 3) {
    s= (int)((int)((int)(s) + ((int)(s))));
    w= (int)((int)((int)(w) + ((int)(w))));
   }
   if(japan) {
    drawString_sub(app ,(string)("ＥＸＰ") ,(int)(484) ,(int)((int)(KEY_DIR_6)) ,(int)(8));
    draw_kazu_str_sub(app ,s ,(int)(1) ,(int)(646) ,(int)((int)(KEY_DIR_6)) ,(int)(1) ,(int)(8) ,(int)((int)(KEY_DIR_2)));
    drawString_sub(app ,(string)("ＧＯＬＤ") ,(int)(688) ,(int)((int)(KEY_DIR_6)) ,(int)(8));
    draw_kazu_str_sub(app ,w ,(int)(1) ,(int)(884) ,(int)((int)(KEY_DIR_6)) ,(int)(1) ,(int)(8) ,(int)((int)(KEY_DIR_2)));
   }
   else {
    drawString_sub(app ,(string)("EXP:") ,(int)(484) ,(int)((int)(KEY_DIR_6)) ,(int)(8));
    draw_kazu_str_sub(app ,s ,(int)(1) ,(int)(646) ,(int)((int)(KEY_DIR_6)) ,(int)(1) ,(int)(8) ,(int)((int)(KEY_DIR_2)));
    drawString_sub(app ,(string)("Gold:") ,(int)(688) ,(int)((int)(KEY_DIR_6)) ,(int)(8));
    draw_kazu_str_sub(app ,w ,(int)(1) ,(int)(884) ,(int)((int)(KEY_DIR_6)) ,(int)(1) ,(int)(8) ,(int)((int)(KEY_DIR_2)));
   }
   // Three drop rows sit at y KEY_DIR_MOVE, 81 and 113: labels at x 215, separator at 486, and
   // icon at 500 with the name at 534.
   if(japan) {
    drawString_sub(app ,(string)("ドロップアイテム") ,(int)(215) ,(int)((int)(KEY_DIR_MOVE)) ,(int)(8));
    drawString_sub(app ,(string)("：") ,(int)(486) ,(int)((int)(KEY_DIR_MOVE)) ,(int)(8));
   }
   else {
    drawString_sub(app ,(string)("Drop item:") ,(int)(215) ,(int)((int)(KEY_DIR_MOVE)) ,(int)(8));
    drawString_sub(app ,(string)(" ") ,(int)(486) ,(int)((int)(KEY_DIR_MOVE)) ,(int)(8));
   }
   // A drop field of -1 means no item and prints the none text. Any other value indexes both
   // get_item_icon and the item name tables.
   if(app.monster_dat_tbl[0][(int)(KEY_DIR_2)] == -1) {
    if(japan) {
     drawString_sub(app ,(string)("なし") ,(int)(534) ,(int)((int)(KEY_DIR_MOVE)) ,(int)(8));
    }
    else {
     drawString_sub(app ,(string)("None") ,(int)(534) ,(int)((int)(KEY_DIR_MOVE)) ,(int)(8));
    }
   }
   else {
    draw_ptn_sub(app ,get_item_icon((int)app.monster_dat_tbl[0][(int)(KEY_DIR_2)]) ,(int)(500) ,(int)((int)(KEY_DIR_MENU)) ,(int)((int)(KEY_DIR_31)) ,(int)((int)(KEY_DIR_31)) ,(int)(0));
    if(japan) {
     drawString_sub(app ,(string)(item_nam_tbl[(int)(app.monster_dat_tbl[0][(int)(KEY_DIR_2)])]) ,(int)(534) ,(int)((int)(KEY_DIR_MOVE)) ,(int)(8));
    }
    else {
     drawString_sub(app ,(string)(e_item_nam_tbl[(int)(app.monster_dat_tbl[0][(int)(KEY_DIR_2)])]) ,(int)(534) ,(int)((int)(KEY_DIR_MOVE)) ,(int)(8));
    }
   }
   // Rare and super rare drops come from fields KEY_DIR_3 and KEY_DIR_4. Japanese mode reads
   // item_nam_tbl and the other mode reads e_item_nam_tbl.
   if(japan) {
    drawString_sub(app ,(string)("レアドロップアイテム") ,(int)(215) ,(int)(81) ,(int)(8));
    drawString_sub(app ,(string)("：") ,(int)(486) ,(int)(81) ,(int)(8));
    if(app.monster_dat_tbl[0][(int)(KEY_DIR_3)] == -1) {
     drawString_sub(app ,(string)("なし") ,(int)(534) ,(int)(81) ,(int)(8));
    }
    else {
     draw_ptn_sub(app ,get_item_icon((int)app.monster_dat_tbl[0][(int)(KEY_DIR_3)]) ,(int)(500) ,(int)(78) ,(int)((int)(KEY_DIR_31)) ,(int)((int)(KEY_DIR_31)) ,(int)(0));
     drawString_sub(app ,(string)(item_nam_tbl[(int)(app.monster_dat_tbl[0][(int)(KEY_DIR_3)])]) ,(int)(534) ,(int)(81) ,(int)(8));
    }
    drawString_sub(app ,(string)("激レアドロップアイテム") ,(int)(215) ,(int)(113) ,(int)(8));
    drawString_sub(app ,(string)("：") ,(int)(486) ,(int)(113) ,(int)(8));
    if(app.monster_dat_tbl[0][(int)(KEY_DIR_4)] == -1) {
     drawString_sub(app ,(string)("なし") ,(int)(534) ,(int)(113) ,(int)(8));
    }
    else {
     draw_ptn_sub(app ,get_item_icon((int)app.monster_dat_tbl[0][(int)(KEY_DIR_4)]) ,(int)(500) ,(int)(110) ,(int)((int)(KEY_DIR_31)) ,(int)((int)(KEY_DIR_31)) ,(int)(0));
     drawString_sub(app ,(string)(item_nam_tbl[(int)(app.monster_dat_tbl[0][(int)(KEY_DIR_4)])]) ,(int)(534) ,(int)(113) ,(int)(8));
    }
   }
   else {
    drawString_sub(app ,(string)("Rare drop item:") ,(int)(215) ,(int)(81) ,(int)(8));
    drawString_sub(app ,(string)(" ") ,(int)(486) ,(int)(81) ,(int)(8));
    if(app.monster_dat_tbl[0][(int)(KEY_DIR_3)] == -1) {
     drawString_sub(app ,(string)("None") ,(int)(534) ,(int)(81) ,(int)(8));
    }
    else {
     draw_ptn_sub(app ,get_item_icon((int)app.monster_dat_tbl[0][(int)(KEY_DIR_3)]) ,(int)(500) ,(int)(78) ,(int)((int)(KEY_DIR_31)) ,(int)((int)(KEY_DIR_31)) ,(int)(0));
     drawString_sub(app ,(string)(e_item_nam_tbl[(int)(app.monster_dat_tbl[0][(int)(KEY_DIR_3)])]) ,(int)(534) ,(int)(81) ,(int)(8));
    }
    drawString_sub(app ,(string)("Super rare drop item:") ,(int)(215) ,(int)(113) ,(int)(8));
    drawString_sub(app ,(string)(" ") ,(int)(486) ,(int)(113) ,(int)(8));
    if(app.monster_dat_tbl[0][(int)(KEY_DIR_4)] == -1) {
     drawString_sub(app ,(string)("None") ,(int)(534) ,(int)(113) ,(int)(8));
    }
    else {
     draw_ptn_sub(app ,get_item_icon((int)app.monster_dat_tbl[0][(int)(KEY_DIR_4)]) ,(int)(500) ,(int)(110) ,(int)((int)(KEY_DIR_31)) ,(int)((int)(KEY_DIR_31)) ,(int)(0));
     drawString_sub(app ,(string)(e_item_nam_tbl[(int)(app.monster_dat_tbl[0][(int)(KEY_DIR_4)])]) ,(int)(534) ,(int)(113) ,(int)(8));
    }
   }
  }
  else if(app.have_item_list[app.itemIdx] >= -1) {
   // Entry is listed, but the seen bit is clear or v is -1. Labels stay in place and every value
   // is replaced by a dash run from minus_draw_str.
   if(japan) {
    drawString_sub(app ,(string)("属性：－") ,(int)(153) ,(int)((int)(KEY_DIR_6)) ,(int)(8));
    drawString_sub(app ,(string)("ＨＰ") ,(int)(294) ,(int)((int)(KEY_DIR_6)) ,(int)(8));
    minus_draw_str(app ,(int)(439) ,(int)((int)(KEY_DIR_6)) ,(int)(5) ,(int)(1) ,(int)(8) ,(int)((int)(KEY_DIR_2)));
    drawString_sub(app ,(string)("ＥＸＰ") ,(int)(484) ,(int)((int)(KEY_DIR_6)) ,(int)(8));
    minus_draw_str(app ,(int)(646) ,(int)((int)(KEY_DIR_6)) ,(int)(5) ,(int)(1) ,(int)(8) ,(int)((int)(KEY_DIR_2)));
    drawString_sub(app ,(string)("ＧＯＬＤ") ,(int)(688) ,(int)((int)(KEY_DIR_6)) ,(int)(8));
    minus_draw_str(app ,(int)(884) ,(int)((int)(KEY_DIR_6)) ,(int)(5) ,(int)(1) ,(int)(8) ,(int)((int)(KEY_DIR_2)));
   }
   else {
    drawString_sub(app ,(string)("ELM: －") ,(int)(153) ,(int)((int)(KEY_DIR_6)) ,(int)(8));
    drawString_sub(app ,(string)("HP:") ,(int)(294) ,(int)((int)(KEY_DIR_6)) ,(int)(8));
    minus_draw_str(app ,(int)(439) ,(int)((int)(KEY_DIR_6)) ,(int)(5) ,(int)(1) ,(int)(8) ,(int)((int)(KEY_DIR_2)));
    drawString_sub(app ,(string)("EXP:") ,(int)(484) ,(int)((int)(KEY_DIR_6)) ,(int)(8));
    minus_draw_str(app ,(int)(646) ,(int)((int)(KEY_DIR_6)) ,(int)(5) ,(int)(1) ,(int)(8) ,(int)((int)(KEY_DIR_2)));
    drawString_sub(app ,(string)("Gold:") ,(int)(688) ,(int)((int)(KEY_DIR_6)) ,(int)(8));
    minus_draw_str(app ,(int)(884) ,(int)((int)(KEY_DIR_6)) ,(int)(5) ,(int)(1) ,(int)(8) ,(int)((int)(KEY_DIR_2)));
   }
   if(japan) {
    // Drop rows keep the same positions as the full view so the layout does not shift between the
    // two states.
    drawString_sub(app ,(string)("ドロップアイテム") ,(int)(215) ,(int)((int)(KEY_DIR_MOVE)) ,(int)(8));
    drawString_sub(app ,(string)("：") ,(int)(486) ,(int)((int)(KEY_DIR_MOVE)) ,(int)(8));
    drawString_sub(app ,(string)("－－－－－－－－") ,(int)(534) ,(int)((int)(KEY_DIR_MOVE)) ,(int)(8));
    drawString_sub(app ,(string)("レアドロップアイテム") ,(int)(215) ,(int)(81) ,(int)(8));
    drawString_sub(app ,(string)("：") ,(int)(486) ,(int)(81) ,(int)(8));
    drawString_sub(app ,(string)("－－－－－－－－") ,(int)(534) ,(int)(81) ,(int)(8));
    drawString_sub(app ,(string)("激レアドロップアイテム") ,(int)(215) ,(int)(113) ,(int)(8));
    drawString_sub(app ,(string)("：") ,(int)(486) ,(int)(113) ,(int)(8));
    drawString_sub(app ,(string)("－－－－－－－－") ,(int)(534) ,(int)(113) ,(int)(8));
   }
   else {
    drawString_sub(app ,(string)("Drop item:") ,(int)(215) ,(int)((int)(KEY_DIR_MOVE)) ,(int)(8));
    drawString_sub(app ,(string)(" ") ,(int)(486) ,(int)((int)(KEY_DIR_MOVE)) ,(int)(8));
    drawString_sub(app ,(string)("---") ,(int)(534) ,(int)((int)(KEY_DIR_MOVE)) ,(int)(8));
    drawString_sub(app ,(string)("Rare drop item:") ,(int)(215) ,(int)(81) ,(int)(8));
    drawString_sub(app ,(string)(" ") ,(int)(486) ,(int)(81) ,(int)(8));
    drawString_sub(app ,(string)("---") ,(int)(534) ,(int)(81) ,(int)(8));
    drawString_sub(app ,(string)("Super rare drop item:") ,(int)(215) ,(int)(113) ,(int)(8));
    drawString_sub(app ,(string)(" ") ,(int)(486) ,(int)(113) ,(int)(8));
    drawString_sub(app ,(string)("---") ,(int)(534) ,(int)(113) ,(int)(8));
   }
  }
  // Sets up drum 0 and draws it with draw_type 5, which prints entry names, an unknown marker for
  // -1 and bracketed headings for -2 or lower. itemIdxSta is passed by ref, so scrolling in the
  // drum updates it.
  dram_area_set((int)(0) ,(int)(14) ,(int)(210) ,(int)(14) ,(int)(160) ,(int)(300) ,(int)(362));
  dram_roll_item_draw(app ,(int)(0) ,(int)(14) ,(int)(210) ,ref app.itemIdxSta ,(int)(1) ,(int)(5));
  // Two buttons, 180x70 at x 766 and y 240 + 130*d (240 and 370), with labels centered at x 856
  // and y 264 + 130*d.
  for(d= 0 ; d < 2 ; d++) {
   f= (int)((int)(8));
   a= (int)(0);
   i= (int)(100);
   __setColor(app,16777215);
   setShadowColor(app ,(int)(0));
   // A button is highlighted when a group other than 0 is active, d equals selAsk and
   // sys_save[KEY_DIR_17] is nonzero. Flag 16384 is added only while the map is not shown. The d <
   // 2 test is always true inside this loop.
   if(d < 2 && app.selGrp != (int)(0) && d == app.selAsk && app.sys_save[(int)(KEY_DIR_17)] != (int)(0)) {
    if(app.zukan_jump_flg == 0) {
     f |= 16384;
    }
    a= (int)((int)(4));
    __setColor(app,16776960);
   }
   // Button 0 is dimmed, with its alpha set to KEY_DIR_ANA_ALL, when the entry is not known (v <
   // 0) or field 5 of the record is -1.
   if(d == 0) {
    if(app.have_item_list[app.itemIdx] < 0 || app.monster_dat_tbl[0][(int)(5)] == -1) {
     __setColor(app,9737364);
     i= (int)((int)(KEY_DIR_ANA_ALL));
    }
   }
   // The last argument is 14 + d (14 or 15) while no map is shown, and 0 while app.zukan_jump_flg
   // is set.
   draw_win_cur_area(app ,(int)(766) ,(int)((int)(240) + ((int)(130) * ((int)(d)))) ,(int)(180) ,(int)(70) ,(int)((int)(f)) ,(int)((int)(a)) ,(int)((int)(i)) ,(long)((app.zukan_jump_flg == 0 ? (14 + d) : 0)));
   if(japan) {
    drawString_sub(app ,(string)(titleZ[d]) ,(int)(856) ,(int)((int)((int)(264) + ((int)((int)((int)((int)(130))) * ((int)(d)))))) ,(int)(9));
   }
   else {
    drawString_sub(app ,(string)(titleZ_e[d]) ,(int)(856) ,(int)((int)((int)(264) + ((int)((int)((int)((int)(130))) * ((int)(d)))))) ,(int)(9));
   }
  }
  // The map is drawn last, so it covers everything above.
  if(app.zukan_jump_flg != 0) {
   world_map_show(app);
  }
 }
 
 /// <summary>
 /// If efe_draw_flg is zero, the menu closes: counters reset, model slot 0 (object 8, texture 108)
 /// is freed, selection is re-initialised and the menu is popped. Otherwise it only sets
 /// menu_ret_snd_cancel_flg and stays open.
 /// </summary>
 void menu_zukan_ret(GameLib app) {
  if(app.efe_draw_flg == 0) {
   app.genCnt= 0;
   app.sftKeyChg2= 0;
   app.sub_cock_draw_cancel_flg= 0;
   zukan_mon_img_del(app ,(int)(0));
   sel_ctrl_sub_init(app ,(int)(2) ,(int)(app.selMnu) ,(int)(KEY_DIR_SC_UP) ,(int)(4) ,(int)(1));
   kill_menu();
  }
  else {
   menu_ret_snd_cancel_flg= 1;
  }
 }
 
 /// <summary>
 /// Scans the table for the first value greater than idx and returns idx - (i - 1). With {0, 11,
 /// 25} and idx 13, i = 2 and the result is 12. If no value exceeds idx, i equals the table length.
 /// </summary>
 int zukan_no_get(GameLib app ,int idx) {
  int i;
  if(japan) {
   for(i= 0 ; i < mon_zukan_atama_tbl.Length ; i++) {
    if(mon_zukan_atama_tbl[i] > idx) {
     break;
    }
   }
  }
  else {
   for(i= 0 ; i < e_mon_zukan_atama_tbl.Length ; i++) {
    if(e_mon_zukan_atama_tbl[i] > idx) {
     break;
    }
   }
  }
  return idx -(i-1);
 }
 
 /// <summary>
 /// img_no packs two bytes: its low byte and the next byte go as separate arguments, so 515 gives 3
 /// and 2. A negative img_no sends -1 as the first part. The post scale is applied only if object
 /// slot 8 + idx was loaded.
 /// </summary>
 void zukan_mon_img_get(GameLib app ,int img_no ,int idx ,float scalex ,float scaley ,float scalez) {
  btl_mon_fbx_road(app ,(int)((int)((int)(img_no)) >= 0 ? (int)((int)((int)((int)((int)((int)(img_no)) & 255)))) : (int)(-1)) ,(int)((int)((int)((int)((int)((int)((int)(img_no)) >> 8)) & 255))) ,(int)(idx) ,(int)((int)(-2)));
  if(GSYS.cobj_data_obj[(int)(8 +idx)] != null) {
   M_postScale(8 +idx ,scalex ,scaley ,scalez);
  }
 }
 
 /// <summary>
 /// Uses the same slot offsets as zukan_mon_img_get: object 8 + idx and texture 108 + idx.
 /// </summary>
 void zukan_mon_img_del(GameLib app ,int idx) {
  deleteGameObjectRec((int)(8 +idx));
  deleteTexRec((int)(108 +idx));
  keep_read_tex_name_reset();
 }
 
 /// <summary>
 /// Reuses menu_zukan_draw as the draw routine. Setting genCnt to 3 makes it show the loading text
 /// until menu_zukan_map_ctrl has counted down.
 /// </summary>
 void menu_zukan_map_init(GameLib app) {
  world_map_show_init(app);
  app.genCnt= (int)(3);
  app.genFlg= (int)(0);
  app.selOpt= (int)(0);
  app.not_flip_cnt= (int)(1);
  add_menu(new Delegate(menu_zukan_map_ctrl) ,new Delegate(this.menu_zukan_draw) ,new Delegate(menu_zukan_map_ret));
 }
 
 void menu_zukan_map_ctrl(GameLib app) {
  if(app.genCnt != 0) {
   app.genCnt--;
  }
 }
 
 /// <summary>
 /// Frees image 1 and clears app.zukan_jump_flg before popping, so the zukan draw stops drawing the
 /// world map.
 /// </summary>
 void menu_zukan_map_ret(GameLib app) {
  image_delete(app ,(int)(1));
  app.zukan_jump_flg= (int)(0);
  kill_menu();
 }
 
 /// <summary>
 /// Draws draw_dip_max cells in a grid of x_line columns, starting at list entry draw_idx_sta.
 /// Cells at or past list_max are drawn as empty frames. With draw_type 0, each entry reads three
 /// strings at list[n]*3 + 0, 1 and 2.
 /// </summary>
 void item_list_draw(GameLib app ,int x ,int y ,int wh ,int ht ,int xwh ,int wht ,short[] list ,string[] draw_str_tbl ,
  ref int draw_idx_sta , int draw_dip_max , int list_max ,int x_line , int now_sel , int stop_sel ,int draw_type ,int sys_key_st) {
  int ii ,jj;
  int n= 0;
  int gpy;
  int kd= 1;
  int sx= 0;
  int aa = 0;
  int basex ,ex ,basey ,ey;
  basex = ex = x;
  basey = ey = y;
  sx = draw_dip_max;
  gpy = drag_button_draw_ctrl((int)(0) ,ref x ,ref y ,ref draw_idx_sta);
  // While a drag is active, the highlight is suppressed (kd = 0), and one extra row of cells is
  // drawn if entries remain after the window, so a partly scrolled row is filled.
  if(gpy != 0) {
   if(draw_idx_sta < list_max - draw_dip_max) {
    draw_dip_max += x_line;
   }
   kd= 0;
  }
  // The clip region is xwh*x_line wide, or wh*x_line when xwh is 0. It is wht*sx/x_line - (wht -
  // ht) high: wht 80, sx 6, x_line 2 and ht 70 give 230. Cell coordinates are then made relative
  // to it.
  if(app.list_camera_cancel == 0) {
   ii = xwh;
   if(xwh == 0) {
    ii= (int)(wh);
   }
   req_flush((int)(1));
   g2d_req_init(layer_zoom[cam_layer] ,(float)((int)(ex+screen_ofx)) ,(float)((int)(ey-screen_ofy)) ,(float)((int)((int)((int)(ii) * ((int)(x_line))))) ,(float)((int)((int)((int)(wht) * ((int)(sx)))/((int)(x_line))-((int)((int)(wht) - ((int)(ht)))))) ,(float)((int)((int)(ii) * ((int)(x_line))/2)) ,(float)((int)((int)((int)(wht) * ((int)(sx)))/((int)(x_line))-((int)((int)(wht) - ((int)(ht)))))/2));
   clip_enable_flg= false;
   x -= ex+screen_ofx;
   y -= ey+screen_ofy;
  }
  n= draw_idx_sta;
  for(ii= 0 ; ii < draw_dip_max ; ii++) {
   ex= (int)((int)(x) + (int)((int)(ii) % x_line) * ((int)(xwh)));
   ey= (int)((int)(y) + (int)((int)(ii) / x_line) * ((int)(wht)));
   aa= (int)(100);
   int now= 8;
   int nowii= 0;
   jj= 8;
   __setColor(app,16777215);
   setShadowColor(app ,(int)(0));
   // The selected cell is highlighted only when not dragging and stop_sel is not -2.
   if(n == now_sel && kd != 0 && stop_sel != -2) {
    now |= 16384;
    nowii= (int)(4);
    __setColor(app,16776960);
   }
   // For draw_type 0 with selOptSta set in group 0, a selected cell other than entry 0 keeps frame
   // style 4 but drops flag 16384.
   if(draw_type == 0 && n == now_sel && n != 0 && app.selGrp == 0 && app.selOptSta != (int)(0)) {
    now= (int)(8);
    nowii= (int)((int)(4));
   }
   if(n >= (int)(list_max)) {
    window_draw(app ,(int)(ex) ,(int)(ey) ,(int)(wh) ,(int)(ht) ,(int)(1) ,(int)(4) ,(int)(aa));
   }
   else {
    window_draw(app ,(int)(ex) ,(int)(ey) ,(int)(wh) ,(int)(ht) ,(int)((int)(now)) ,(int)((int)(nowii)) ,(int)(aa));
    // Each real cell registers a touch key with id sys_key_st + ii; a negative sys_key_st skips
    // this step.
    if(sys_key_st >= 0) {
     sys_key_req((int)(sys_key_st + ii) ,ex ,ey ,wh ,ht ,1 ,2);
    }
    if(draw_type == 0) {
     drawString_sub(app ,draw_str_tbl[list[n]*3] ,ex+KEY_DIR_10 ,ey+14 ,jj);
     drawString_sub(app ,draw_str_tbl[list[n]*3 + 2] ,ex+KEY_DIR_10 ,(int)(ey+50) ,jj);
     __setColor(app,16777215);
     drawString_sub(app ,draw_str_tbl[list[n]*3+1] ,ex+KEY_DIR_10 +400 ,ey+14 ,9);
    }
   }
   n++;
  }
  if(app.list_camera_cancel == 0) {
   req_flush((int)(1));
   g2d_req_init(layer_zoom[cam_layer]);
   clip_enable_flg= true;
  }
  // Gradient strips mark more content above when scrolled or dragged, and below when entries
  // remain past the window.
  if(stop_sel != -2) {
   if(draw_idx_sta > 0 || (gpy != 0 && y != 0)) {
    fillRectGradationRGB(basex ,basey-2 ,wh ,50 ,0 ,0 ,100 ,0 ,0);
   }
   if(((int)draw_idx_sta + (int)draw_dip_max) < list_max || (gpy != 0 && y != 0)) {
    fillRectGradationRGB(basex ,basey+ ht*sx-50 +2 ,wh ,50 ,0 ,0 ,0 ,100 ,0);
   }
  }
 }
 
 /// <summary>
 /// Taps are handled first. In sel_mode 0, a tap on a new slot moves the cursor with a sound and a
 /// tap on the current slot confirms by setting the select bit in joyTrg. In other modes, a single
 /// tap moves and confirms at once. The returned value is sel_sta plus the slot.
 /// </summary>
 int item_list_ctrl(GameLib app ,int now_sel ,int sel_sta ,int chk_key_str ,int chk_key_max , int sel_mode) {
  int i ,j;
  j= (int)(drag_button_ctrl((int)(0) ,ref app.itemIdxSta ,ref app.itemIdx ,true));
  if(j != -1) {
   i= (int)((int)(sel_sta) + ((int)(j)));
   if(sel_mode == 0) {
    if(now_sel != i) {
     snd_req_sub(app ,(int)(KEY_DIR_7) ,(int)(1));
     now_sel= (int)(i);
    }
    else {
     app.joyTrg = (long)((app.joyTrg | (long)((int)(_KEY_DIR_SELECT))));
    }
   }
   else {
    now_sel= (int)(i);
    app.joyTrg = (long)((app.joyTrg | (long)((int)(_KEY_DIR_SELECT))));
   }
   return (int)(now_sel);
  }
  // With no tap, the cursor follows app.itemIdx, which drag_button_ctrl may have changed by ref.
  if(now_sel != app.itemIdx) {
   now_sel= (int)(app.itemIdx);
  }
  for(j= 0 ; j < chk_key_max ; j++) {
   // Shortcut keys are key_def_tbl[chk_key_str .. chk_key_str + chk_key_max - 1]. They are ignored
   // while joyCnt has any bit of 1225 set, and the first triggered key wins because of the break.
   if(((long)((app.joyCnt) & 1225L)) == 0L && ((long)((app.joyTrg & key_def_tbl[chk_key_str +j]))) != 0) {
    i= (int)((int)((int)(get_sc_key_idx((long)((app.joyTrg & key_def_tbl[chk_key_str +j])))) - ((int)(chk_key_str))));
    if(now_sel != (int)((int)(sel_sta) + ((int)(i)))) {
     snd_req_sub(app ,(int)(KEY_DIR_7) ,(int)(1));
     now_sel= (int)((int)(sel_sta) + ((int)(i)));
    }
    else {
     app.joyTrg = (long)((app.joyTrg | (long)((int)(_KEY_DIR_SELECT))));
    }
    break;
   }
  }
  return (int)(now_sel);
 }
 
 /// <summary>
 /// Draws a wrapping drum list with DMD rows, plus one extra row while dragging. While the drum is
 /// moving, only the middle row (gp / 2) is drawn. The selection background's alpha is 255*75/100 =
 /// 191, or 255 when sys_save[63] is set.
 /// </summary>
 void dram_roll_item_draw(GameLib app , int drag_id ,int x ,int y ,
  ref int draw_idx_sta , int stop_sel ,int draw_type) {
  setFont(0 ,(int)((int)(KEY_DIR_14)));
  int ii ,jj;
  int n= 0;
  int gp= 0;
  int gpy;
  int kd= 1;
  string cstr;
  int aa = 0;
  int basex , ex , basey , ey;
  int r_icon;
  int r_icy = 75;
  int DMD = drag_btn_gyo[drag_id];
  int fxmax = drag_btn_list_all_num[drag_id];
  int icade_y = 0 , icade_w = 0 , nnade = 0;
  short[] dram_list = dram_roll_list[drag_id];
  string[] dram_str_list = dram_roll_str_list[drag_id];
  short[] dram_icon_list = dram_roll_icon_list[drag_id];
  if(app.sys_save[63] != 0) {
   r_icy= (int)(100);
  }
  if(dram_roll_move_flg[drag_id] == 0) {
   fillRectRGB(x+1 ,y+1 ,(int)(dram_roll_width[drag_id] -2) ,(int)(dram_roll_height[drag_id] -2) ,(int)(win_col_tbl[4][0]) | ((255 * r_icy/100 & 255) << 24) ,0 ,1);
  }
  else {
   fillRectRGB(x+1 ,y + drag_key_area_ofy[drag_id] + drag_btn_select_idx[drag_id] * drag_btn_height[drag_id] +1 ,(int)(dram_roll_width[drag_id] -2) ,(int)(drag_btn_height[drag_id] -2) ,(int)(win_col_tbl[4][0]) | ((255 * r_icy/100 & 255) << 24) ,0 ,1);
  }
  basex= ex= x;
  basey= ey= y;
  gp= (int)(DMD);
  y += (int)((int)(drag_key_area_ofy[drag_id]));
  gpy= dram_button_draw_ctrl(drag_id ,ref x ,ref y ,ref draw_idx_sta);
  if(gpy != 0) {
   gp++;
   kd= 0;
  }
  if(app.list_camera_cancel == 0) {
   req_flush((int)(1));
   g2d_req_init(layer_zoom[cam_layer] ,(float)((int)(ex+screen_ofx)) ,(float)((int)(ey+1-screen_ofy)) ,(float)((int)(dram_roll_width[drag_id])) ,(float)((int)(dram_roll_height[drag_id] -2)) ,(float)((int)(dram_roll_width[drag_id]/2)) ,(float)((int)((int)(dram_roll_height[drag_id] -2))/2));
   clip_enable_flg= false;
   x -= ex+screen_ofx;
   y -= ey+1+screen_ofy;
  }
  n= draw_idx_sta;
  // n wraps modulo fxmax in both directions, so with fxmax 10, 12 becomes 2 and -1 becomes 9.
  // fxmax must be positive for these loops to end.
  for(ii= 0 ; ii < gp ; ii++ , n++) {
   if(dram_roll_move_flg[drag_id] != 0 && ii != (gp /2)) {
    continue;
   }
   ex= x;
   ey= (int)((int)(y) + ((int)((int)(ii) * drag_btn_height[drag_id])));
   if(n >= fxmax) {
    while(n >= fxmax) {
     n -= fxmax;
    }
   }
   else if(n < 0) {
    while(n < 0) {
     n += fxmax;
    }
   }
   aa= 100;
   jj= 9;
   __setColor(app,16777215);
   setShadowColor(app ,(int)(0));
   // A select index of -1 highlights every row; otherwise only the selected row is highlighted.
   if(drag_btn_select_idx[drag_id] == -1 || ii == drag_btn_select_idx[drag_id]) {
    if(kd != 0 && stop_sel != -2) {
     __setColor(app,16776960);
    }
   }
   // draw_type chooses the label. Types 1 and 2 index their strings through dram_list[n], types 3
   // and 5 index dram_str_list by n, and type 4 prints dram_list[n] as a number.
   if(draw_type == 1) {
    if(dram_list[n] == 2 && app.ttlDsp == 0) {
     __setColor(app,9737364);
     aa= (int)((int)(KEY_DIR_ANA_ALL));
    }
    if(japan) {
     drawString_sub(app ,(string)("" + title_str_tbl[(int)(dram_list[n])]) ,(int)((x + (dram_roll_width[drag_id] / 2))) ,(int)(ey + (drag_btn_height[drag_id] / 2) - KEY_DIR_SC_DN) ,jj);
    }
    else {
     drawString_sub(app ,(string)("" + e_title_str_tbl[(int)(dram_list[n])]) ,(int)((x + (dram_roll_width[drag_id] / 2))) ,(int)(ey + (drag_btn_height[drag_id] / 2) - KEY_DIR_SC_DN) ,jj);
    }
   }
   else if(draw_type == 2) {
    if(app.shop_item_list[n] == 1) {
     __setColor(app,9737364);
     aa= (int)((int)(KEY_DIR_ANA_ALL));
    }
    cstr= dram_str_list[dram_list[n]];
    r_icon= dram_icon_list[dram_list[n]];
    drawString_sub(app ,(string)("" + cstr) ,(int)((x + (dram_roll_width[drag_id] / 2))) ,(int)(ey + (drag_btn_height[drag_id] / 2) - KEY_DIR_SC_DN) ,jj);
    draw_ptn_sub2(app ,r_icon ,(int)((int)((int)(x + KEY_DIR_16) - 5)) ,(int)((int)((int)(ey) + 5)) ,(int)(100) ,(int)(100) ,(int)(0) ,(int)(100) ,(int)((int)(aa)) ,0 ,(int)(0) ,0 ,0 ,(int)(0) ,(int)(0));
   }
   else if(draw_type == 3) {
    drawString_sub(app ,(string)("" + dram_str_list[n]) ,(int)((x + (dram_roll_width[drag_id] / 2))) ,(int)(ey + (drag_btn_height[drag_id] / 2) - KEY_DIR_SC_DN) ,jj);
   }
   else if(draw_type == 4) {
    draw_kazu_str_sub(app ,dram_list[n] ,(int)(1) ,(int)((x + (dram_roll_width[drag_id] / 2))) ,(int)(ey + (drag_btn_height[drag_id] / 2) - KEY_DIR_SC_DN) ,(int)(1) ,jj ,(int)((int)(KEY_DIR_5)));
   }
   else if(draw_type == 5) {
    // In type 5, -1 prints an unknown marker. Values of -2 or lower print heading (-v - 2) in
    // brackets, so -2 uses heading 0 and -5 uses heading 3.
    if(dram_list[n] > -1) {
     drawString_sub(app ,(string)(dram_str_list[n]) ,(int)((x + (dram_roll_width[drag_id] / 2))) ,(int)(ey + (drag_btn_height[drag_id] / 2) - KEY_DIR_SC_DN) ,jj);
    }
    else if(dram_list[n] == -1) {
     if(japan) {
      drawString_sub(app ,(string)("？？？？？？？？？") ,(int)((x + (dram_roll_width[drag_id] / 2))) ,(int)(ey + (drag_btn_height[drag_id] / 2) - KEY_DIR_SC_DN) ,jj);
     }
     else {
      drawString_sub(app ,(string)("???") ,(int)((x + (dram_roll_width[drag_id] / 2))) ,(int)(ey + (drag_btn_height[drag_id] / 2) - KEY_DIR_SC_DN) ,jj);
     }
    }
    else {
     if(japan) {
      cstr= string.Format((string)("【{0}】") ,(object)(zukan_kasira_str[((-1*dram_list[n])-2)]));
     }
     else {
      cstr= string.Format((string)("【{0}】") ,(object)(e_zukan_kasira_str[((-1*dram_list[n])-2)]));
     }
     drawString_sub(app ,(string)(cstr) ,(int)((x + (dram_roll_width[drag_id] / 2))) ,(int)(ey + (drag_btn_height[drag_id] / 2) - KEY_DIR_SC_DN) ,jj);
    }
   }
   else {
    drawString_sub(app ,(string)("" + dram_str_list[n]) ,(int)((x + (dram_roll_width[drag_id] / 2))) ,(int)(ey + (drag_btn_height[drag_id] / 2) - KEY_DIR_SC_DN) ,jj);
   }
  }
  if(app.list_camera_cancel == 0) {
   req_flush((int)(1));
   g2d_req_init(layer_zoom[cam_layer]);
   clip_enable_flg= true;
  }
  // A still drum gets gradients of height*KEY_DIR_16/100 at top and bottom plus a full frame; a
  // moving drum frames only the selected row.
  if(dram_roll_move_flg[drag_id] == 0) {
   ii= (int)((int)((int)(dram_roll_height[drag_id])) * ((int)(KEY_DIR_16))/100);
   fillRectGradationRGB(basex+2 ,basey+2 ,(int)(dram_roll_width[drag_id] -4) ,(int)((int)(ii)) ,2627341 ,2627341 ,100 ,0 ,0);
   fillRectGradationRGB(basex+2 ,basey+dram_roll_height[drag_id] -2 -ii ,(int)(dram_roll_width[drag_id] -4) ,(int)((int)(ii)) ,2627341 ,2627341 ,0 ,100 ,0);
   window_draw(app ,(int)((int)(basex)) ,(int)((int)(basey)) ,(int)(dram_roll_width[drag_id]) ,(int)(dram_roll_height[drag_id]) ,8 ,(int)(11) ,(int)(100));
  }
  else {
   window_draw(app ,(int)((int)(basex)) ,(int)((int)((int)(basey) + ((int)((int)((int)(drag_key_area_ofy[drag_id])) + ((int)((int)((int)(drag_btn_select_idx[drag_id]) * ((int)(drag_btn_height[drag_id]))))))))) ,(int)(dram_roll_width[drag_id]) ,(int)(drag_btn_height[drag_id]) ,8 ,(int)(11) ,(int)(100));
  }
  // The cursor decoration sits on the selected row. Its width percentage works out near (width +
  // 2)*20: a width of 300 gives 3958314*100 + 58982, divided by 65535, which is 6040. Its color
  // follows sysTim.
  icade_y= (int)((int)((int)(basey) + ((int)((int)((int)(drag_key_area_ofy[drag_id])) + ((int)((int)((int)(drag_btn_select_idx[drag_id]) * ((int)(drag_btn_height[drag_id])))))))));
  icade_w= (int)((dram_roll_width[drag_id] + 2) * 65535/5);
  nnade= (int)((int)((int)((int)(icade_w) * ((int)(100))) + 58982 )/65535);
  draw_ptn_sub2(app ,318 ,(int)((int)((int)(basex) -1)) ,(int)(icade_y) ,(int)(nnade) ,(int)(90) ,(int)(0) ,(int)(100) ,(int)((int)(icade_col_par_get_sub((int)(2) ,(int)((int)(app.sysTim) ) ))) ,0 ,(int)(0) ,0 ,0 ,(int)(0) ,(int)(0));
  draw_ptn(app ,(int)(178) ,(int)((int)((int)((int)(basex)) - ((int)(KEY_DIR_SC_UP)))) ,(int)((int)(icade_y)));
  draw_ptn(app ,(int)(179) ,(int)((int)((int)((int)((int)(basex)) + ((int)(dram_roll_width[drag_id])))) - ((int)(KEY_DIR_SC_DN))) ,(int)((int)(icade_y)));
  // Replaces the font size set at the start with KEY_DIR_10 before returning.
  setFont(0 ,(int)((int)(KEY_DIR_10)));
 }
 
 /// <summary>
 /// dram_button_ctrl fills j with the start index and k with the current index. On a tap, the start
 /// plus the tapped offset is wrapped once by the total count (10 entries, 8 + 3 gives 1) and
 /// select is triggered. Otherwise k is returned.
 /// </summary>
 int dram_item_list_ctrl(GameLib app ,int drag_id ,long key) {
  int i ,n;
  int j= 0;
  int k= 0;
  i= (int)(dram_button_ctrl(drag_id ,ref j ,ref k ,true ,key));
  if(i != -1) {
   n= (int)((int)(j) + ((int)(i)));
   if(n >= drag_btn_list_all_num[drag_id]) {
    n -= (int)(drag_btn_list_all_num[drag_id]);
   }
   i= (int)(n);
   app.joyTrg = (long)((app.joyTrg | (long)((int)(_KEY_DIR_SELECT))));
   return i;
  }
  i= (int)(k);
  return i;
 }
 
 void menu_title_draw(GameLib app,int x,int y) {}
}
