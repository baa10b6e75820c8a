using System;
using System.IO;
using System.Linq;
using Xunit;

// The event people of the first map (field 0, place 0), each starting one of the game's jobs from
// a new game through the player's host loop. The hero starts on cell (12, 12); a tap on a
// character walks him up to it and starts its event (the script emstr_001). Where they stand:
// the sage (15, 11), the innkeeper (17, 11), the king (14, 16), the captain (12, 16), the
// shopkeeper (17, 13), the crate (17, 14), the scribe (11, 14), the arena master (15, 14), the
// online shop's clerk (11, 17), the lottery man (13, 17), the bard (15, 17).
public class EventTests : FieldTest
{
	string Line(int n) => App.a_msg[n].ToString();

	string Record(int n) => Path.Combine(save, "mem", "savedata" + n);

	// A short of a save record (flags in bytes 0-1999, then scr_hensu from byte 2000).
	static int Hensu(byte[] record, int idx) => (short)(record[2000 + idx * 2] | record[2001 + idx * 2] << 8);

	void Key(int key, int frames = 5)
	{
		Assert.True(Play.TapKey(host, key), "no touch key " + key);
		host.Run(frames);
	}

	// A choice button of the game's own screens: the first tap moves the cursor, the second takes it.
	void Choose(int key)
	{
		Key(key);
		Key(key);
	}

	void AssertEventOver()
	{
		Assert.Equal(0, App.scr_hensu[3]);
		Assert.Equal(0, App.scr_flg[36]);
		Assert.Equal(-1, App.scr_msg_idx);
	}

	// Job 10: a question with choices, whose answer (scr_hensu[4]) the script branches on; flags and
	// variables set by the script and by the message's own commands; a sound, music and effects.
	[Fact]
	public void TheSagesQuestionBranchesAndSetsFlags()
	{
		int skills = App.scr_hensu[602];
		Assert.True(Play.Talk(host, 15, 11));
		Assert.Equal("Will you carry my letter to the east?", Line(0));
		Play.Page(host);						// the choices, on a page of their own
		Assert.Equal(2, App.scr_msg_wait);
		Play.Answer(host, 1);					// no
		Assert.Equal(1, App.scr_hensu[4]);
		Assert.Equal("I see. Another time, then.", Line(0));
		Play.Page(host);
		host.Run(10);
		AssertEventOver();
		Assert.Equal(0, App.scr_flg[420]);
		Assert.Equal(0, App.scr_flg[421]);

		Assert.True(Play.Talk(host, 15, 11));
		Play.Page(host);
		Play.Answer(host, 0);					// yes
		Assert.Equal(0, App.scr_hensu[4]);
		Assert.Equal("Thank you.", Line(0));
		Assert.Equal(1, App.scr_flg[421]);		// %U
		Assert.Equal(7, App.scr_hensu[151]);	// %H
		Assert.Equal(App.gchr_x[App.plyIdx], App.scr_hensu[265]);	// SAVPOS
		Assert.Equal(App.gchr_y[App.plyIdx], App.scr_hensu[266]);
		Assert.Equal(1, App.scr_hensu[1088]);	// ENC_LOK
		Assert.Equal(0, skills & 8);
		Assert.Equal(8, App.scr_hensu[602] & 8);	// SKLSET: the hero's skill 3
		Assert.Equal(61, App.scr_hensu[514]);	// EQU_SET: the iron sword in the hero's hand
		Play.Page(host);
		host.Run(60);							// the music, the fade out and in
		AssertEventOver();
		Assert.Equal(1, App.scr_flg[420]);		// set by the script's branch
		Assert.Equal(1, App.scr_hensu[150]);
		Assert.Equal(2, Play.Shared(host, "bgm_no"));
	}

