using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// The particle component on the scene object "Particle2": it puts the effects the game asks for
// (models in Resources) into the scene, plays their sound, and removes each one when its play is
// over. An effect counted in the game's req_efe_idx is taken off the count when it ends.
public class ParticleScript2 : MonoBehaviour
{
	// The effect shown where the screen is touched.
	public string touch_res = "efe/touch";

	public class Particle
	{
		public GameObject obj;
		public string res;
		public Vector3 pos;
		public Vector3 tag;
		public Vector3 tag2;
		public float z_vec;
		public int mode;
		public bool mo_flg;
		public float start_time;
		public float end_time;
		public bool keep;
		public bool cnt;
	}

	// The effects in play.
	public List<Particle> particle_tbl = new List<Particle>();

	// res: the effect's model; (x,y,z) its place (2D effects: screen pixels); (sx,sy,sz) its size;
	// rot_y its turn. The delay and speed are the game's req_efe_delay and req_efe_speed, the
	// layer its cam_layer. par_name "" (battle) and "2D" (screen) effects end by themselves and
	// the ones the game counts (battle effects below 420 and screen effects) are taken off
	// req_efe_idx; any other par_name names the object, which stays until the game removes it.
	public void make_particle2(string res, float x, float y, float z, float sx, float sy, float sz, float rot_y, float z_vec, Vector3 tag, Vector3 tag2, float seVol, string par_name, int mode, bool mo_flg)
	{
		gameSystem gs = Glb.Wk.game_system;
		int no;
		Particle p = new Particle();

		p.res = res;
		p.pos = new Vector3(x, y, z);
		p.tag = tag;
		p.tag2 = tag2;
		p.z_vec = z_vec;
		p.mode = mode;
		p.mo_flg = mo_flg;
		p.keep = (par_name != "" && par_name != "2D");
		if (par_name == "2D") {
			p.cnt = true;
		}
		else if (par_name == "" && int.TryParse(res.Substring(res.LastIndexOf("ef") + 2), out no)) {
			p.cnt = (no < 420);
		}
		particle_set(p, Quaternion.Euler(0f, rot_y, 0f), new Vector3(sx, sy, sz), seVol, gs.req_efe_delay, gs.req_efe_speed, gs.cam_layer);
		if (p.keep && p.obj != null) {
			p.obj.name = par_name;
		}
	}

	// The touch effect at (x, y), screen pixels.
	public void make_particle(int x, int y)
	{
		gameSystem gs = Glb.Wk.game_system;
		Particle p = new Particle();

		p.res = touch_res;
		p.pos = new Vector3(x, y, 0f);
		p.z_vec = 1f;
		particle_set(p, Quaternion.identity, new Vector3(1f, 1f, 1f), gs.gameLibWork.sys_save[gameSystem.KEY_DIR_12] / 100f, 0f, 1, gs.cam_layer);
	}

	void particle_set(Particle p, Quaternion rot, Vector3 scale, float seVol, float delay, int speed, int layer)
	{
		int i;
		float len = 0f;
		GameObject res = Resources.Load(p.res, typeof(GameObject)) as GameObject;

		if (speed < 1) {
			speed = 1;
		}
		if (res != null) {
			p.obj = (GameObject)Object.Instantiate(res, p.pos, rot);
			p.obj.transform.localScale = scale;
			Transform[] tr = p.obj.GetComponentsInChildren<Transform>();
			for (i = 0; i < tr.Length; i++) {
				tr[i].gameObject.layer = layer;
			}
			// Nothing plays until the delay is over.
			Animation anim = p.obj.animation;
			if (anim != null && anim.clip != null) {
				anim.Stop(anim.clip.name);
				len = anim[anim.clip.name].length;
				anim[anim.clip.name].speed = speed;
			}
			// Its sound: the model's own sources, else a clip of the same name.
			AudioSource[] src = p.obj.GetComponentsInChildren<AudioSource>();
			if (src.Length == 0) {
				AudioClip clip = Resources.Load(p.res, typeof(AudioClip)) as AudioClip;
				if (clip != null) {
					AudioSource s = p.obj.AddComponent<AudioSource>();
					s.clip = clip;
					s.loop = false;
				}
			}
			src = p.obj.GetComponentsInChildren<AudioSource>();
			for (i = 0; i < src.Length; i++) {
				src[i].volume = seVol;
				src[i].Stop();
			}
		}
		p.start_time = Time.time + delay;
		p.end_time = p.start_time + len / speed;
		particle_tbl.Add(p);
		StartCoroutine(particle_life(p));
	}

	IEnumerator particle_life(Particle p)
	{
		int i;
		bool made = (p.obj != null);

		// An effect is in the scene for one frame at least.
		yield return null;
		while (Time.time < p.start_time) {
			yield return null;
		}
		if (p.obj != null) {
			Animation anim = p.obj.animation;
			if (anim != null && anim.clip != null) {
				anim.Play(anim.clip.name);
			}
			AudioSource[] src = p.obj.GetComponentsInChildren<AudioSource>();
			for (i = 0; i < src.Length; i++) {
				src[i].Play();
			}
		}
		if (p.keep) {
			while (p.obj != null) {
				yield return null;
			}
			particle_tbl.Remove(p);
			yield break;
		}
		while (Time.time < p.end_time && (p.obj != null || !made)) {
			yield return null;
		}
		particle_tbl.Remove(p);
		// One the game removed itself (as a skipped show does) is not counted off here.
		if (made && p.obj == null) {
			yield break;
		}
		if (p.obj != null) {
			Object.Destroy(p.obj);
		}
		if (p.cnt) {
			gameSystem gs = Glb.Wk.game_system;
			if (gs.req_efe_idx > 0) {
				gs.req_efe_idx--;
			}
		}
	}
}
