using System;
using System.IO;

// Steps shared by the tests: the taps a player makes on the way to the title menu.
public static class Play
{
	public static string NewSaveFolder() => Path.Combine(Path.GetTempPath(), "game_" + Guid.NewGuid().ToString("N"));

	// Runs frames until the game's phase is pha, at most max frames; false if it never got there.
	public static bool RunUntil(Host host, int pha, int max = 600)
	{
		for (int i = 0; i < max && host.App.gamPha != pha; i++)
			host.Step();
		return host.App.gamPha == pha;
	}

	// First run: the notice (a tap anywhere, accepted after 3 seconds), the analytics question
	// (the second answer), the download offer (the first choice), the download's end, the logo.
	public static void FirstRunToTitle(Host host)
	{
		RunUntil(host, 79);
		host.Run(100);
		host.Tap(480, 320);
		RunUntil(host, 111);
		host.Run(40);
		host.Tap(480, 570);
		RunUntil(host, 61);
		while (host.App.gamMod != 26 && host.Frame < 2000) host.Step();
		host.Run(10);
		host.Tap(480, 310);
		while (host.App.gamMod != 31 && host.Frame < 2000) host.Step();
		host.Run(20);
		host.Tap(480, 420);
		RunUntil(host, 7);
	}
}
