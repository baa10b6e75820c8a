using System;
using System.IO;
using UnityEngine;
using Xunit;

// The title menu's own jobs, each run from the program's start through the player's host loop.
public class TitleTests : GameTest
{
	readonly Host host;

	public TitleTests()
	{
		host = new Host(save);
		Play.FirstRunToTitle(host);
		host.Run(30);
	}

	gameSystem.GameLib App => host.App;

	// The system record (record 0) as saved: sys_save byte by byte.
	sbyte Saved(int idx) => (sbyte)File.ReadAllBytes(Path.Combine(save, "mem", "savedata0"))[idx];

	// Option rows sit 102 pixels apart from y 171, four to a page; a first tap on a row selects
	// it, a tap on its value window (x 443..863) changes it. The page arrow is at the right.
	void OpenOptions()
	{
		Play.ChooseTitleItem(host, 3);
		Assert.True(Play.RunUntil(host, 19, 30));
		host.Run(20);
	}

	void NextOptionPage()
	{
		host.Tap(920, 270);
		host.Run(30);
	}

	void ChangeOptionRow(int slot)
	{
		host.Tap(200, 206 + slot * 102);
		host.Run(3);
		host.Tap(650, 206 + slot * 102);
		host.Run(3);
	}

	[Fact]
	public void OptionsChangeTheTextSpeedAndSaveItOnLeaving()
	{
		OpenOptions();
		sbyte before = App.sys_save[6];
		NextOptionPage();
		ChangeOptionRow(0);		// row 4, text speed
		host.Key(KeyCode.Escape);
		Assert.True(Play.RunUntil(host, 7, 60));
		Assert.Equal(1 - before, App.sys_save[6]);
		Assert.Equal(1 - before, Saved(6));
		Assert.Equal(App.sys_save[6] == 1 ? 10 : 5, App.scr_msg_cnt_add);
	}

	[Fact]
	public void OptionsResetTheVolumesAfterAsking()
	{
		OpenOptions();
		host.Tap(800, 206);		// on the music bar
		host.Run(3);
		Assert.NotEqual(50, App.sys_save[2]);
		ChangeOptionRow(3);		// reset volume: a question
		Assert.Equal(1, App.selSubMnu);
		host.Tap(666, 363);		// yes
		host.Run(3);
		Assert.Equal(0, App.selSubMnu);
		Assert.Equal(50, App.sys_save[2]);
		Assert.Equal(50, Saved(2));
		Assert.Equal(75, Saved(27));
	}

	[Fact]
	public void OptionsPlaceThePad()
	{
		OpenOptions();
		NextOptionPage();
		NextOptionPage();
		ChangeOptionRow(1);		// row 9, pad position: its own screen
		Assert.Equal(1, App.sub_menu_flg);
		host.Tap(250, 300);		// in the pad area
		host.Run(3);
		host.Tap(719, 378);		// confirm
		host.Run(3);
		Assert.Equal(0, App.sub_menu_flg);
		short x = (short)(Saved(200) & 0xff | Saved(201) << 8);
		short y = (short)(Saved(202) & 0xff | Saved(203) << 8);
		Assert.NotEqual(0, x);
		Assert.NotEqual(0, y);
		Assert.Equal(App.sys_save[200], Saved(200));
		Assert.Equal(App.sys_save[202], Saved(202));
		Assert.Equal(19, App.gamPha);
	}

	[Fact]
	public void HelpOpensATopicScrollsItAndCloses()
	{
		Play.ChooseTitleItem(host, 4);
		Assert.True(Play.RunUntil(host, 18, 30));
		host.Run(20);
		host.Tap(265, 161);		// the first topic, already under the cursor: opens it
		host.Run(5);
		Assert.Equal(1, App.sys_menu_pha);
		Assert.Equal("Controls", App.menu_title);
		Play.Drag(host, 480, 500, 200);
		host.Run(10);
		Assert.True(App.help_idx_sta > 0);
		host.Key(KeyCode.Escape);		// back to the topics
		host.Run(5);
		Assert.Equal(0, App.sys_menu_pha);
		Assert.Equal(18, App.gamPha);
		host.Key(KeyCode.Escape);		// back to the title
		Assert.True(Play.RunUntil(host, 7, 60));
	}

	[Fact]
	public void ReviewOpensTheStorePageAndReturns()
	{
		Play.ChooseTitleItem(host, 5);
		Assert.True(Play.RunUntil(host, 0x51, 30));
		host.Run(20);
		host.Tap(480, 360);		// "Write a review", under the cursor
		Assert.True(Play.RunUntil(host, 7, 60));
		Assert.Contains("market://details?id=YOUR_APP_ID", EngineHost.OpenedUrls);
		Assert.Equal(1, Saved(gameSystem.KEY_DIR_18));	// reviewed
	}

