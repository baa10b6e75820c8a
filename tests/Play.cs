using System;
using System.IO;
using System.Reflection;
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

	// First run: the notice, the download, the download's end, the logo.
	public static void FirstRunToTitle(Host host)
	{
		FirstRunToDownload(host);
		while (host.App.gamMod != 31 && host.Frame < 2000) host.Step();
		host.Run(20);
		host.Tap(480, 420);
		RunUntil(host, 7);
	}

	// First run: the notice (a tap anywhere, accepted after 3 seconds), the analytics question
	// (the second answer), the download offer (the first choice taken).
	public static void FirstRunToDownload(Host host)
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

	// Battle steps (BattleTests).

	// From the title menu: New game at Normal difficulty (already marked, so one tap decides), up
	// to the first map (phase 13).
	public static bool NewGameToField(Host host)
	{
		ChooseTitleItem(host, 0);
		if (!RunUntil(host, 57, 30))
			return false;
		host.Run(10);
		host.Tap(355, 420);
		return RunUntil(host, 13, 300);
	}

	// A finger held at (x, y) while the game stays in phase pha, at most the given frames: on the
	// field the hero walks toward it, a cell at a time.
	public static void Hold(Host host, int x, int y, int frames, int pha)
	{
		Finger(host, x, y, TouchPhase.Began);
		for (int i = 0; i < frames && host.App.gamPha == pha; i++)
			Finger(host, x, y, TouchPhase.Stationary);
		Finger(host, x, y, TouchPhase.Ended);
		EngineHost.SetTouches();
	}

	// On the field (phase 13): walks toward (x0, y0) and then toward (x1, y1), hold after hold,
	// until a random encounter starts a battle (phase 34); false if none within max frames.
	public static bool WalkUntilBattle(Host host, int x0, int y0, int frames0, int x1, int y1, int frames1, int max = 4000)
	{
		int end = host.Frame + max;
		while (host.Frame < end && host.App.gamPha == 13)
		{
			Hold(host, x0, y0, frames0, 13);
			Hold(host, x1, y1, frames1, 13);
		}
		return RunUntil(host, 34, 200);
	}

	// The area that the game registered (sys_key_req) for key: x, y, width, height; null if none.
	public static long[] KeyArea(int key)
	{
		long[,] keys = (long[,])typeof(gameSystem).GetField("sys_button_key", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		for (int i = 0; i < keys.GetLength(0); i++)
			if (keys[i, 11] == key && keys[i, 12] != -1)
				return new long[] { keys[i, 0], keys[i, 1], keys[i, 2], keys[i, 3] };
		return null;
	}

	// Taps the middle of the area registered for key; false if none.
	public static bool TapKey(Host host, int key)
	{
		long[] a = KeyArea(key);
		if (a == null)
			return false;
		host.Tap((int)(a[0] + a[2] / 2), (int)(a[1] + a[3] / 2));
		return true;
	}

	// In battle: runs frames until the party's command input (btl_pha 2) shows its buttons, tapping
	// away the chart that comes first; false if the battle ended or max frames passed.
	public static bool WaitForCommand(Host host, int max = 1500)
	{
		int end = host.Frame + max;
		while (host.Frame < end && host.App.gamPha == 34 && (host.App.btl_pha != 2 || KeyArea(14) == null || host.App.btl_menu_move_time != 0))
		{
			if (host.App.btl_pha == 38)
				host.Tap(480, 320);
			else
				host.Step();
		}
		host.Run(2);
		return host.App.gamPha == 34 && host.App.btl_pha == 2;
	}

	// A command button (0 attack, 1 art, 2 combination, 3 repeat, 4 magic, 5 item, 6 guard, 7 auto):
	// the first tap on another button only moves the cursor there, the second decides.
	public static void Command(Host host, int cmd)
	{
		for (int i = 0; i < 2 && host.App.btl_pha == 2; i++)
		{
			TapKey(host, 14 + cmd);
			host.Run(5);
		}
	}

	// Choosing an enemy (btl_pha 7): taps the first enemy area shown (keys 19..27).
	public static bool TapEnemy(Host host)
	{
		for (int key = 19; key <= 27; key++)
			if (TapKey(host, key))
				return true;
		return false;
	}

	// Attacks the first enemy at every command input and taps through the results, until the
	// battle is over (the game leaves phase 34); false if still fighting after max frames.
	public static bool FightByAttacking(Host host, int max = 8000)
	{
		int end = host.Frame + max;
		while (host.Frame < end && host.App.gamPha == 34)
		{
			if (host.App.btl_result_flg)
				host.Tap(480, 320);
			else if (host.App.btl_pha == 38)
				host.Tap(480, 320);
			else if (host.App.btl_pha == 2 && KeyArea(14) != null && host.App.btl_menu_move_time == 0)
				Command(host, 0);
			else if (host.App.btl_pha != 7 || !TapEnemy(host))
				host.Step();
		}
		return host.App.gamPha != 34;
	}

	// A value the game keeps in two shorts (sint_get): low word unsigned, high word signed.
	public static int Pair(short[] v, int idx) => (v[idx] & 0xffff) + v[idx + 1] * 0x10000;

	// On the first map: the shopkeeper (17, 13): buy, the first row (herbs), one, yes, and out.
	public static void BuyAHerb(Host host)
	{
		Xunit.Assert.True(Talk(host, 17, 13));
		Page(host);
		Answer(host, 0);
		Xunit.Assert.True(TapKey(host, 14));
		host.Run(5);
		host.Tap(471, 366);
		host.Run(5);
		Xunit.Assert.True(TapKey(host, 15));
		host.Run(5);
		Xunit.Assert.True(TapKey(host, 14));
		host.Run(5);
		Xunit.Assert.True(TapKey(host, 8));
		host.Run(20);
		Page(host);
		host.Run(10);
	}

	// Field menu steps (MenuTests).

	// On the field (phase 13), standing still: the menu button (soft key 1, right edge) opens the
	// field main menu; false if it did not open.
	public static bool OpenFieldMenu(Host host)
	{
		host.Tap(900, 360);
		host.Run(10);
		return host.App.mnuFlg != 0 && host.App.menu_act_time == 0;
	}

	// In the field main menu: the row's icon (touch key 14 + row; 0 status, 1 tactics, 2 items,
	// 3 skills, 4 quests, 5 help, 6 equipment, 7 customise, 8 monster book, 9 shop, 10 system,
	// 11 combination skills): the first tap moves the cursor there, the second opens it.
	public static void OpenMenuRow(Host host, int row)
	{
		if (host.App.selMnu != row)
		{
			TapKey(host, 14 + row);
			host.Run(2);
		}
		TapKey(host, 14 + row);
		host.Run(10);
	}

	// World steps (WorldTests).

	// On the field: taps the middle of map cell (cx, cy) where it is on the screen (60-pixel
	// cells) and runs the given frames.
	public static void TapCell(Host host, int cx, int cy, int frames = 40)
	{
		host.Tap(cx * 60 + 30 - host.App.scr_x, cy * 60 + 30 - host.App.scr_y);
		host.Run(frames);
	}

	// A field of the game's own (gameSystem's private state, such as the notice or ad flags).
	public static object Field(Host host, string name) =>
		typeof(gameSystem).GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static).GetValue(host.Game);

	// Event steps (EventTests).

	// On the field: taps the character on map cell (cx, cy); the hero walks up to it and its event
	// starts. False if no event has started within max frames.
	public static bool Talk(Host host, int cx, int cy, int max = 150)
	{
		TapCell(host, cx, cy, 0);
		for (int i = 0; i < max && host.App.scr_flg[36] == 0; i++)
			host.Step();
		host.Run(10);
		return host.App.scr_flg[36] != 0;
	}

	// A message page: a tap shows the rest of it, the next one turns to the next page or ends the
	// message; taps go on (at most 4) until the page has changed (a tap can fall in the frames when
	// the game takes no keys).
	public static void Page(Host host)
	{
		gameSystem.GameLib app = host.App;
		string page = app.scr_msg_idx + "/" + app.scr_msg_wait + "/" + app.scr_msg[0] + app.scr_msg[1] + app.scr_msg[2];
		for (int i = 0; i < 4 && page == app.scr_msg_idx + "/" + app.scr_msg_wait + "/" + app.scr_msg[0] + app.scr_msg[1] + app.scr_msg[2]; i++)
		{
			host.Tap(480, 500);
			host.Run(10);
		}
	}

	// A message's choice (option 0 the first row, touch key 14 + option): the first tap on a row
	// other than the marked one only moves the mark, the next takes it; then the answer's page.
	public static void Answer(Host host, int option)
	{
		for (int i = 0; i < 2 && host.App.scr_msg_wait == 2 && host.App.scr_msg_sel_wait == 0; i++)
		{
			TapKey(host, 14 + option);
			host.Run(2);
		}
		host.Run(30);
	}

	// The game's language: the static gameSystem.japan (false, English, unless a test asks).
	public static void Japanese(bool on) =>
		typeof(gameSystem).GetField("japan", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, on);

	// A field of the game's shared draw state (gameSystem.shared_data: bgm_no, ...).
	public static object Shared(Host host, string name)
	{
		object shared = Field(host, "shared_data");
		return shared.GetType().GetField(name).GetValue(shared);
	}
}