	// Job 10: the party changed by a message's commands (PSAV keeps it, CON adds, COF takes off,
	// PSAV 1 puts the kept party back), a flag choosing the script's way.
	[Fact]
	public void TheCaptainLendsAMemberAndTakesHerBack()
	{
		Assert.True(Play.Talk(host, 12, 16));
		Play.Page(host);
		Assert.Equal("Beth will travel with you.", Line(0));
		Play.Page(host);
		host.Run(10);
		AssertEventOver();
		Assert.Equal(new short[] {0, 1, -1}, App.scr_hensu.Skip(269).Take(3));
		Assert.Equal(new sbyte[] {0, -1}, App.scr_flg.Skip(41).Take(2));	// the party kept
		Assert.Equal(1, App.scr_flg[422]);

		Assert.True(Play.Talk(host, 12, 16));
		Assert.Equal("Beth has gone home.", Line(0));
		Play.Page(host);
		host.Run(10);
		Assert.Equal(new short[] {0, -1, -1}, App.scr_hensu.Skip(269).Take(3));
		Assert.Equal(0, App.scr_flg[422]);
	}

	// Job 17: the inn takes 10 gold and restores the party's HP and SP (YAD; YDPLT shows the gold).
	[Fact]
	public void TheInnTakesGoldAndRestoresTheParty()
	{
		int hero = App.scr_hensu[269];
		int hp = App.scr_hensu[394 + hero], sp = App.scr_hensu[410 + hero];
		int gold = Play.Pair(App.scr_hensu, 308);
		App.scr_hensu[394 + hero] = 1;			// hurt, out of SP
		App.scr_hensu[410 + hero] = 0;
		Assert.True(Play.Talk(host, 17, 11));
		Assert.Equal(1, App.yad_plate_flg);
		Play.Page(host);
		Play.Answer(host, 0);					// stay
		Assert.Equal("Good morning! You look rested.", Line(0));
		Play.Page(host);
		host.Run(10);
		AssertEventOver();
		Assert.Equal(gold - 10, Play.Pair(App.scr_hensu, 308));
		Assert.Equal(hp, App.scr_hensu[394 + hero]);
		Assert.Equal(sp, App.scr_hensu[410 + hero]);
	}

	// Job 8: an event that changes a kept object (the crate, character type 4) saves the game when
	// it ends (game_save slot 3: record 5).
	[Fact]
	public void OpeningTheCrateSavesWhenTheEventEnds()
	{
		Assert.False(File.Exists(Record(5)) && Hensu(File.ReadAllBytes(Record(5)), 1534) == 4);
		Assert.True(Play.Talk(host, 17, 14));
		Assert.Equal(4, App.gchr_image_num[9]);	// ICH: the crate is open
		Play.Page(host);
		host.Run(10);
		AssertEventOver();
		Assert.Equal(1, App.sys_save[17]);
		byte[] record = File.ReadAllBytes(Record(5));
		Assert.Equal(9, Hensu(record, 1514));	// the kept object, and its image, in the record
		Assert.Equal(4, Hensu(record, 1534));
	}

	// Job 11: the message history, opened by its button while a message shows, holds the lines shown
	// before.
	[Fact]
	public void TheHistoryShowsTheLinesBefore()
	{
		Assert.True(Play.Talk(host, 13, 14));	// the villager
		Play.Page(host);
		host.Run(10);
		Assert.True(Play.Talk(host, 13, 14));	// again, and the history
		Assert.True(Play.TapKey(host, 9));
		host.Run(5);
		Assert.Equal(1, App.rireki_disp_flg);
		Assert.Equal("History", App.menu_title);
		Assert.Equal("Hello. There is a chest to the north.", App.scr_keep_msg[App.scr_keep_msg_idx - 1]);
		host.Run(20);
		Key(8);									// closed: back to the message
		Assert.Equal(0, App.rireki_disp_flg);
		Play.Page(host);
		host.Run(10);
		AssertEventOver();
	}

