// Stand-in for the Unity engine (UnityEngine, Unity 4 shape), plain: it lets the game's code run,
// it does not render. Legacy animation: an Animation holds the clips of its model and keeps
// each one's play state; EngineHost.BeginFrame moves the playing ones on by the frame's time.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Loop = 2, ClampForever = 8 }
	public enum QueueMode { CompleteOthers = 0 }
	public enum AnimationCullingType { AlwaysAnimate = 0, BasedOnRenderers = 1 }

	public sealed class AnimationClip : Object
	{
		internal readonly float length;
		internal readonly WrapMode wrapMode;

		internal AnimationClip(string name, float length, WrapMode wrapMode)
		{
			this.name = name;
			this.length = length;
			this.wrapMode = wrapMode;
		}
	}

	public sealed class AnimationState
	{
		internal readonly AnimationClip clip;
		internal bool enabled;
		internal float weight;
		public float time;
		public WrapMode wrapMode;
		public int layer;
		public float speed = 1f;

		internal AnimationState(AnimationClip clip)
		{
			this.clip = clip;
			wrapMode = clip.wrapMode;
		}

		public float length { get { return clip.length; } }
	}

	public sealed class Animation : Behaviour
	{
		List<AnimationState> states = new List<AnimationState>();
		List<string> queued = new List<string>();
		public AnimationClip clip;
		public bool playAutomatically = true;
		public AnimationCullingType cullingType = AnimationCullingType.AlwaysAnimate;

		// null for a name the model has no clip of, as Unity's.
		public AnimationState this[string name]
		{
			get
			{
				foreach (AnimationState s in states)
					if (s.clip.name == name) return s;
				return null;
			}
		}

		internal void AddClip(AnimationClip c)
		{
			states.Add(new AnimationState(c));
			if (clip == null) clip = c;
		}

		// Stops the others of its layer; a clip already playing goes on from where it is.
		public bool Play(string animation)
		{
			AnimationState st = this[animation];
			if (st == null) return false;
			foreach (AnimationState s in states)
				if (s != st && s.layer == st.layer) Halt(s);
			st.enabled = true;
			st.weight = 1f;
			return true;
		}

		// No blending is drawn, so a cross-fade ends where it would: at the new clip alone.
		public void CrossFade(string animation, float fadeLength) { Play(animation); }

		// Plays the clip beside the others, at the weight it blends to.
		public void Blend(string animation, float targetWeight, float fadeLength)
		{
			AnimationState st = this[animation];
			if (st == null) return;
			st.enabled = true;
			st.weight = targetWeight;
		}

		// Starts the clip once every playing clip has ended.
		public AnimationState PlayQueued(string animation, QueueMode queue)
		{
			AnimationState st = this[animation];
			if (st == null) return null;
			if (Playing()) queued.Add(animation);
			else Play(animation);
			return st;
		}

		public void Stop(string name)
		{
			AnimationState st = this[name];
			if (st != null) Halt(st);
		}

		public void Rewind(string name)
		{
			AnimationState st = this[name];
			if (st != null) st.time = 0f;
		}

		public bool IsPlaying(string name)
		{
			AnimationState st = this[name];
			return st != null && st.enabled;
		}

		static void Halt(AnimationState s)
		{
			s.enabled = false;
			s.time = 0f;
		}

		bool Playing()
		{
			foreach (AnimationState s in states)
				if (s.enabled) return true;
			return false;
		}

		// One frame: playing clips move on, a clip that plays once stops at its end, and a queued
		// clip starts when nothing else plays.
		internal void Tick(float dt)
		{
			foreach (AnimationState s in states) {
				if (!s.enabled) continue;
				s.time += dt * s.speed;
				bool once = s.wrapMode == WrapMode.Default || s.wrapMode == WrapMode.Once;
				if (once && s.time >= s.length) Halt(s);
			}
			if (queued.Count > 0 && !Playing()) {
				string next = queued[0];
				queued.RemoveAt(0);
				Play(next);
			}
		}

		internal override Component Clone()
		{
			Animation a = (Animation)base.Clone();
			a.states = new List<AnimationState>();
			a.queued = new List<string>();
			a.clip = null;
			foreach (AnimationState s in states) {
				a.AddClip(s.clip);
				AnimationState n = a.states[a.states.Count - 1];
				n.wrapMode = s.wrapMode;
				n.layer = s.layer;
			}
			a.clip = clip;
			// A copy entering the scene starts its default clip, as Unity's does on Instantiate.
			if (playAutomatically && clip != null) a.Play(clip.name);
			return a;
		}
	}
}
