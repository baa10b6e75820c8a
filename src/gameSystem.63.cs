/*
 * Releases and reloads battle models and textures, and drives idle animations, attack-timing flags
 * and a per-character gauge during battle. btl_fbx_tex_release and btl_fbx_tex_reset work as a
 * pair. When GSYS.game_btl_flg is set, release drops monster textures and shadow objects and
 * raises btl_release_tex_flg, which makes reset take its full reload path for party members and
 * monsters. Otherwise both walk the sys_save[KEY_DIR_29] party slots. Model state lives in GSYS
 * tables indexed by slot: party character c at slot c, monster n at slot 8 + n, with its texture
 * at tex_tbl[108 + n].
 */
using UnityEngine;
public partial class gameSystem {
	public void btl_fbx_tex_release(GameLib app)
	{
		int a;
		if (GSYS.game_btl_flg) {
			if (!app.non_tex_load_flg) {
				// Slots 108 to 113 are where btl_mon_fbx_road builds monster textures (108 +
				// monster number). This block is skipped when a boss load has set
				// non_tex_load_flg.
				for (a = 108; a < 114; a++) {
					if (tex_tbl [a] != null) {
						Resources.UnloadAsset (tex_tbl [a]);
						tex_tbl [a] = null;
					}
				}
				for (a = 114; a < 122; a++) {
					if (tex_tbl [a] != null) {
						Resources.UnloadAsset (tex_tbl [a]);
						tex_tbl [a] = null;
					}
				}
				for (a = 151; a < 153; a++) {
					if (tex_tbl [a] != null) {
						Resources.UnloadAsset (tex_tbl [a]);
						tex_tbl [a] = null;
					}
				}
				
				if (!app.shadow_use_flg) {
					// Shadow objects that btl_fbx_tex_reset loads into KEY_DIR_30 + monster number
					// are dropped here. The gobj3d_tbl entry is only nulled, while the
					// cobj_data_obj entry is destroyed.
					for (a = KEY_DIR_30; a <= KEY_DIR_MOVE; a++) {
						if (GSYS.gobj3d_tbl [a] != null) {
							GSYS.gobj3d_tbl [a] = null;
						}
						if (GSYS.cobj_data_obj [a] != null) {
							Object.Destroy (GSYS.cobj_data_obj [a]);
							GSYS.cobj_data_obj [a] = null;
						}
						GSYS.keep_read_fbx_name [a] = "\0";
					}
				}
			}
			
			keep_read_tex_name_reset ();
			
			// btl_release_tex_flg tells btl_fbx_tex_reset to reload everything. Clearing
			// btl_release_tex_flg2 means btl_mon_fbx_road picks its last texture argument 1 only
			// when called with pos -1.
			GSYS.btl_release_tex_flg = true;
			GSYS.btl_release_tex_flg2 = false;
			GSYS.emy_tex_png_flg = false;
			// References are nulled before this call so the released assets can be unloaded. The
			// collect, wait, collect sequence also lets objects freed by finalizers be reclaimed.
			Resources.UnloadUnusedAssets ();
			System.GC.Collect ();
			System.GC.WaitForPendingFinalizers ();
			System.GC.Collect ();
			
		} else {
			for (a = 0; a < app.sys_save [KEY_DIR_29]; a++) {
				if (GSYS.gobj3d_tbl [0 + a] != null) {
					// The animation is cleared while the slot still holds its object, then the
					// reference is dropped.
					btl_animation_gobj_clear (a);
					GSYS.gobj3d_tbl [0 + a] = null;
				}
				if (GSYS.cobj_data_obj [0 + a] != null) {
					Object.Destroy (GSYS.cobj_data_obj [0 + a]);
					GSYS.cobj_data_obj [0 + a] = null;
				}
				GSYS.keep_read_fbx_name [0 + a] = "\0";
				GSYS.cobj_ply_motion_name [0 + a] = string.Empty;
				if (!app.shadow_use_flg) {
					GSYS.keep_read_fbx_name [a] = "\0";
				}
			}
			image_delete (app, KEY_DIR_18);
			
			Resources.UnloadUnusedAssets ();
			System.GC.Collect ();
			System.GC.WaitForPendingFinalizers ();
			System.GC.Collect ();
		}
	}
	public void btl_fbx_tex_reset(GameLib app)
	{
		int a;

		// Full reload after btl_fbx_tex_release. Mode 1 restores each party member's colour and
		// current motion without reading models, then every monster's texture is rebuilt.
		if (GSYS.btl_release_tex_flg) {
			System.GC.Collect ();
			System.GC.WaitForPendingFinalizers ();
			System.GC.Collect ();
			btl_chr_fbx_road (app, 1);
			for (a = 0; a < app.btl_ply_max; a++) {
				g3d_col_set_chr (app, a, app.btl_chr_col [a, 0], app.btl_chr_col [a, 1], app.btl_chr_col [a, 2], app.btl_chr_alpha_now [a], 0);
			}
			for (a = app.btl_ply_max; a < app.btl_chr_max; a++) {
				// Monsters with bit 0x08000000 in btl_chr_flg2 use colour KEY_DIR_13 instead of
				// their own btl_chr_col_no. pos -1 makes btl_mon_fbx_road skip the model read and
				// placement.
				if ((app.btl_chr_flg2 [a] & 0x08000000) != 0) {
					btl_mon_fbx_road (app, app.btl_chr_img_no [a], KEY_DIR_13, a - app.btl_ply_max, -1);
				} else {
					btl_mon_fbx_road (app, app.btl_chr_img_no [a], app.btl_chr_col_no [a], a - app.btl_ply_max, -1);
				}
				if (!app.shadow_use_flg) {
					// Monster k's shadow goes in slot KEY_DIR_30 + k and is parented to its body
					// at slot 8 + k.
					GSYS.fbx_data_read (KEY_DIR_30 + (a - app.btl_ply_max), "cha/S");
					GSYS.obj_parent_set (8 + (a - app.btl_ply_max), KEY_DIR_30 + (a - app.btl_ply_max), "shadow");
				}
				g3d_col_set_chr (app, a, app.btl_chr_col [a, 0], app.btl_chr_col [a, 1], app.btl_chr_col [a, 2], app.btl_chr_alpha_now [a], 0);
			}
			btl_map_png_set (app, app.keep_btl_field);
			btl_alpha_pos_rreset (app);
			GSYS.btl_release_tex_flg = false;
		} else {
			// Reloads each party model by number, for example a = 3 reads "cha/cha03", with its
			// shadow in slot KEY_DIR_22 + a.
			for (a = 0; a < app.sys_save [KEY_DIR_29]; a++) {
				GSYS.fbx_data_read (0 + a, "cha/cha0" + a);
				btl_chr_material_set (0 + a);
				cha_btl_trans_obj_set (app, a, 0);
				btl_animation_gobj_set (a);
				if (!app.shadow_use_flg) {
					GSYS.fbx_data_read (KEY_DIR_22 + a, "cha/S");
					GSYS.obj_parent_set (0 + a, KEY_DIR_22 + a, "shadow");
				}
			}
		}
	}

