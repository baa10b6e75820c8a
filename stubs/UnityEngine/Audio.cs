// Stand-in for the Unity engine (UnityEngine, Unity 4 shape), plain: it lets the game's code run,
// it does not play sound. A source keeps its clip, volume and loop, and counts as playing from
// Play until Stop, or, when it does not loop, until the clip's length has passed in game time.
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		// Seconds; taken from a WAV file's header, 0 for other files.
		internal readonly float length;

		internal AudioClip(string name, float length)
		{
			this.name = name;
			this.length = length;
		}

		internal static float WavLength(byte[] d)
		{
			if (d == null || d.Length < 12 || d[0] != 'R' || d[1] != 'I' || d[2] != 'F' || d[3] != 'F') return 0f;
			int byteRate = 0, i = 12;
			while (i + 8 <= d.Length) {
				int size = d[i + 4] | (d[i + 5] << 8) | (d[i + 6] << 16) | (d[i + 7] << 24);
				string id = System.Text.Encoding.ASCII.GetString(d, i, 4);
				if (id == "fmt " && i + 20 <= d.Length) byteRate = d[i + 16] | (d[i + 17] << 8) | (d[i + 18] << 16) | (d[i + 19] << 24);
				if (id == "data") return byteRate > 0 ? (float)size / byteRate : 0f;
				if (size < 0) break;
				i += 8 + size + (size & 1);
			}
			return 0f;
		}
	}

	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		public bool playOnAwake = true;
		bool playing;
		float startTime;

		public void Play()
		{
			playing = clip != null;
			startTime = Time.time;
		}

		public void Stop() { playing = false; }

		public bool isPlaying
		{
			get { return playing && clip != null && (loop || Time.time - startTime < clip.length); }
		}
	}
}
