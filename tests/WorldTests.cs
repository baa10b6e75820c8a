using System;
using System.IO;
using UnityEngine;
using Xunit;

// The field's features beyond walking, the world map, achievements and ads, from the program's
// start: a new game on the first map (field 0, place 0), the hero on cell (12, 12), a villager on
// (13, 14), a chest on (13, 11), the square on (16, 16) to the east field (place 1), whose chest
// stands on (27, 14). Field 0 loops: a hero within 600 pixels of an edge is moved to the other
// side (20 cells across).
public class WorldTests : FieldTest
{
	int HeroX => App.gchr_x[App.plyIdx];
	int HeroY => App.gchr_y[App.plyIdx];

	// The mini map (top left) is a button: it opens the whole map, and a tap anywhere closes it.
	[Fact]
	public void TheMiniMapOpensTheWholeMap()
	{
		long[] mini = Play.KeyArea(14);
		Assert.NotNull(mini);
		Assert.True(mini[2] < 960);
		Assert.Equal(0, App.map_full_flg);

		Assert.True(Play.TapKey(host, 14));
		host.Run(5);
		Assert.Equal(1, App.map_full_flg);
		Assert.Equal(new long[] { 0, 0, 960, 640 }, Play.KeyArea(14));

		Assert.True(Play.TapKey(host, 14));
		host.Run(5);
		Assert.Equal(0, App.map_full_flg);
		Assert.Equal(720, HeroX);				// the taps moved nobody
		Assert.Equal(720, HeroY);
	}

	// Once the party has the map (flag 138, set by the story), the field shows the world map
	// button; the map's Back button returns to the field.
	[Fact]
	public void TheWorldMapButtonShowsTheWorldMap()
	{
		Assert.Null(Play.KeyArea(9));
		App.scr_flg[138] = 1;
		host.Run(5);

		Assert.True(Play.TapKey(host, 9));
		Assert.True(Play.RunUntil(host, 41, 100));
		host.Run(10);
		Assert.Equal("World Map", App.menu_title);

		Assert.True(Play.TapKey(host, 8));
		Assert.True(Play.RunUntil(host, 13, 100));
		Assert.Equal(0, App.mapNum);
		Assert.Equal(720, HeroX);
	}

	// While the view is zoomed (a scene's zoom effect), a tap on a cell eases the zoom back and
	// keeps the cell (zoom_tx, zoom_ty); the hero walks there once the view is normal.
	[Fact]
	public void ATapWhileZoomedWalksThereWhenTheZoomIsBack()
	{
		host.Game.layer_zoom[1] = 1.5f;
		host.Run(2);
		// Cell (14, 12) where it is drawn at 1.5 times, round the screen's middle.
		host.Tap((int)((14 * 60 + 30 - App.scr_x - 480) * 1.5f + 480), (int)((12 * 60 + 30 - App.scr_y - 320) * 1.5f + 320));
		Assert.Equal(840, (int)Play.Field(host, "zoom_tx"));
		Assert.Equal(720, (int)Play.Field(host, "zoom_ty"));
		Assert.Equal(720, HeroX);

		host.Run(40);
		Assert.Equal(1f, host.Game.layer_zoom[1]);
		Assert.Equal(-1, (int)Play.Field(host, "zoom_tx"));
		Assert.Equal(840, HeroX);
		Assert.Equal(720, HeroY);
	}

	// The heal button asks whether to heal the party with skills; Yes answers (here: everyone's HP
	// is full already), and a tap closes the answer.
	[Fact]
	public void TheHealButtonAsksAndAnswers()
	{
		Assert.True(Play.TapKey(host, 17));
		host.Run(5);
		Assert.Equal(1, App.heal_auto_pha);		// the question, No (key 19) and Yes (key 18)
		Assert.NotNull(Play.KeyArea(19));

		Assert.True(Play.TapKey(host, 18));
		host.Run(5);
		Assert.Equal(3, App.heal_auto_pha);		// "The party's HP is already full!"

		host.Tap(480, 320);
		host.Run(5);
		Assert.Equal(0, App.heal_auto_pha);
		Assert.NotNull(Play.KeyArea(17));
	}

	// A hurt hero: Yes heals him with his Mend (skill 0, 3 SP), cast again and again until he is
	// well or his SP runs short (here: 10 HP to 31, 11 SP to 2); the answer is the heal's (2).
	[Fact]
	public void TheHealButtonHealsAHurtParty()
	{
		App.scr_hensu[394] = 10;				// HP 10 (low word; the high word at 1115 is 0)
		int sp = App.scr_hensu[410];
		Assert.True(Play.TapKey(host, 17));
		host.Run(5);
		Assert.Equal(1, App.heal_auto_pha);
		Assert.True(Play.TapKey(host, 18));
		host.Run(5);
		Assert.Equal(2, App.heal_auto_pha);
		Assert.True(App.scr_hensu[394] > 10);
		Assert.Equal(0, App.scr_hensu[1115]);
		Assert.True(App.scr_hensu[410] < sp);
		Assert.True(App.scr_hensu[410] < 3);		// too little left for another Mend

		host.Tap(480, 320);
		host.Run(5);
		Assert.Equal(0, App.heal_auto_pha);
	}

