/*
 * Battle-side helpers on gameSystem that read and write state held in GameLib arrays, mostly for
 * the character at the head of the action queue, btl_act_que_tbl[0]. btl_skl_motion_reset picks
 * that character's animation from its status bits and HP. berserker_chk gives a 1/0 flag for one
 * battle slot. brave_skill_use_chk calls berserker_chk and runs skill_use_chk for the acting
 * character and a partner encoded in skl_no. It checks SP or BP depending on mode.
 */
using UnityEngine;

public partial class gameSystem
{
    /// <summary>
    /// Runs only when the queue head is below btl_ply_max and the KEY_DIR_2 bit of other_flg is
    /// clear. The two skl_hatudou_motion_type branches are identical.
    /// </summary>
    private void btl_skl_motion_reset(GameLib app)
    {
        if (app.btl_act_que_tbl[0] < app.btl_ply_max && (app.other_flg & KEY_DIR_2) == 0)
        {
            if (skl_hatudou_motion_type[app.skillIdxSta] == 0)
            {
                // Motion 7 is chosen when any 0x9F00 stat bit is set or HP is below a fifth of
                // max, using integer division. For example, with a max of 99 the threshold is 19,
                // so HP 18 picks 7 and HP 19 uses motion_chg_chk.
                if ((app.btl_chr_stat[app.btl_act_que_tbl[0]] & 0x9F00) != 0 || app.btl_chr_hp_write[app.btl_act_que_tbl[0]] < (app.btl_chr_hp_max[app.btl_act_que_tbl[0]] / 5))
                {
                    btl_animation_req(app.scr_hensu[(int)(269 + app.btl_act_que_tbl[0])], 7, 0, 0);
                }
                else
                {
                    btl_animation_req(app.scr_hensu[(int)(269 + app.btl_act_que_tbl[0])], motion_chg_chk(app, app.btl_act_que_tbl[0], 0), 0, 0);

                }
            }
            else
            {
                if ((app.btl_chr_stat[app.btl_act_que_tbl[0]] & 0x9F00) != 0 || app.btl_chr_hp_write[app.btl_act_que_tbl[0]] < (app.btl_chr_hp_max[app.btl_act_que_tbl[0]] / 5))
                {
                    btl_animation_req(app.scr_hensu[(int)(269 + app.btl_act_que_tbl[0])], 7, 0, 0);
                }
                else
                {
                    btl_animation_req(app.scr_hensu[(int)(269 + app.btl_act_que_tbl[0])], motion_chg_chk(app, app.btl_act_que_tbl[0], 0), 0, 0);

                }
            }
        }
    }

    private void cha_btl_trans_obj_reset(GameLib app, int chr)
    {
    }

    private void cha_btl_trans_obj_set(GameLib app, int cha, int mode)
    {
    }

    //---------------------------
    ///_‰`‘ÒŠÖ”
        //---------------------------
    private int berserker_chk(GameLib app, int idx)
    {
        // Returns 1 when any of these holds: flg2 bits 2304 are set, chr_soubi_chk is nonzero for
        // 86, 104 or 279, or stat bit 32768 is set. Otherwise it returns 0.
        int ret = 0;

        if ((app.btl_chr_flg2[idx] & 2304) != 0 || chr_soubi_chk(app, idx, 86) != 0 || chr_soubi_chk(app, idx, 104) != 0 
            || chr_soubi_chk(app, idx, 279) != 0 || (app.btl_chr_stat[idx] & 32768) != 0)
        {
            ret = 1;
        }
    
        return ret;
    }
    
