using System.Collections;
using UnityEngine;

// The engine's messages. The scene holds this component (on the main camera), "Directional light"
// and "Particle2" (with ParticleScript2); Start makes the game's own state and driver and starts
// the game, Update runs one frame.
public partial class gameSystem {
	void Start() {
		gameLibWork = new GameLib();
		shared_data = new SHARED_DATA();
		gameWork = new GameWork();
		layer_zoom = new float[7];
		GSYS = new GameSys();

		Glb.Wk.game_system = this;
		Glb.Wk.main_camear = camera;
		Glb.Wk.touch_particle = (ParticleScript2)GameObject.Find("Particle2").GetComponent("ParticleScript2");

		set_screen_size();
		game_sys_init();
	}

	void Update() {
		not_flip_cnt_ctrl();
		req_init();
		g2d_req_init(layer_zoom[cam_layer]);
		game_exec();
		req_flush(0);
		req_end();

		// first_exec_flg 2 asks for the memory release after a purchase dialog.
		if (first_exec_flg == 2) {
			first_exec_flg = 0;
			GSYS.res_unload_req_flg = 1;
		}
		GSYS.res_unload_ctrl();

		if (coroutine_make_flg != 0) {
			IEnumerator co = null;
			if (coroutine_make_flg == 1 || coroutine_make_flg == 2) {
				// 1 loads the whole area, 2 only the map itself; phase 12 waits for 0.
				coroutine_pha = coroutine_make_flg;
				co = coroutine_map_res_read(gameLibWork);
			} else if (coroutine_make_flg == 3) {
				co = coroutine_data_download(gameLibWork);
			} else if (coroutine_make_flg == 4) {
				co = coroutine_data_chk(gameLibWork);
			}
			coroutine_make_flg = 0;
			if (co != null) {
				StartCoroutine(co);
			}
		}
	}

	// paint pushes the start time forward by the time spent suspended and redraws on the first
	// frame after a resume.
	void OnApplicationPause(bool pause) {
		if (gameLibWork == null) {
			return;
		}
		if (pause) {
			gameLibWork.suspendTime = currentTimeMillis();
			GSYS.next_pause_on = 1;
		} else {
			gameLibWork.Pause_flg = 1;
			GSYS.next_pause_on = 0;
		}
	}
}