	// From north of the villager, a tap beyond him: the route goes round him instead of stopping in
	// front of him.
	[Fact]
	public void ARouteGoesRoundACharacter()
	{
		Play.TapCell(host, 13, 13);
		Assert.Equal(780, HeroY);
		Play.TapCell(host, 13, 15, 90);
		Assert.Equal(780, HeroX);
		Assert.Equal(900, HeroY);
		Assert.Equal(-1, App.scr_msg_idx);		// passing him starts no talk
	}

	// Every tap shows the touch effect (the blank model efe/touch), which ends by itself.
	[Fact]
	public void ATapShowsTheTouchEffect()
	{
		ParticleScript2 particles = GameObject.Find("Particle2").GetComponent<ParticleScript2>();
		host.Tap(480, 600);
		ParticleScript2.Particle touch = particles.particle_tbl.Find(p => p.res == "efe/touch");
		Assert.NotNull(touch);
		Assert.NotNull(touch.obj);

		host.Run(20);
		Assert.DoesNotContain(particles.particle_tbl, p => p.res == "efe/touch");
		Assert.True(touch.obj == null);			// destroyed
	}

	// Opening both chests of field 0 earns the achievement: its bit in the game's own record
	// (gc_save) and the notice, although the sign-in service answers not signed in.
	[Fact]
	public void OpeningEveryChestEarnsTheAchievement()
	{
		Play.TapCell(host, 13, 11);
		host.Tap(480, 500);
		host.Run(10);
		host.Tap(480, 500);
		host.Run(10);
		Assert.Equal(0, App.scr_flg[172]);
		Play.TapCell(host, 12, 12);
		Play.TapCell(host, 16, 16, 0);
		Assert.True(Play.RunUntil(host, 11, 100));
		Assert.True(Play.RunUntil(host, 13, 100));
		host.Run(10);
		Play.TapCell(host, 24, 14);
		Play.TapCell(host, 27, 14);

		Assert.Equal(2, App.scr_hensu[1105]);	// chests opened
		Assert.Equal(1, App.scr_flg[172]);
		Assert.Equal(1 << 2, ((sbyte[])Play.Field(host, "game_center_save"))[0x12 / 8]);
		byte[] record = File.ReadAllBytes(Path.Combine(save, "mem", "gc_save"));
		Assert.Equal(16, record.Length);
		Assert.Equal(1 << 2, record[0x12 / 8]);
		Assert.NotEqual(0, (int)Play.Field(host, "notify_pha"));
		Assert.Equal("Treasure hunter", Play.Field(host, "notify_draw_tit"));
		Assert.False(SignInService.is_signed_in());
	}

	// With ads on (sys_save[72], set as the story goes on), going to another map asks for an
	// interstitial ad; the stand-in shows none and pays no reward, and the map loads.
	[Fact]
	public void AnAdBetweenMapsPaysNothingAndTheGameGoesOn()
	{
		App.sys_save[72] = 1;
		int points = Play.Pair(App.kakin_hensu, 0);
		int asked = ChartboostMain.GetInstance().interstitial_req;

		Play.TapCell(host, 16, 16, 0);
		Assert.True(Play.RunUntil(host, 12, 100));
		host.Run(1);
		Assert.Equal(1, (int)Play.Field(host, "admob_show_interstitial_flg"));
		Assert.True(Play.RunUntil(host, 13, 100));
		host.Run(10);

		Assert.True(ChartboostMain.GetInstance().interstitial_req > asked);
		Assert.Equal(0, (int)Play.Field(host, "admob_show_interstitial_flg"));
		Assert.Equal(-1, (int)Play.Field(host, "get_ad_item_no"));
		Assert.Equal(points, Play.Pair(App.kakin_hensu, 0));
		Assert.False(ChartboostMain.GetInstance().banner_shown);
		Assert.Equal(1, App.mapNum);
		Assert.Equal(1200, HeroX);
	}

	// The online shop's soft key label (4) reads "Leave", a label that means going back: the phone's
	// Back key leaves the shop for the field menu instead of asking to quit the game.
	[Fact]
	public void TheBackKeyLeavesTheOnlineShop()
	{
		Assert.True(Play.OpenFieldMenu(host));
		Play.OpenMenuRow(host, 9);
		Assert.True(Play.TapKey(host, 14));		// the notice
		host.Run(5);
		Assert.Equal("Online Shop", App.menu_title);
		Assert.Equal("Leave", App.soft_label[0]);

		host.Key(KeyCode.Escape);
		host.Run(10);
		Assert.Equal(0, App.game_end_flg);
		Assert.Equal(0x20, App.mnuFlg);			// the field menu
	}

	// The travel wing lists world map place i by map_str[i + 1]: the same name the world map gives it
	// (mini_map_str), here place 0, the east field's way in.
	[Fact]
	public void TheTravelWingNamesThePlaceAsTheWorldMapDoes()
	{
		App.scr_flg[660 + 6] = 1;
		Assert.True(Play.OpenFieldMenu(host));
		Play.OpenMenuRow(host, 2);
		Assert.True(Play.TapKey(host, 19));		// the travel wing
		host.Run(10);
		Assert.Equal("Travel wing", App.menu_title);
		Assert.Equal(1, App.mnuMax);
		Assert.Equal(0, App.shop_item_list[0]);
		Assert.Equal("East field", App.menu_one_page_data[0]);
		string[] worldNames = (string[])Play.Field(host, "e_mini_map_str");
		Assert.Equal(worldNames[0], App.menu_one_page_data[0]);
	}
}