	/// <summary>
	/// Walks the six formation positions. scr_hensu[269 + position] holds the character number,
	/// which is also its model slot, or -1 for an empty position. Mode 0 loads and sets up each
	/// model, and any other mode restores the saved colour, alpha and motion.
	/// </summary>
	private void btl_chr_fbx_road(GameLib app, int mode)
	{
		int a;
		for (a = 0; a < 6; a++) {
			if (app.scr_hensu [269 + a] != -1) {
				short ip = app.scr_hensu [269 + a];
				int b, c;
				int d = ip;
				
				c = ip;
				
				// On a retry the existing object is kept and only its rotation is overwritten.
				if (app.btl_retry_flg == 0) {
					if (mode == 0) {
						GSYS.fbx_data_read (0 + c, "cha/cha0" + d);
						btl_chr_material_set (0 + c);
						cha_btl_trans_obj_set (app, c, 0);
						btl_animation_gobj_set (c);
					}
				} else if (GSYS.cobj_data_obj [0 + c] != null) {
					GSYS.cobj_data_obj [0 + c].transform.rotation = new Quaternion (0, 0, 0, 0);
				}
				if (mode == 0) {
					// The front four positions are offset by btl_chr_pos times -0.5, so a value of
					// 2 gives -1.0. Positions 4 and 5 sit at 0.
					if (a < 4) {
						btl_chr_pos_reset (app, a, 0, app.btl_chr_pos [a] * -0.5f, 1.5f, 1.5f, 1.5f);
					} else {
						btl_chr_pos_reset (app, a, 0, 0, 1.5f, 1.5f, 1.5f);
					}
				}
				if (mode == 0) {
					g3d_col_set_chr (app, a, 1f, 1f, 1f, 1f, 6);
					if (GSYS.cobj_data_obj [0 + c] != null) {
						GSYS.cobj_data_obj [0 + c].animation.playAutomatically = false;
						// Each of the first KEY_DIR_8 clips gets its layer from anime_layer_tbl.
						for (b = 0; b < KEY_DIR_8; b++) {
							GSYS.cobj_data_obj [0 + c].animation [anime_name_tbl [b]].layer = (int)anime_layer_tbl [b];
						}
					}
					// Positions 4 and 5 are passed to g3d_del_req and animate only when rendered.
					// The front four always animate.
					if (a >= 4) {
						if (GSYS.cobj_data_obj [0 + c] != null) {
							g3d_del_req (GSYS.cobj_data_obj [0 + c]);
							GSYS.cobj_data_obj [0 + c].animation.cullingType = AnimationCullingType.BasedOnRenderers;
						}
					} else {
						app.btl_chr_alpha_now [a] = 1f;
						// On a retry the motion is played at once and clip 8 is stopped.
						if (app.btl_retry_flg != 0) {
							btl_animation_req (c, (int)motion_chg_chk (app, a, 0), 0f, 3);
							cobj_ani_type [0 + c] = (byte)motion_chg_chk (app, a, 0);
							if (GSYS.cobj_data_obj [0 + c] != null) {
								GSYS.cobj_data_obj [0 + c].animation.Play (anime_name_tbl [(int)motion_chg_chk (app, a, 0)]);
								GSYS.cobj_data_obj [0 + c].animation.Stop (anime_name_tbl [8]);
							}
						} else {
							btl_animation_req (c, (int)motion_chg_chk (app, a, 0), 0f, 3);
						}
						if (GSYS.cobj_data_obj [0 + c] != null) {
							GSYS.cobj_data_obj [0 + c].animation.cullingType = AnimationCullingType.AlwaysAnimate;
						}
					}
					
				} else {
					g3d_col_set_chr (app, a, app.btl_chr_col [a, 0], app.btl_chr_col [a, 1], app.btl_chr_col [a, 2], app.btl_chr_alpha_now [a], 2);
					btl_animation_req (c, (int)cobj_ani_type [0 + c], 0f, 3);
				}
			}
		}
	}
	/// <summary>
	/// Single-position form of btl_chr_fbx_road. read_mode 1 skips the load and only attaches the
	/// animation object. read_mode 0 skips the placement, colour and motion block.
	/// </summary>
	private void btl_chr_fbx_road_idx(GameLib app, int mode, int idx, int read_mode)
	{
		int a;
		a = idx;
		if (app.scr_hensu [269 + a] != -1) {
			short ip = app.scr_hensu [269 + a];
			int b, c;
			int d = ip;
			c = ip;
			if (app.btl_retry_flg == 0) {
				if (read_mode != 1) {
					if (mode == 0) {
						GSYS.fbx_data_read (0 + c, "cha/cha0" + d);
					}
					btl_chr_material_set (0 + c);
					cha_btl_trans_obj_set (app, c, 0);
					btl_animation_gobj_set (c);
					// The shadow is read into KEY_DIR_22 + c and parented to the body only when
					// mode is 0.
					if (!app.shadow_use_flg) {
						if (mode == 0) {
							GSYS.fbx_data_read (KEY_DIR_22 + c, "cha/S");
						}
						if (mode == 0) {
							GSYS.obj_parent_set (0 + c, KEY_DIR_22 + c, "shadow");
						}
					}
				} else {
					btl_animation_gobj_set (c);
				}
			} else {
				btl_animation_req (c, (int)motion_chg_chk (app, a, 0), 0f, 3);
				if (GSYS.cobj_data_obj [0 + c] != null) {
					GSYS.cobj_data_obj [0 + c].transform.rotation = new Quaternion (0, 0, 0, 0);
				}
			}

			if (read_mode != 0) {

				if (mode == 0) {
					if (a < 4) {
						btl_chr_pos_reset (app, a, 0, app.btl_chr_pos [a] * -0.5f, 1.5f, 1.5f, 1.5f);
					} else {
						btl_chr_pos_reset (app, a, 0, 0, 1.5f, 1.5f, 1.5f);
					}
					g3d_col_set_chr (app, a, 1f, 1f, 1f, 1f, 6);
					if (GSYS.cobj_data_obj [0 + c] != null) {
						GSYS.cobj_data_obj [0 + c].animation.playAutomatically = false;
						for (b = 0; b < KEY_DIR_8; b++) {
							GSYS.cobj_data_obj [0 + c].animation [anime_name_tbl [b]].layer = (int)anime_layer_tbl [b];
						}
					}
					if (a >= 4) {
						if (GSYS.cobj_data_obj [0 + c] != null) {
							g3d_del_req (GSYS.cobj_data_obj [0 + c]);
							GSYS.cobj_data_obj [0 + c].animation.cullingType = AnimationCullingType.BasedOnRenderers;
						}
					} else {
						app.btl_chr_alpha_now [a] = 1f;
						if (app.btl_retry_flg != 0) {
							cobj_ani_type [0 + c] = (byte)motion_chg_chk (app, a, 0);
							if (GSYS.cobj_data_obj [0 + c] != null) {
								GSYS.cobj_data_obj [0 + c].animation.Play (anime_name_tbl [(int)motion_chg_chk (app, a, 0)]);
								GSYS.cobj_data_obj [0 + c].animation.Stop (anime_name_tbl [8]);
							}
						} else {
							btl_animation_req (c, (int)motion_chg_chk (app, a, 0), 0f, 3);
						}
						if (GSYS.cobj_data_obj [0 + c] != null) {
							GSYS.cobj_data_obj [0 + c].animation.cullingType = AnimationCullingType.AlwaysAnimate;
							int up;
							Renderer[] ccs = GSYS.cobj_data_obj [0 + c].GetComponentsInChildren<Renderer> ();
							up = ccs.Length;
							// a is reused as the renderer index here, so after this loop it no
							// longer holds idx.
							for (a = 0; a < up; a++) {
								ccs [a].castShadows = false;
								ccs [a].receiveShadows = false;
							}
						}
					}
					
				} else {
					g3d_col_set_chr (app, a, app.btl_chr_col [a, 0], app.btl_chr_col [a, 1], app.btl_chr_col [a, 2], app.btl_chr_alpha_now [a], 2);
					btl_animation_req (c, (int)motion_chg_chk (app, a, 0), 0f, 3);
				}
			}
		}
		// Set on every call, even when the position is empty.
		GSYS.res_unload_req_flg = 1;
	}
	/// <summary>
	/// no is the monster number, giving model slot 8 + no and texture slot 108 + no. c is 1 when
	/// pos is -1 (reload) or btl_release_tex_flg2 is set.
	/// </summary>
	private void btl_mon_fbx_road(GameLib app, int img_no, int col, int no, int pos)
	{
		int a, up;
		int c = 0;
		if (pos == -1 || GSYS.btl_release_tex_flg2){
			c = 1;
		}
		// Regular monsters get a palette texture, for example img_no 3 with col 2 gives
		// "mon/mon03p2". Image KEY_DIR_6 borrows the texture of image KEY_DIR_6 - 1.
		if (img_no < KEY_DIR_8) {
			if (pos != -1) {
				GSYS.fbx_data_read (8 + no, "mon/mon" + string.Format ("{0:D2}", img_no));
			}
			if (img_no == KEY_DIR_6) {
				makeTexture_png_sub (8 + no, 108 + no, "mon/mon" + string.Format ("{0:D2}", img_no - 1) + "p" + col, 0, 1,c);
			} else {
				makeTexture_png_sub (8 + no, 108 + no, "mon/mon" + string.Format ("{0:D2}", img_no) + "p" + col, 0, 1,c);
			}
		} else {
			if (pos != -1) {
				GSYS.fbx_data_read (8 + no, "mon/boss" + string.Format ("{0:D2}", img_no - KEY_DIR_8));
			}
			// Bosses load no separate texture. This flag makes btl_fbx_tex_release skip its
			// texture and shadow unloading.
			app.non_tex_load_flg = true;
		}
		// Only first placement (pos >= 0) starts a random clip below KEY_DIR_16. It then applies
		// translation and rotation from emy_pos_get components 0 to 5 and scale from
		// btl_chr_scale.
		if (pos >= 0) {
			M_animate2_sub (8 + no, srnd (app) % KEY_DIR_16, true);
			cobj_ani_type [8 + no] = 0;
			M_postTranslate2 (8 + no, emy_pos_get (app, no + app.btl_ply_max, pos, 0), emy_pos_get (app, no + app.btl_ply_max, pos, 1), emy_pos_get (app, no + app.btl_ply_max, pos, 2));
			M_postRotate2 (8 + no, emy_pos_get (app, no + app.btl_ply_max, pos, 3), emy_pos_get (app, no + app.btl_ply_max, pos, 4), emy_pos_get (app, no + app.btl_ply_max, pos, 5));
			M_postScale (8 + no, app.btl_chr_scale [no + app.btl_ply_max, 0], app.btl_chr_scale [no + app.btl_ply_max, 1], app.btl_chr_scale [no + app.btl_ply_max, 2]);
			if (GSYS.cobj_data_obj [8 + no] != null) {
				GSYS.cobj_data_obj [8 + no].animation.cullingType = AnimationCullingType.AlwaysAnimate;
				Renderer[] ccs = GSYS.cobj_data_obj [8 + no].GetComponentsInChildren<Renderer> ();
				up = ccs.Length;
				for (a = 0; a < up; a++) {
					ccs [a].castShadows = false;
					ccs [a].receiveShadows = false;
				}
			}
		}

	}
	void obj_size_set(GameLib app)
	{
	}
	/// <summary>
	/// For image KEY_DIR_10 the clip index is shifted by nine per boss_job_type, so type 2 with
	/// index 1 gives 19. Other images return the index unchanged.
	/// </summary>
	private int btl_emy_ani_idx_chk(GameLib app, int eidx, int eani_idx)
	{
		int r = eani_idx;
		if (app.btl_chr_img_no [eidx] == KEY_DIR_10 && 0 < app.boss_job_type) {
			r += app.boss_job_type * 9;
		}
		
		return r;
	}