	// Job 16: the shop (message game kind 1) buys, sells and exchanges for medals.
	[Fact]
	public void TheShopBuysSellsAndExchanges()
	{
		Assert.True(Play.Talk(host, 13, 17));	// the lottery man gives five medals
		Play.Page(host);
		host.Run(10);
		Assert.Equal(5, App.scr_hensu[255]);
		int gold = Play.Pair(App.scr_hensu, 308);

		Visit(0, "Buy");
		Assert.Equal(gold - 8, Play.Pair(App.scr_hensu, 308));	// a herb, 8 gold
		Assert.Equal(1, App.scr_flg[661]);

		Visit(1, "Sell");
		Assert.Equal(gold - 4, Play.Pair(App.scr_hensu, 308));	// sold for half
		Assert.Equal(0, App.scr_flg[661]);

		Visit(2, "Exchange");
		Assert.Equal(4, App.scr_hensu[255]);	// a herb for a medal
		Assert.Equal(1, App.scr_flg[661]);
	}

	// One visit to the shopkeeper: the choice of the shop, the first row of the list, one of it, yes.
	void Visit(int choice, string title)
	{
		Assert.True(Play.Talk(host, 17, 13));
		Play.Page(host);
		Play.Answer(host, choice);
		Assert.Equal(1, App.scr_hensu[277]);	// the shop
		Assert.Equal(title, App.menu_title);
		Assert.Equal(1, App.shop_item_list[0]);	// herbs
		Key(14);
		Assert.NotEqual(0, App.shop_sel_flg);	// how many
		host.Tap(471, 366);						// one (the drum's middle row)
		host.Run(5);
		Key(15);								// yes
		Key(14);								// the notice
		Assert.Equal(0, App.shop_sel_flg);
		Key(8, 20);								// out of the shop, back to the message
		Assert.Equal("Thank you!", Line(0));
		Play.Page(host);
		host.Run(10);
		AssertEventOver();
	}

	// Job 32: the arena (message game kind 5) takes the fee of a cup; its four rounds follow, each a
	// battle with the team that the arena's drawing names (groups 151-154: slimes, which hit the
	// level 1 hero for 1 HP, so he wins whatever the random numbers). After the last win the cup's
	// prize (the bronze cup, easy: a herb) is in the bag and its flag (120) opens the next difficulty.
	[Fact]
	public void TheArenaCupIsWonThroughItsRoundsForItsPrize()
	{
		int gold = Play.Pair(App.scr_hensu, 308);
		Assert.True(Play.Talk(host, 15, 14));
		Assert.Equal(5, App.scr_hensu[277]);
		Assert.Equal("Battle Arena", App.menu_title);
		Key(14);								// the bronze cup
		Assert.Null(Play.KeyArea(15));			// normal: locked
		Key(14);								// easy
		Choose(15);								// challenge: yes
		Assert.Equal(0, App.scr_hensu[18]);
		Assert.Equal(0, App.scr_hensu[19]);
		Assert.Equal(1, App.scr_flg[142]);
		Assert.Equal(gold - 50, Play.Pair(App.scr_hensu, 308));
		host.Run(10);
		Play.Page(host);
		string[] teams = {"Green", "Blue", "Red", "King"};
		int herbs = 0;
		for (int round = 0; round < 4; round++)
		{
			Assert.Equal("Round " + (round + 1) + ": the " + teams[round] + " Band. Fight!", Line(0));
			Assert.True(Play.RunUntil(host, 34, 300));
			Assert.Equal(151 + round, App.scr_hensu[317]);	// the round's monster group
			Assert.True(Play.FightByAttacking(host));
			Assert.True(Play.RunUntil(host, 13, 300));
			herbs = App.scr_flg[661];				// with the slimes' drops, before the prize
			host.Run(30);
		}
		Assert.Equal("You won the cup! Your prize: Herb.", Line(0));
		Assert.Equal(0, App.scr_flg[142]);
		Assert.Equal(herbs + 1, App.scr_flg[661]);	// the prize
		Assert.Equal(1, App.scr_flg[120]);
		Play.Page(host);
		host.Run(10);
		AssertEventOver();

		Assert.True(Play.Talk(host, 15, 14));
		Key(14);								// the bronze cup
		Choose(15);								// normal: open now
		Assert.Equal(2, App.selGrp);			// the challenge question
	}

