// Stand-in for the Unity engine (UnityEngine, Unity 4 shape), plain: it lets the game's code run,
// it does not render. Input as the host sets it (EngineHost): keys, mouse, touches, pad buttons
// and axes. A key or mouse button is "down" in the first frame it is held and "up" in the first
// frame after it is let go; frames begin at EngineHost.BeginFrame.
using System.Collections.Generic;

namespace UnityEngine
{
	// Unity's own numbering (ASCII for the keys that have it).
	public enum KeyCode
	{
		None = 0, Return = 13, Escape = 27,
		A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
		N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, PageUp = 280, PageDown = 281,
		F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, F6 = 287,
		LeftShift = 304, Menu = 319
	}

	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		// What the host holds now, and the frame's view of it (this frame, last frame).
		internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		internal static HashSet<KeyCode> now = new HashSet<KeyCode>(), before = new HashSet<KeyCode>();
		internal static bool mouseHeld, mouseNow, mouseBefore;
		internal static Vector3 mouse;
		internal static Touch[] heldTouches = new Touch[0], touches = new Touch[0];
		internal static readonly Dictionary<string, bool> buttons = new Dictionary<string, bool>();
		internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

		internal static void NextFrame()
		{
			before = now;
			now = new HashSet<KeyCode>(held);
			mouseBefore = mouseNow;
			mouseNow = mouseHeld;
			touches = (Touch[])heldTouches.Clone();
		}

		internal static void Clear()
		{
			held.Clear(); now.Clear(); before.Clear();
			mouseHeld = mouseNow = mouseBefore = false;
			mouse = new Vector3(0f, 0f, 0f);
			heldTouches = new Touch[0]; touches = new Touch[0];
			buttons.Clear(); axes.Clear();
		}

		public static bool GetKey(KeyCode key) { return now.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return now.Contains(key) && !before.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return !now.Contains(key) && before.Contains(key); }

		// Button 0 (left) is the only one the host presses.
		public static bool GetMouseButton(int button) { return button == 0 && mouseNow; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && mouseNow && !mouseBefore; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && !mouseNow && mouseBefore; }

		// Pixels from the bottom-left corner, z 0.
		public static Vector3 mousePosition { get { return mouse; } }

		public static int touchCount { get { return touches.Length; } }
		public static Touch GetTouch(int index) { return touches[index]; }

		public static bool GetButton(string buttonName)
		{
			bool b;
			return buttons.TryGetValue(buttonName, out b) && b;
		}

		public static float GetAxisRaw(string axisName)
		{
			float v;
			return axes.TryGetValue(axisName, out v) ? v : 0f;
		}
	}
}
