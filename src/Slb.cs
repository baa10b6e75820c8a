/*
 * A static sound driver that plays numbered clips on five AudioSource channels of one scene
 * object, made on first use. Sound numbers index a slot table: names come from GTbl.sample_table
 * unless voi_table_set gave one, and clips are loaded on first use and cached. Each channel
 * records the number it plays, so a repeated BGM request keeps playing and snd_dat_release can
 * stop any channel still using a released slot. The per-frame checks clear channels whose sound
 * has ended.
 */
using System.IO;

using UnityEngine;

namespace Slb
{
	public static class AudioTable
	{
		public const int CH_BGM = 0;
	}

	// Channels: 0 BGM, 1-2 sound effects, 3 jingles (script track 2 and up), 4 voice.
	public static class SndDrv
	{
		const int CH_JINGLE = 3;
		const int CH_VOICE = 4;
		const int CH_MAX = 5;

		public static AudioClip voice_data;

		static GameObject snd_obj;
		static AudioSource[] src;
		// Sound number on each channel; -1 none (or a voice that is not a table number).
		static int[] ch_no = new int[CH_MAX];
		static string[] slot_name = new string[Glb.Def.SeMax2];
		/// <summary>
		/// Cached clip per sound number; null until loaded or after a release.
		/// </summary>
		static AudioClip[] slot_clip = new AudioClip[Glb.Def.SeMax2];
		static AudioClip trans_clip;
		static float bgm_vol = 1f;
		static float se_vol = 1f;
		static float voice_vol = 1f;

		/// <summary>
		/// Runs its body once: later calls return at once while the object exists; each channel
		/// starts idle (-1).
		/// </summary>
		static void snd_init()
		{
			if (snd_obj != null) return;
			snd_obj = new GameObject("SndDrv");
			src = new AudioSource[CH_MAX];
			for (int i = 0; i < CH_MAX; i++) {
				src[i] = snd_obj.AddComponent<AudioSource>();
				src[i].playOnAwake = false;
				ch_no[i] = -1;
			}
			vol_apply();
		}

		static void vol_apply()
		{
			for (int i = 0; i < CH_MAX; i++) {
				// The jingle channel takes the effect volume, like channels 1-2.
				if (i == AudioTable.CH_BGM) src[i].volume = bgm_vol;
				else if (i == CH_VOICE) src[i].volume = voice_vol;
				else src[i].volume = se_vol;
			}
		}

		static AudioClip clip_load(string name, string bundle_name)
		{
			return sysFile.res_load(name, bundle_name, typeof(AudioClip)) as AudioClip;
		}

		/// <summary>
		/// A failed load leaves the slot null, so the next call tries again; numbers from SeMax up
		/// are voices and load through the game's voice bundle.
		/// </summary>
		static AudioClip slot_get(int no)
		{
			if (slot_clip[no] == null) {
				string bundle_name = null;
				if (no >= Glb.Def.SeMax && Glb.Wk.game_system != null) {
					bundle_name = Glb.Wk.game_system.get_bvoice_bundle_name();
				}
				if (slot_name[no] == null) slot_name[no] = Glb.GTbl.sample_table[no];
				slot_clip[no] = clip_load(slot_name[no], bundle_name);
			}
			return slot_clip[no];
		}

		static void ch_play(int ch, AudioClip clip, int no, bool loop)
		{
			src[ch].Stop();
			src[ch].clip = clip;
			src[ch].loop = loop;
			// Cleared before the null check, so a missing clip leaves the channel silent and
			// marked idle.
			ch_no[ch] = -1;
			if (clip != null) {
				src[ch].Play();
				ch_no[ch] = no;
			}
		}

		// Clears a channel whose sound has ended; true while it still plays.
		static bool ch_chk(int ch)
		{
			if (src[ch].isPlaying) return true;
			src[ch].clip = null;
			ch_no[ch] = -1;
			return false;
		}