    //---------------------------
    ///•€—D•K¥Žg—p”»’èŠÖ”
    //---------------------------
    private int brave_skill_use_chk(GameLib app, int skl_no, int mode)
    {
        int atk_idx = app.scr_hensu[(int)(269 + app.btl_act_que_tbl[0])];
        // The partner is read from four bits at KEY_DIR_SC_UP, so it falls in 0 to 15.
        int sc_chr = (short)((skl_no >> KEY_DIR_SC_UP) & 0x0f);
        int sc_idx;
        // Takes the low 12 bits minus one. Low bits 5 give index 4, and low bits 0 give -1.
        int skl_idx = (short)((skl_no & 0x0fff) - 1);   /* ƒXƒLƒ‹”Ô†‚Æ‚È‚é‚Ì‚Å10000‚Ü‚Åì‚ê‚Î‚æ‚¢ */
        int ret;
    
        // Stays 1 when the partner's scr_hensu entry is -1.
        ret = 1;
    
        if (app.scr_hensu[(int)(269 + sc_chr)] != -1)
        {
            if (mode == 0)
            {
                // The partner is examined only if the actor's check returns 0.
                ret = skill_use_chk(app, atk_idx, skl_idx, app.btl_chr_sp_write[app.btl_act_que_tbl[0]], 1);

                if (ret == 0)
                {
                    // sc_chr goes to skill_use_chk directly, but its resources and flags are read
                    // through the slot from btl_narabi_idx_get.
                    sc_idx = btl_narabi_idx_get(app, sc_chr);

                    ret = skill_use_chk(app, sc_chr, skl_idx, app.btl_chr_sp_write[sc_idx], 1);

                    // Any condition here forces 1 and overrides the partner's skill_use_chk
                    // result. The result stays 0 only if both checks give 0 and none of these
                    // conditions holds.
                    if (app.btl_chr_hp_write[sc_idx] <= 0  /* •€—D‚P‚ªŽ€–SŽž */
                        || (app.btl_chr_stat[sc_idx] & (0x0800 | 0x0400)) != 0
                        || (app.btl_chr_flg2[sc_idx] & (0x2000000 | 0x0020 | 0x0010)) != 0
                        || berserker_chk(app, sc_idx) != 0  /* •€—D‚P‚ª‚Î‚‚‚Ý’†Žž */
                        || (app.btl_chr_flg[sc_idx] & 0x0004) != 0 /* •€—D‚P‚ª‹î‘NŽž */
                        || app.scr_hensu[KEY_DIR_7] < 60 /* SKL_EXEC—Dæ‚æ‚è‘O */
                        || app.btl_chr_vector[sc_idx] != 0 /* ‚P¶ŽžŒüƒLƒƒƒ‰‚É•€—D•K¥‚ª‚©‚©‚Á‚Ä‚¢‚é */
                        )
                    {
                        ret = 1;
                    }
                }
            }
            else
            {
                // Same sequence as mode 0, but it checks BP instead of SP.
                ret = skill_use_chk(app, atk_idx, skl_idx, app.btl_chr_bp_write[app.btl_act_que_tbl[0]], 1);

                if (ret == 0)
                {
                    sc_idx = btl_narabi_idx_get(app, sc_chr);

                    ret = skill_use_chk(app, sc_chr, skl_idx, app.btl_chr_bp_write[sc_idx], 1);

                    if (app.btl_chr_hp_write[sc_idx] <= 0  /* •€—D‚P‚ªŽ€–SŽž */
                        || (app.btl_chr_stat[sc_idx] & (0x0800 | 0x0400)) != 0
                        || (app.btl_chr_flg2[sc_idx] & (0x2000000 | 0x0020 | 0x0010)) != 0
                        || berserker_chk(app, sc_idx) != 0  /* •€—D‚P‚ª‚Î‚‚‚Ý’†Žž */
                        || (app.btl_chr_flg[sc_idx] & 0x0004) != 0 /* •€—D‚P‚ª‹î‘NŽž */
                        || app.scr_hensu[KEY_DIR_7] < 60 /* SKL_EXEC—Dæ‚æ‚è‘O */
                        || app.btl_chr_vector[sc_idx] != 0 /* ‚P¶ŽžŒüƒLƒƒƒ‰‚É•€—D•K¥‚ª‚©‚©‚Á‚Ä‚¢‚é */
                        )
                    {
                        ret = 1;
                    }
                }
            }
        }
        return  ret;
    }
}