	// Job 18: the online shop (message game kind 8). Buying points saves first, then asks billing,
	// which answers unpaid: no points. An item wanting points is then refused.
	[Fact]
	public void TheOnlineShopGetsNoPointsAndRefusesItems()
	{
		Assert.True(Play.Talk(host, 11, 17));
		Assert.Equal(8, App.scr_hensu[277]);
		Key(14);								// the notice
		Choose(16);								// buy points
		Choose(14);								// yes: the game is saved first
		Key(18);								// file 1
		Key(18);								// yes
		Assert.True(File.Exists(Record(2)));
		host.Tap(480, 320);						// the notice; billing's purchase, unpaid
		host.Run(10);
		Assert.Equal(0, Play.Field(host, "kakin_req_flg"));
		Assert.False(Binding.priritec_open);
		Assert.Equal(0, Play.Pair(App.kakin_hensu, 0));

		Choose(14);								// buy items
		Assert.Equal(8, App.shop_mode);
		Key(14);								// a lottery ticket, 100 points: refused
		Assert.Equal(0, App.shop_sel_flg);
		Assert.Equal(0, App.scr_flg[600 + 19]);
		Key(8);									// back: done shopping?
		Choose(15);								// yes
		Key(8);									// out of the shop, back to the message
		Assert.Equal("Please come again.", Line(0));
		Play.Page(host);
		host.Run(10);
		AssertEventOver();
	}

	// Job 19: the lottery man's ticket (item 319) buys one draw of the weapon lottery (the online
	// shop's group 1, from the field menu): a weapon is added.
	[Fact]
	public void TheLotteryTicketDrawsAWeapon()
	{
		Assert.True(Play.Talk(host, 13, 17));
		Play.Page(host);
		host.Run(10);
		Assert.Equal(1, App.scr_flg[600 + 19]);	// the ticket
		Assert.Equal(45, App.scr_hensu[20]);	// the lottery open
		Assert.Equal(-1, App.scr_hensu[1700]);	// no weapon in the bag

		Assert.True(Play.OpenFieldMenu(host));
		Play.OpenMenuRow(host, 9);				// the online shop
		Key(14);								// the notice
		Choose(15);								// the lottery
		Key(14);								// the ticket's: saved first
		Key(18);								// file 1
		Key(18);								// yes
		host.Tap(480, 320);
		host.Run(10);
		Assert.Equal(1, App.selItm);
		Key(14);								// try
		Key(15);								// yes
		Assert.Equal(5, App.selItm);			// drawn
		Assert.Equal(0, App.scr_flg[600 + 19]);	// the ticket used
		int weapon = App.generate_data[0];
		Assert.Contains(weapon, new[] {60, 61, 90, 120, 150});
		Assert.Equal(weapon, (App.scr_hensu[1700] & 0xff) + 60);
	}

	// Job 26: the bard's event ends with game_end_chk code 10: the story scroll (phase 43), and then,
	// with no clear data yet (scr_hensu[90] 0), the clear data's question (phase 44).
	[Fact]
	public void TheBardsTaleScrollsTheStory()
	{
		Assert.True(Play.Talk(host, 15, 17));
		Play.Page(host);
		Assert.Equal(1620, App.mem_hensu[294]);	// TKSAV: the state kept for the clear data
		Assert.True(Play.RunUntil(host, 43, 30));
		int line = -9;
		for (int i = 0; i < 1200 && App.gamPha == 43; i++)
		{
			host.Step();
			line = Math.Max(line, App.pro_str_idx);
		}
		Assert.True(line >= 7);					// every line of prologue2_str went by
		Assert.Equal(44, App.gamPha);
	}

