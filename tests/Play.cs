using System;
using System.IO;
using UnityEngine;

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

	// A finger put down at (x, y0), moved to (x, y1) over the given frames, held there a moment
	// and lifted: a slow drag, with no flick.
	public static void Drag(Host host, int x, int y0, int y1, int frames = 30)
	{
		Finger(host, x, y0, TouchPhase.Began);
		for (int i = 1; i <= frames; i++)
			Finger(host, x, y0 + (y1 - y0) * i / frames, TouchPhase.Moved);
		for (int i = 0; i < 5; i++)
			Finger(host, x, y1, TouchPhase.Stationary);
		Finger(host, x, y1, TouchPhase.Ended);
		EngineHost.SetTouches();
	}

	static void Finger(Host host, int x, int y, TouchPhase phase)
	{
		EngineHost.SetTouches(new Touch { fingerId = 0, position = new Vector2(x, EngineHost.ScreenHeight - y), phase = phase });
		host.Step();
	}

	// On the title menu (phase 7): the first tap opens the menu drum; then the drum is dragged
	// until the item (0 New game, 1 Continue, 2 Load, 3 Options, 4 Help, 5 Review) sits in its
	// middle row (60 pixels a row, either way round), and that row is tapped.
	public static void ChooseTitleItem(Host host, int item)
	{
		if (host.App.logo_cnt != -1)
		{
			host.Tap(480, 320);
			host.Run(10);
		}
		int at = Array.IndexOf(host.App.have_item_list, (short)item, 0, host.App.have_item_list_max);
		int rows = at - host.App.itemIdx;
		int count = host.App.have_item_list_max;
		if (rows > count / 2) rows -= count;		// the drum loops: the shorter way round
		if (rows < -count / 2) rows += count;
		if (rows != 0)
		{
			Drag(host, 480, 484, 484 - rows * 60);
			host.Run(20);
		}
		host.Tap(480, 484);
		host.Run(5);
	}
}
