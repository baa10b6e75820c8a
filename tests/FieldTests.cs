using System;
using System.IO;
using Xunit;

// A new game from the program's start, and the first map (field 0, place 0) walked through the
// player's host loop. The hero starts on cell (12, 12); a villager stands on (13, 14), a chest on
// (13, 11), and the square on (16, 16) leads to the east field (place 1). Cells are 60 pixels; a
// tap on a cell walks the hero there, or up to the character tapped on, whose event then starts.
public class FieldTests : FieldTest
{
	int HeroX => App.gchr_x[App.plyIdx];
	int HeroY => App.gchr_y[App.plyIdx];

	// The first tap shows the rest of the page, the next one closes the message.
	void CloseMessage()
	{
		host.Tap(480, 500);
		host.Run(10);
		host.Tap(480, 500);
		host.Run(10);
	}

	[Fact]
	public void NewGameStartsOnTheFirstMapAndTheHeroWalks()
	{
		Assert.Equal(13, App.gamPha);
		Assert.Equal(1, App.scr_flg[140]);		// Normal, as chosen
		Assert.Equal(0, App.mapNum);
		Assert.Equal(0, App.scr_hensu[269]);	// the hero leads the party
		Assert.Equal(720, HeroX);
		Assert.Equal(720, HeroY);

		Play.TapCell(host, 14, 12);		// two cells east
		Assert.Equal(840, HeroX);
		Assert.Equal(720, HeroY);
		Assert.Equal(13, App.gamPha);
	}

	// Field 0 loops (a hero within 10 cells of an edge of its 40 x 30 cells is moved across), and
	// its people stand clear of that: from the cell south of him the villager is talked to.
	[Fact]
	public void TheVillagerSaysHisLine()
	{
		Play.TapCell(host, 13, 15);
		Assert.Equal(780, HeroX);
		Assert.Equal(900, HeroY);
		Play.TapCell(host, 13, 14);
		Assert.Equal(900, HeroY);
		Assert.Equal("Hello. There is a chest to the north.", App.scr_msg[0]);
		Assert.Equal(1, App.scr_flg[200]);		// his event marks him talked to

		CloseMessage();
		Assert.Equal(0, App.scr_hensu[3]);		// the event is over: the hero is free again
		Assert.Equal(0, App.scr_flg[36]);
		Assert.Equal(-1, App.scr_msg_idx);
	}

	[Fact]
	public void TheChestGivesItsGoldOnce()
	{
		int gold = Play.Pair(App.scr_hensu, 308);
		Play.TapCell(host, 13, 11);
		Assert.Equal(gold + 50, Play.Pair(App.scr_hensu, 308));
		Assert.Equal(1, App.scr_hensu[319] & 1);	// field 0's first chest is marked opened
		Assert.Equal(57, App.gchr_image_num[4]);	// and shown open
		CloseMessage();

		Play.TapCell(host, 13, 11);	// the open chest again: nothing more
		Assert.Equal(gold + 50, Play.Pair(App.scr_hensu, 308));
	}

	[Fact]
	public void TheSquareLeadsToTheEastField()
	{
		Play.TapCell(host, 16, 16, 0);
		Assert.True(Play.RunUntil(host, 11, 100));
		Assert.True(Play.RunUntil(host, 13, 100));
		host.Run(10);							// the map's script makes its characters
		Assert.Equal(1, App.mapNum);
		Assert.Equal(0, App.scr_hensu[299]);
		Assert.Equal(1, App.scr_hensu[300]);
		Assert.Equal(1, App.scr_hensu[260]);	// its name, "East field"
		Assert.Equal(1200, HeroX);				// on the square's target, (20, 14)
		Assert.Equal(840, HeroY);
	}
}