	[Fact]
	public void ContactPageIsAskedForAndTheTitleGoesOn()
	{
		host.Tap(480, 320);
		host.Run(30);
		Assert.True(Binding.news_open);
		host.Tap(840, 22);		// Help/Contact, top right
		host.Run(3);
		Assert.Equal("YOUR_APP_ID", Binding.page_req);
		Assert.Equal(7, App.gamPha);
		host.Run(20);
		Assert.True(Binding.news_open);
	}

	[Fact]
	public void WebPageIconAsksForThePageAndRebuildsTheTitle()
	{
		host.Tap(480, 320);
		host.Run(30);
		host.Tap(100, 30);		// the icon, top left
		host.Run(3);
		Assert.StartsWith("fb://", Binding.page_req);
		Assert.True(Play.RunUntil(host, 7, 30));
		Assert.NotEqual(-1, App.logo_cnt);	// the title starts over, its menu closed
	}

	// New game at Normal difficulty, on to the field (phase 13).
	void StartNewGame()
	{
		Play.ChooseTitleItem(host, 0);
		host.Run(20);
		host.Tap(356, 421);		// Normal, under the cursor
		Assert.True(Play.RunUntil(host, 13, 300));
		host.Run(20);
	}

	// A tap beside the player walks there; stopping makes the quick save (record 5).
	int[] WalkRight()
	{
		int[] from = { App.gchr_x[App.plyIdx], App.gchr_y[App.plyIdx] };
		host.Tap(600, 320);
		host.Run(30);
		int[] to = { App.gchr_x[App.plyIdx], App.gchr_y[App.plyIdx] };
		Assert.NotEqual(from, to);
		return to;
	}

	// The game started again on the same storage, at the title menu.
	Host Restart()
	{
		Host again = new Host(save);
		Assert.True(Play.RunUntil(again, 7, 1500));
		again.Run(30);
		return again;
	}

	[Fact]
	public void ContinueResumesFromTheQuickSave()
	{
		StartNewGame();
		int[] walked = WalkRight();
		Assert.True(File.Exists(Path.Combine(save, "mem", "savedata5")));
		Host again = Restart();
		Assert.Equal(1, again.App.selNum);		// the cursor starts on Continue
		Play.ChooseTitleItem(again, 1);
		Assert.True(Play.RunUntil(again, 13, 300));
		again.Run(20);
		Assert.Equal(walked, new int[] { again.App.gchr_x[again.App.plyIdx], again.App.gchr_y[again.App.plyIdx] });
		Assert.Equal(1, again.App.scr_flg[140]);	// Normal
	}

	[Fact]
	public void LoadFromTheTitleLoadsTheChosenFile()
	{
		StartNewGame();
		int[] start = { App.gchr_x[App.plyIdx], App.gchr_y[App.plyIdx] };
		host.Tap(900, 60);		// the save button on the field
		host.Run(20);
		host.Tap(480, 455);		// File 1: Save
		host.Run(10);
		host.Tap(666, 363);		// Yes
		host.Run(30);
		Assert.True(File.Exists(Path.Combine(save, "mem", "savedata2")));
		host.Key(KeyCode.Escape);
		host.Run(20);
		host.Key(KeyCode.Escape);
		host.Run(20);
		WalkRight();		// the quick save is elsewhere now
		Host again = Restart();
		Play.ChooseTitleItem(again, 2);
		Assert.True(Play.RunUntil(again, 21, 30));
		again.Run(10);
		again.Tap(480, 455);		// File 1: Load
		again.Run(5);
		again.Tap(666, 363);		// Yes
		Assert.True(Play.RunUntil(again, 13, 300));
		again.Run(20);
		Assert.Equal(start, new int[] { again.App.gchr_x[again.App.plyIdx], again.App.gchr_y[again.App.plyIdx] });
	}

	[Fact]
	public void BackKeyAsksToQuitNoReturnsYesQuits()
	{
		host.Key(KeyCode.Escape);
		host.Run(5);
		Assert.Equal(3, App.game_end_flg);
		host.Tap(294, 363);		// No, under the cursor
		host.Run(5);
		Assert.Equal(0, App.game_end_flg);
		Assert.False(EngineHost.QuitRequested);
		host.Run(10);
		Assert.Equal(7, App.gamPha);
		host.Key(KeyCode.Escape);
		host.Run(5);
		host.Tap(666, 363);		// Yes: moves the cursor, then decides
		host.Run(2);
		Assert.False(EngineHost.QuitRequested);
		host.Tap(666, 363);
		Assert.True(EngineHost.QuitRequested);
	}
}
