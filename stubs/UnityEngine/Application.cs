// Stand-in for the Unity engine (UnityEngine, Unity 4 shape), plain: it lets the game's code run,
// it does not render. The application, the device and the clock: what the game asks of them is
// recorded in EngineHost (URLs opened, quit asked, movies, vibrations) and nothing is shown.
using System;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0, WindowsPlayer = 2, WindowsWebPlayer = 5, WindowsEditor = 7, Android = 11
	}

	public enum FullScreenMovieControlMode { CancelOnInput = 2 }
	public enum FullScreenMovieScalingMode { AspectFill = 2, Fill = 3 }

	public static class Application
	{
		public static RuntimePlatform platform { get { return EngineHost.Platform; } }

		// Opens nothing; the URL is noted in EngineHost.OpenedUrls.
		public static void OpenURL(string url) { EngineHost.OpenedUrls.Add(url); }

		// Sets EngineHost.QuitRequested; the host ends the run.
		public static void Quit() { EngineHost.QuitRequested = true; }
	}

	public static class Handheld
	{
		// Shows nothing; the file is noted in EngineHost.Movies.
		public static void PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
		{
			EngineHost.Movies.Add(path);
		}

		public static void Vibrate() { EngineHost.Vibrations++; }
	}

	public static class SystemInfo
	{
		public static string operatingSystem { get { return Environment.OSVersion.VersionString; } }
		public static string graphicsDeviceName { get { return "Null Device"; } }
	}

	// Set by the host at each frame (EngineHost.BeginFrame).
	public static class Time
	{
		public static float time { get; internal set; }
		public static float realtimeSinceStartup { get; internal set; }
	}
}