	// Job 27: the king's event ends with game_end_chk code 7: the clear data's question (phase 44),
	// then the clear data made (clear_save_make) and saved. The save screen's Exit goes back to the
	// title, where the clear record loads into play on field 28, where clear_save_make puts it.
	[Fact]
	public void TheKingsThanksEndTheGameWithClearData()
	{
		Assert.True(Play.Talk(host, 14, 16));
		Assert.Equal(1, App.mem_hensu[90]);		// CLRSAV
		Play.Page(host);
		Assert.True(Play.RunUntil(host, 44, 30));
		host.Tap(480, 320);
		host.Run(10);
		Assert.Equal(25, App.gamPha);			// the save screen
		Assert.Equal(1, App.clr_save_flg);
		Assert.Equal(1, App.scr_hensu[90]);		// the clear data's mark
		Assert.Equal(1, App.sys_save[19]);
		Key(18);								// file 1
		Key(18);								// yes
		byte[] record = File.ReadAllBytes(Record(2));
		Assert.Equal(1, Hensu(record, 90));
		Assert.Equal(1, record[60]);
		Assert.Equal(28, Hensu(record, 299));

		host.Tap(480, 320);						// the notice
		host.Run(10);
		Key(8);									// Exit: "Return to title?"
		Choose(18);								// yes
		Assert.True(Play.RunUntil(host, 7, 300));
		host.Run(30);
		Play.ChooseTitleItem(host, 2);			// Load
		host.Run(20);
		Key(18);								// file 1
		Key(18);								// yes
		Assert.True(Play.RunUntil(host, 13, 300));
		host.Run(10);
		Assert.Equal(28, App.scr_hensu[299]);
		Assert.Equal(0, App.scr_hensu[300]);
		Assert.Equal(1, App.scr_hensu[90]);
		Assert.Equal(129 * 60, App.gchr_x[App.plyIdx]);
		Assert.Equal(22 * 60, App.gchr_y[App.plyIdx]);
		Play.TapCell(host, 127, 22);			// and walks
		Assert.Equal(127, HeroX);
		Assert.Equal(22, HeroY);
	}

	int HeroX => App.gchr_x[App.plyIdx] / 60;
	int HeroY => App.gchr_y[App.plyIdx] / 60;

	// Job 9: the harbour master (18, 15) gives the ship and the airship (flag 190): the ship waits on
	// (19, 16), a corner of the lake, the airship on (20, 14), the lower cell of its landing place
	// (20, 13)-(20, 14); a second landing place stands on (22, 15)-(22, 16).
	void GetTheVessels()
	{
		Assert.True(Play.Talk(host, 18, 15));
		Assert.Equal("Take my ship and my airship.", Line(0));
		Play.Page(host);
		host.Run(10);
		AssertEventOver();
		Assert.Equal(1, App.scr_flg[190]);
		Assert.Equal(107, App.gchr_image_num[1]);
		Assert.Equal(108, App.gchr_image_num[2]);
		Assert.Equal(20 * 60, App.gchr_x[2]);
		Assert.Equal(14 * 60, App.gchr_y[2]);
	}

	// Job 9: on a landing place the select button (touch key 10) boards the airship (event 28): the
	// party walks into it and rises (flag 37 = 2); it flies over anything, and on the other landing
	// place the button lands it (event 29): it is parked there (flag 58, scr_hensu[93/94]) and the
	// party steps out.
	[Fact]
	public void TheAirshipBoardsFliesAndLands()
	{
		GetTheVessels();
		Assert.Null(Play.KeyArea(10));
		Play.TapCell(host, 20, 13, 60);
		Assert.Equal(20, HeroX);
		Assert.Equal(13, HeroY);
		Assert.True(Play.TapKey(host, 10));
		host.Run(30);
		Assert.Equal(28, App.scr_hensu[3]);
		Assert.Equal("The airship rises into the sky.", Line(0));
		Assert.Equal(2, App.scr_flg[37]);
		Assert.Equal(96, App.air_ship_ofy);
		Assert.Equal(0, App.scr_flg[58]);
		Play.Page(host);
		host.Run(20);
		AssertEventOver();
		Assert.Equal(0, App.gchr_flg[2]);		// the airship is the party now
		Assert.Equal(14, HeroY);

		Play.TapCell(host, 22, 15, 80);			// two cells east, one south
		Assert.Equal(22, HeroX);
		Assert.Equal(15, HeroY);
		Assert.True(Play.TapKey(host, 10));
		host.Run(40);
		Assert.Equal(29, App.scr_hensu[3]);
		Assert.Equal("The airship has landed.", Line(0));
		Play.Page(host);
		host.Run(30);
		AssertEventOver();
		Assert.Equal(0, App.scr_flg[37]);
		Assert.Equal(0, App.air_ship_ofy);
		Assert.Equal(1, App.scr_flg[58]);
		Assert.Equal(22 * 60, App.scr_hensu[93]);	// parked on the landing place's lower cell
		Assert.Equal(16 * 60, App.scr_hensu[94]);
		Assert.Equal(22 * 60, App.gchr_x[2]);
		Assert.Equal(16 * 60, App.gchr_y[2]);
		Assert.Equal(22, HeroX);				// and a step out of it
		Assert.Equal(17, HeroY);
	}

