using System;
using System.IO;
using System.Reflection;
using UnityEngine;

// Does the engine player's part and no more: builds the scene objects that the game finds by
// name, adds gameSystem, calls its messages each frame, sets Input and Time, steps coroutines.
public class Host
{
	public const float FrameTime = 1f / 30f;
	public gameSystem Game;
	public int Frame;
	float time;

	// saveDir: the folder that stands for the phone's storage (Binding.mem_path/sdcard_path).
	public Host(string saveDir)
	{
		EngineHost.Reset();
		EngineHost.ServerPath = Path.Combine(AppContext.BaseDirectory, "server");
		Binding.folder = saveDir;

		GameObject cam = new GameObject("Main Camera");
		cam.AddComponent<Camera>();
		new GameObject("Directional light").AddComponent<Light>();
		new GameObject("Particle2").AddComponent<ParticleScript2>();
		Game = cam.AddComponent<gameSystem>();
		Message("Awake");
		Message("Start");
	}

	public gameSystem.GameLib App => Game.gameLibWork;

	// One frame: input and time, Update, then the coroutines.
	public void Step()
	{
		time += FrameTime;
		EngineHost.BeginFrame(time);
		Message("Update");
		EngineHost.StepCoroutines();
		Frame++;
	}

	public void Run(int frames)
	{
		for (int i = 0; i < frames && !EngineHost.QuitRequested; i++)
			Step();
	}

	// A key held for one frame.
	public void Key(KeyCode key)
	{
		EngineHost.SetKey(key, true);
		Step();
		EngineHost.SetKey(key, false);
		Step();
	}

	// A tap at (x, y) in the game's 960x640 space, origin top left: touch down one frame, up the next.
	public void Tap(int x, int y)
	{
		Vector2 p = new Vector2(x, EngineHost.ScreenHeight - y);
		EngineHost.SetTouches(new Touch { fingerId = 0, position = p, phase = TouchPhase.Began });
		Step();
		EngineHost.SetTouches(new Touch { fingerId = 0, position = p, phase = TouchPhase.Ended });
		Step();
		EngineHost.SetTouches();
	}

	public void Pause(bool pause) => Message("OnApplicationPause", pause);

	void Message(string name, params object[] args)
	{
		MethodInfo m = typeof(gameSystem).GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
		if (m != null)
			m.Invoke(Game, args);
	}
}
