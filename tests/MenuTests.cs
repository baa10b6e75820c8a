using System;
using System.IO;
using UnityEngine;
using Xunit;

// The field main menu's rows, each opened from a new game on the field through the player's host
// loop, doing its work and closing.
public class MenuTests : IDisposable
{
	readonly string save = Play.NewSaveFolder();
	readonly Host host;

	public MenuTests()
	{
		host = new Host(save);
		Play.FirstRunToTitle(host);
		host.Run(30);
		Assert.True(Play.NewGameToField(host));
		host.Run(20);
	}

	public void Dispose()
	{
		if (Directory.Exists(save))
			Directory.Delete(save, true);
	}

	gameSystem.GameLib App => host.App;

	void Back()
	{
		host.Key(KeyCode.Escape);
		host.Run(10);
	}

	[Fact]
	public void StatusShowsTheMemberTurnsItsPageAndCloses()
	{
		Assert.True(Play.OpenFieldMenu(host));
		Play.OpenMenuRow(host, 0);
		Assert.Equal("Status", App.menu_title);
		Assert.Equal(0x30, App.mnuFlg);
		host.Tap(920, 270);		// the next-page arrow: the personal page
		host.Run(30);
		Assert.Equal(1, App.selGrp);
		Play.TapKey(host, 22);		// the first of the three buttons: skills
		host.Run(10);
		Assert.Equal("Energi", App.menu_title);
		Back();
		Assert.Equal("Status", App.menu_title);
		Back();
		Assert.Equal(0x20, App.mnuFlg);		// the main menu again
		Back();
		Assert.Equal(0, App.mnuFlg);
		Assert.Equal(13, App.gamPha);
	}
}