	// Job 9: landed from the landing place's lower cell, the party steps out the way that it faces:
	// arriving from the north-east it faces west, where the lake's corner (21, 16) is land.
	[Fact]
	public void TheAirshipLandsFromTheLowerCellAndThePartyStepsOutOnLand()
	{
		GetTheVessels();
		Play.TapCell(host, 20, 13, 60);
		Assert.True(Play.TapKey(host, 10));
		host.Run(30);
		Play.Page(host);
		host.Run(20);
		Play.TapCell(host, 24, 11, 80);
		Play.TapCell(host, 22, 16, 80);
		Assert.True(Play.TapKey(host, 10));
		host.Run(40);
		Assert.Equal("The airship has landed.", Line(0));
		Play.Page(host);
		host.Run(90);
		AssertEventOver();
		Assert.Equal(22 * 60, App.gchr_x[2]);
		Assert.Equal(16 * 60, App.gchr_y[2]);
		Assert.Equal(21, HeroX);
		Assert.Equal(16, HeroY);
	}

	// Job 9: a tap on the ship, from a land cell next to it, turns the hero to it and shows the
	// select button (touch key 10), which starts its talk event: the party walks onto it and rides
	// it (flag 37 = 1). The ship sails the lake (x 19-21, y 16-18, but for the land on (21, 16)),
	// where the hero cannot walk, and facing land the button takes the party ashore (event 27): the
	// ship is parked where it stopped (flag 54, scr_hensu[253/254]) and the party steps onto the
	// shore.
	[Fact]
	public void TheShipSailsTheLakeAndLandsOnItsOtherShore()
	{
		GetTheVessels();
		Play.TapCell(host, 20, 17, 60);			// the lake: the hero stops on its shore
		Assert.Equal(21, HeroX);
		Assert.Equal(16, HeroY);
		Play.TapCell(host, 19, 15, 30);			// next to the ship, facing west
		Assert.Null(Play.KeyArea(10));
		Play.TapCell(host, 19, 16, 30);			// the ship
		Assert.Equal(19, HeroX);
		Assert.Equal(15, HeroY);
		Assert.True(Play.TapKey(host, 10));
		host.Run(40);
		Assert.Equal("You boarded the ship.", Line(0));
		Assert.Equal(16, HeroY);
		Assert.Equal(1, App.scr_flg[37]);
		Play.Page(host);
		host.Run(20);
		AssertEventOver();

		Play.TapCell(host, 19, 18, 60);			// south over the water
		Play.TapCell(host, 21, 18, 60);			// and east
		Assert.Equal(21, HeroX);
		Assert.Equal(18, HeroY);
		Play.TapCell(host, 22, 18, 30);			// the east shore
		Assert.Equal(21, HeroX);
		Assert.True(Play.TapKey(host, 10));
		host.Run(40);
		Assert.Equal(27, App.scr_hensu[3]);
		Assert.Equal("You went ashore.", Line(0));
		Play.Page(host);
		host.Run(30);
		AssertEventOver();
		Assert.Equal(0, App.scr_flg[37]);
		Assert.Equal(1, App.scr_flg[54]);
		Assert.Equal(21 * 60, App.scr_hensu[253]);
		Assert.Equal(18 * 60, App.scr_hensu[254]);
		Assert.Equal(22, HeroX);
		Assert.Equal(18, HeroY);
	}

