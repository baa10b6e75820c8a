// Stand-in for the Unity engine (UnityEngine, Unity 4 shape), plain: it lets the game's code run,
// it does not render. EngineHost is not Unity's: it is where the host (the player program and the
// tests) drives the engine that Unity's player would run: folders, screen, clock, input,
// coroutines, and what the game asked of the device.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class EngineHost
	{
		// The Resources folder that Resources.Load reads; at first the one beside the program.
		public static string ResourcesPath = System.IO.Path.Combine(System.AppContext.BaseDirectory, "Resources");
		// The folder standing for the download server that WWW reads (null: every request fails).
		public static string ServerPath;
		// The screen in pixels (Camera.pixelWidth/pixelHeight are viewport shares of it).
		public static int ScreenWidth = 960, ScreenHeight = 640;
		// What Application.platform answers: the game's own, Android, at first (it then reads pad
		// directions from the axes "AndroidDpadX/Y"; a desktop platform reads the arrow keys).
		public static RuntimePlatform Platform = RuntimePlatform.Android;

		// Set by Application.Quit.
		public static bool QuitRequested;
		// Application.OpenURL's URLs, Handheld.PlayFullScreenMovie's files, Handheld.Vibrate's count.
		public static readonly List<string> OpenedUrls = new List<string>();
		public static readonly List<string> Movies = new List<string>();
		public static int Vibrations;

		// Starts a frame at `time` seconds: sets Time.time and Time.realtimeSinceStartup, takes in
		// the input set since the last frame (so key/mouse down and up hold for this one frame) and
		// moves the playing animations of the scene on by the time passed.
		public static void BeginFrame(float time)
		{
			float dt = time - Time.time;
			Time.time = time;
			Time.realtimeSinceStartup = time;
			Input.NextFrame();
			if (dt <= 0f) return;
			foreach (GameObject go in GameObject.scene.ToArray())
				if (!go.destroyed && go.activeInHierarchy) {
					Animation a = go.GetComponent<Animation>();
					if (a != null && a.enabled) a.Tick(dt);
				}
		}

		// Holds or lets go of a key, from the next BeginFrame on.
		public static void SetKey(KeyCode key, bool down)
		{
			if (down) Input.held.Add(key);
			else Input.held.Remove(key);
		}

		// The mouse (pixels from the bottom-left corner) and its left button, from the next
		// BeginFrame on.
		public static void SetMouse(float x, float y, bool leftDown)
		{
			Input.mouse = new Vector3(x, y, 0f);
			Input.mouseHeld = leftDown;
		}

		// The touches that Input reports from the next BeginFrame on, until set again (none: no
		// touch). Each gives its fingerId, position (bottom-left origin) and phase.
		public static void SetTouches(params Touch[] touches)
		{
			Input.heldTouches = (Touch[])touches.Clone();
		}

		// Pad buttons and axes that Input.GetButton/GetAxisRaw read by name, at once.
		public static void SetButton(string name, bool down) { Input.buttons[name] = down; }
		public static void SetAxis(string name, float value) { Input.axes[name] = value; }

		// Resumes every kept coroutine once (those started this frame wait for the next), as
		// Unity does after Update.
		public static void StepCoroutines() { MonoBehaviour.StepAll(); }

		// For tests: destroys every GameObject, drops the coroutines, input, clock, Resources cache
		// and records. Folders, screen and platform stay.
		public static void Reset()
		{
			foreach (GameObject go in GameObject.scene.ToArray()) Object.Destroy(go);
			GameObject.scene.Clear();
			MonoBehaviour.running.Clear();
			Input.Clear();
			Time.time = 0f;
			Time.realtimeSinceStartup = 0f;
			Resources.Clear();
			QuitRequested = false;
			OpenedUrls.Clear();
			Movies.Clear();
			Vibrations = 0;
		}
	}
}