	/// <summary>
	/// emy_idx indexes monster slots, while the table lookups add btl_ply_max to reach the combined
	/// character index.
	/// </summary>
	private void btl_emy_ani_ctrl(GameLib app, int emy_idx, int type)
	{
		
		if (GSYS.cobj_data_obj [8 + emy_idx] != null) {
			AnimationState ani_state = GSYS.cobj_data_obj [8 + emy_idx].animation [emy_anime_name_tbl [btl_emy_ani_idx_chk(app, emy_idx + app.btl_ply_max, 0)]];
			// When the idle clip (index 0) has reached its end and the monster's KEY_DIR_7 flag
			// bit is clear, it is rewound. With a KEY_DIR_1 percent chance clip 1 is requested.
			if (cobj_ani_type [8 + emy_idx] == btl_emy_ani_idx_chk(app, emy_idx + app.btl_ply_max, 0) && ani_state.time >= ani_state.length
			    && (app.monster_dat_tbl [emy_idx] [KEY_DIR_7] & SYS_KEY_BUTTON_ON) == 0) {
				ani_state.time = 0;
				if (!GSYS.cobj_data_obj [8 + emy_idx].animation.IsPlaying (emy_anime_name_tbl [btl_emy_ani_idx_chk(app, emy_idx + app.btl_ply_max, 1)]) && srnd (app) % 100 < KEY_DIR_1) {
					btl_emy_animation_req (emy_idx, btl_emy_ani_idx_chk(app, emy_idx + app.btl_ply_max, 1), 0.1f, 1);
				}
			} else if ((app.monster_dat_tbl [emy_idx] [KEY_DIR_7] & SYS_KEY_BUTTON_ON) != 0) {
				ani_state = GSYS.cobj_data_obj [8 + emy_idx].animation [emy_anime_name_tbl [btl_emy_ani_idx_chk(app, emy_idx + app.btl_ply_max, 2)]];
				if (cobj_ani_type [8 + emy_idx] == btl_emy_ani_idx_chk(app, emy_idx + app.btl_ply_max, 2) && ani_state.time >= ani_state.length) {
					ani_state.time = 0;
					if (!GSYS.cobj_data_obj [8 + emy_idx].animation.IsPlaying (emy_anime_name_tbl [btl_emy_ani_idx_chk(app, emy_idx + app.btl_ply_max, 3)]) && srnd (app) % 100 < KEY_DIR_1) {
						btl_emy_animation_req (emy_idx, btl_emy_ani_idx_chk(app, emy_idx + app.btl_ply_max, 3), 0.1f, 1);
					}
				}
			}
		}
	}
	private void btl_chr_obj_layer_reset()
	{
		int a;
		// Only the four front party slots are passed to g3d_del_req.
		for (a = 0; a < 4; a++) {
			if (GSYS.cobj_data_obj [0 + a] != null) {
				g3d_del_req (GSYS.cobj_data_obj [0 + a]);
			}
		}
	}
	private float obj_ani_time_get(int obj_idx, string ani_name)
	{
		// Returns 0 when the slot holds no object.
		if (GSYS.cobj_data_obj [obj_idx] != null) {
			AnimationState ani_state = GSYS.cobj_data_obj [obj_idx].animation [ani_name];
			return ani_state.time;
		}
		return 0.0f;
	}
	/// <summary>
	/// mode picks a pair of clips: c_ani_name[mode * 2] is the loop and the next entry is the
	/// alternate. The motion check uses the character's formation index from btl_narabi_idx_get.
	/// </summary>
	private void btl_chr_ani_ctrl(GameLib app, int cha, int mode)
	{
		if (GSYS.cobj_data_obj [0 + cha] != null) {
			AnimationState ani_state = GSYS.cobj_data_obj [0 + cha].animation [c_ani_name [mode * 2]];
			int narabi_idx = btl_narabi_idx_get (app, cha);
			if (cobj_ani_type [0 + cha] == motion_chg_chk (app, narabi_idx, 0) && ani_state.time >= ani_state.length) {
				ani_state.time = 0;
				if (!GSYS.cobj_data_obj [0 + cha].animation.IsPlaying (c_ani_name [mode * 2 + 1]) && srnd (app) % 100 < KEY_DIR_1) {
					btl_animation_req (cha, (int)motion_chg_chk (app, narabi_idx, 1), 0f, 0);
					
					if (app.scr_hensu [299] == KEY_DIR_8 || app.scr_hensu [299] == KEY_DIR_9 || app.scr_hensu [299] == KEY_DIR_16) {
						// efe_req_idx_start is overridden for this one effect request and then
						// restored.
						short temp = shared_data.efe_req_idx_start;
						shared_data.efe_req_idx_start = (short)KEY_DIR_ANA_ALL;
						efe_pos_set (app, narabi_idx, 0);
						effect_request (263, app.efe_pos [0], app.efe_pos [1] + KEY_DIR_6, app.efe_pos [2], narabi_idx + 1, 0, btl_efe_size_get (app, narabi_idx), tag_pos_vec_get (app, narabi_idx), tag_pos_vec_get (app, narabi_idx));
						shared_data.efe_req_idx_start = temp;
						req_efe_idx--;
					}
				}
			}
		}
	}
	private void btl_atk_snd_flg_set(GameLib app, int idx)
	{
		int cha;
		// Auto battle halves every threshold, so a table value of 0.6 triggers at 0.3 seconds into
		// clip 10.
		float speed2 = 1f;
		if (app.btl_auto_flg) {
			speed2 = 2f;
		}
		cha = app.scr_hensu [269 + idx];
		float aaa = obj_ani_time_get (0 + cha, anime_name_tbl [10]);
		// A second threshold of -1 disables the second hit. The _chk flags make each hit flag fire
		// once.
		if (btl_atk_snd_req_tbl [cha, 1] != -1f && !app.atk_hit_draw_flg_chk2 && aaa >= btl_atk_snd_req_tbl [cha, 1] / speed2) {
			app.atk_hit_draw_flg_chk2 = app.atk_hit_draw_flg2 = true;
		}
		if (!app.atk_hit_draw_flg_chk && aaa >= btl_atk_snd_req_tbl [cha, 0] / speed2) {
			app.atk_hit_draw_flg_chk = app.atk_hit_draw_flg = true;
		}
	}
	private void bpw_gauge_add(GameLib app, int idx, int num)
	{
		int cha_num;
		if (idx < app.btl_ply_max) {
			cha_num = app.scr_hensu [269 + idx];
			// Only gains are boosted. Each equipped item group doubles the amount, so 5 becomes 40
			// with all three groups. Losses apply unchanged.
			if (num > 0) {
				if (chr_soubi_chk (app, idx, 98) != 0 || chr_soubi_chk (app, idx, 128) != 0 || chr_soubi_chk (app, idx, 158) != 0) {
					num += num;
				}
				if (chr_soubi_chk (app, idx, 211) != 0 || chr_soubi_chk (app, idx, 212) != 0 || chr_soubi_chk (app, idx, 213) != 0) {
					num += num;
				}
				if (chr_soubi_chk (app, idx, 68) != 0 || chr_soubi_chk (app, idx, 69) != 0) {
					num += num;
				}
			}
			app.btl_chr_bp_write [idx] += num;
			// Clamped between 0 and the character's cap in scr_hensu[792 + character number].
			// Monster indices (idx >= btl_ply_max) are ignored.
			if (app.btl_chr_bp_write [idx] > app.scr_hensu [792 + cha_num]) {
				app.btl_chr_bp_write [idx] = app.scr_hensu [792 + cha_num];
			} else if (app.btl_chr_bp_write [idx] < 0) {
				app.btl_chr_bp_write [idx] = 0;
			}
		}
		
	}
}