	// Job 12 at sea: sailing, the party meets the sea's monsters (area 56 of map_monster_group_tbl,
	// group 0), however the map's encounter file marks the cells; the lake is sailed up and down
	// until a battle starts.
	[Fact]
	public void TheShipMeetsTheSeasMonsters()
	{
		GetTheVessels();
		Play.TapCell(host, 19, 16, 60);
		Assert.True(Play.TapKey(host, 10));
		host.Run(40);
		Play.Page(host);
		host.Run(20);
		Assert.Equal(1, App.scr_flg[37]);
		Assert.True(Play.WalkUntilBattle(host, 480, 620, 12, 480, 20, 12));
		Assert.Equal(1, App.scr_flg[37]);
		Assert.Equal(0, App.scr_hensu[317]);
	}

	// Job 9 and the timed choice (\T030, script code 84): the map maker (11, 11) asks, and with no
	// answer the marked one (Yes) is taken once kaiwa_time reaches 270 (3 a frame); his map sets flag
	// 138, which shows the world map button (touch key 9).
	[Fact]
	public void TheMapMakersTimedQuestionTakesYesAndGivesTheMap()
	{
		Assert.Null(Play.KeyArea(9));
		Assert.True(Play.Talk(host, 11, 11));
		Assert.Equal("I draw maps of the world.", Line(0));
		Play.Page(host);
		Assert.Equal(2, App.scr_msg_wait);
		host.Run(60);
		Assert.Equal(2, App.scr_msg_wait);		// still asking
		host.Run(60);
		Assert.Equal(0, App.scr_hensu[4]);
		Assert.Equal("Here is your world map.", Line(0));
		Assert.Equal(1, App.scr_flg[138]);
		Play.Page(host);
		host.Run(10);
		AssertEventOver();

		Assert.True(Play.TapKey(host, 9));
		Assert.True(Play.RunUntil(host, 41, 100));
		host.Run(10);
		Assert.Equal("World Map", App.menu_title);
	}
}

// Job 20: name input (message game kind 4) is the Japanese game's only (msg_game_ctrl runs it when
// japan); this game is played in Japanese (the script mstr_001).
public class EventJapaneseTests : FieldTest
{
	public EventJapaneseTests() : base(10, true)
	{
	}

	void Key(int key, int frames = 2)
	{
		Assert.True(Play.TapKey(host, key), "no touch key " + key);
		host.Run(frames);
	}

	// The grid's keys: 14 + row * 5 + column; column 0 the sets and delete (row 3), columns 1-3 the
	// letters (あ 15, や 26), column 4 the other sets and OK (row 3, key 33).
	[Fact]
	public void TheScribeRenamesTheHero()
	{
		Assert.Equal("アラン", App.ply_name_tbl[0]);
		Assert.True(Play.Talk(host, 11, 14));
		Assert.Equal(4, App.scr_hensu[277]);
		Assert.Equal(1, App.selGrp);			// the hero's name, ready to change
		Assert.Equal(6, App.name_input_idx);	// three letters, two slots each
		for (int i = 0; i < 4; i++)
			Key(29);							// delete (the first tap moves the cursor)
		Assert.Equal(0, App.name_input_idx);
		Key(26);
		Key(26);
		Key(26);								// や, ゆ
		host.Run(25);
		for (int i = 0; i < 4; i++)
			Key(15);							// あ, い, う
		host.Run(25);
		Key(33);
		Key(33);								// OK
		Assert.Equal(2, App.selGrp);
		Key(15);								// yes
		host.Run(10);
		Assert.Equal("ゆう", App.ply_name_tbl[0]);
		Assert.Equal("はい、記しました。", App.a_msg[0].ToString());
		Play.Page(host);
		host.Run(10);
		Assert.Equal(0, App.scr_hensu[3]);
	}
}