		public static void bgm_req(int no)
		{
			snd_init();
			// The track already playing goes on.
			if (ch_no[AudioTable.CH_BGM] == no && src[AudioTable.CH_BGM].isPlaying) return;
			string bundle_name = null;
			if (Glb.Wk.game_system != null) {
				bundle_name = Glb.Wk.game_system.get_bgm_bundle_name();
			}
			// Track 7 loads "bgm_007" and loops.
			ch_play(AudioTable.CH_BGM, clip_load(string.Format("bgm_{0:D3}", no), bundle_name), no, true);
		}

		public static void se_req(int no, int ch)
		{
			snd_init();
			ch_play(ch, slot_get(no), no, false);
		}

		public static void se_stop(int ch)
		{
			snd_init();
			src[ch].Stop();
			src[ch].clip = null;
			ch_no[ch] = -1;
		}

		// 0..1 each; -1 leaves that one as it is.
		public static void vol_set(float bgm, float se, float voice)
		{
			snd_init();
			if (bgm >= 0) bgm_vol = bgm;
			if (se >= 0) se_vol = se;
			if (voice >= 0) voice_vol = voice;
			vol_apply();
		}

		// Registers n table entries from no; voi_trans loads them.
		public static void voi_table_set(string[] table, int no, int n)
		{
			// Indexed by absolute sound number, so table needs at least no+n entries and no+n must
			// not pass SeMax2; unchanged names keep their cached clips.
			for (int i = no; i < no + n; i++) {
				if (slot_name[i] != table[i]) {
					slot_name[i] = table[i];
					slot_clip[i] = null;
				}
			}
		}

		public static void voi_trans()
		{
			for (int i = 0; i < Glb.Def.SeMax2; i++) {
				// Loads only named slots not yet cached.
				if (slot_name[i] != null && slot_clip[i] == null) {
					slot_get(i);
				}
			}
		}

		public static void voi_trans_name(string name)
		{
			trans_clip = clip_load(name, null);
		}

		// no >= 0: a table voice; -1: voice_data; -2: the clip from voi_trans_name.
		public static void voice_req(int no)
		{
			snd_init();
			AudioClip clip;
			if (no >= 0) clip = slot_get(no);
			else if (no == -1) clip = voice_data;
			else clip = trans_clip;
			ch_play(CH_VOICE, clip, (no >= 0) ? no : -1, false);
		}

		public static void voice_stop()
		{
			snd_init();
			src[CH_VOICE].Stop();
			ch_chk(CH_VOICE);
		}

		public static bool voice_isplaying()
		{
			snd_init();
			return src[CH_VOICE].isPlaying;
		}

		// Per-frame checks: an ended voice drops its one-off clip.
		public static bool voice_play_chk()
		{
			snd_init();
			if (ch_chk(CH_VOICE)) return true;
			// Dropped whenever the voice channel is idle, so a later voice_req(-2) plays nothing
			// until voi_trans_name loads again.
			trans_clip = null;
			return false;
		}

		public static bool jingle_play_chk()
		{
			snd_init();
			return ch_chk(CH_JINGLE);
		}

		public static void snd_dat_release(int no)
		{
			// src is null before the first snd_init; the slot is cleared either way.
			if (src != null) {
				for (int i = 0; i < CH_MAX; i++) {
					// The BGM channel holds a track number, not a slot number, so it is skipped.
					if (ch_no[i] == no && i != AudioTable.CH_BGM) {
						src[i].Stop();
						ch_chk(i);
					}
				}
			}
			slot_clip[no] = null;
			slot_name[no] = null;
		}

		// Per-frame tick for the BGM and effect channels.
		public static void snd_drv_ctrl()
		{
			snd_init();
			// Covers only channels 0-2; jingles and voice are cleared by their own checks.
			for (int i = 0; i < CH_JINGLE; i++) {
				ch_chk(i);
			}
		}
	}
}
