using System;
using System.IO;
using Xunit;

// Battles from a random encounter on the first map, run from the program's start through the
// player's host loop. The map's encounter file (mp00_0_emy) has no encounters around the start,
// slimes and bats (group 0) up to x 22 and wolves (group 1) from x 23 on; the first encounter
// comes after 38 steps at the least. Whatever the random numbers, a level 1 hero beats any
// group 0 and falls to the wolves (a bite takes more than the hero's 56 HP).
public class BattleTests : GameTest
{
	readonly Host host;

	public BattleTests()
	{
		host = new Host(save);
		Play.FirstRunToTitle(host);
		host.Run(30);
		Assert.True(Play.NewGameToField(host));
		host.Run(30);
	}

	gameSystem.GameLib App => host.App;

	int Exp => Play.Pair(App.scr_hensu, 808);		// the hero's experience so far
	int Gold => Play.Pair(App.scr_hensu, 308);

	// A few steps east of the start, then back and forth there (group 0).
	bool MeetSlimes()
	{
		Play.Hold(host, 780, 320, 24, 13);
		return Play.WalkUntilBattle(host, 180, 320, 12, 780, 320, 12);
	}

	// East past x 23, then back and forth there (group 1).
	bool MeetWolves()
	{
		Play.Hold(host, 780, 320, 60, 13);
		return Play.WalkUntilBattle(host, 180, 320, 6, 780, 320, 6);
	}

	[Fact]
	public void WonBattleGivesExperienceAndMoneyAndReturnsToTheMap()
	{
		int exp = Exp, gold = Gold;
		Assert.True(MeetSlimes());
		Assert.Equal(0, App.scr_hensu[317]);
		Assert.InRange(App.btl_chr_max - App.btl_ply_max, 1, 3);

		// First a spell on an enemy (Fire, the second of the hero's spells after Mend): it costs SP.
		Assert.True(Play.WaitForCommand(host));
		int sp = App.btl_chr_sp[0];
		Play.Command(host, 4);
		Assert.Equal(8, App.btl_pha);
		Assert.Equal(1, App.have_item_list[1]);
		host.Run(10);
		ChooseRow(1);
		Assert.Equal(7, App.btl_pha);
		Assert.True(Play.TapEnemy(host));
		for (int i = 0; i < 60 && App.btl_chr_sp[0] == sp; i++)
			host.Step();
		Assert.True(App.btl_chr_sp[0] < sp);
		Assert.Equal("Fire", App.btl_msg_log_tbl);	// named as in the Magic menu

		Assert.True(Play.FightByAttacking(host));
		Assert.True(Play.RunUntil(host, 13, 100));
		Assert.True(App.btl_get_exp > 0);
		Assert.Equal(exp + App.btl_get_exp + App.btl_get_exp_bonus, Exp);
		Assert.True(Gold > gold);
		Assert.False(App.battle_flg);
	}

	// Walks back and forth about x 15 (group 0, well short of the wolves) until a battle starts.
	bool MeetSlimesAgain(int max = 4000)
	{
		int end = host.Frame + max;
		while (host.Frame < end && App.gamPha == 13)
			Play.Hold(host, App.gchr_x[App.plyIdx] / 60 > 15 ? 180 : 780, 320, 12, 13);
		return Play.RunUntil(host, 34, 200);
	}

	// Taps a list row, touch key 19 + row, until the list is left for the target (btl_pha 6 or 7):
	// the first tap on a row other than the marked one only marks it.
	void ChooseRow(int row)
	{
		int pha = App.btl_pha;
		for (int i = 0; i < 2 && App.btl_pha == pha; i++)
		{
			Assert.True(Play.TapKey(host, 19 + row));
			host.Run(5);
		}
	}

	// A herb bought at the shop heals the hurt hero in battle, used from the command panel's item
	// list (btl_pha 9) on him (6); the action (4) takes it from the bag.
	[Fact]
	public void AHerbBoughtAtTheShopHealsInBattle()
	{
		Play.BuyAHerb(host);
		Assert.Equal(1, App.scr_flg[661]);

		App.scr_hensu[394] = 20;				// hurt: 20 of his 56 HP
		Assert.True(MeetSlimesAgain());
		Assert.Equal(0, App.scr_hensu[317]);
		Assert.True(Play.WaitForCommand(host));
		int hp = App.btl_chr_hp[0];
		Assert.True(hp <= 20);
		Play.Command(host, 5);
		Assert.Equal(9, App.btl_pha);
		Assert.Equal(1, App.have_item_list_max);
		Assert.Equal(1, App.have_item_list[0]);	// the herb
		ChooseRow(0);
		Assert.Equal(6, App.btl_pha);			// on an ally
		Assert.True(Play.TapKey(host, 14));		// the hero
		host.Run(5);
		Assert.Equal(4, App.btl_pha);
		for (int i = 0; i < 150 && App.btl_chr_hp[0] == hp; i++)
			host.Step();
		Assert.True(App.btl_chr_hp[0] > hp);
		Assert.Equal(0, App.scr_flg[661]);

		Assert.True(Play.FightByAttacking(host));
		Assert.True(Play.RunUntil(host, 13, 100));
	}

	// Beat skills (arts) come with the levels: the level 1 hero knows none, a won battle or a few
	// bring level 2 and his sword's first two (30, 31). An art costs BP, which his turns fill.
	[Fact]
	public void AnArtLearnedOnLevelUpCostsBp()
	{
		Assert.True(MeetSlimes());
		for (int n = 0; App.scr_hensu[738] < 2; n++)
		{
			Assert.True(n < 10, "no level up");
			Assert.True(Play.FightByAttacking(host));
			Assert.True(Play.RunUntil(host, 13, 100));
			if (App.scr_hensu[738] < 2)
				Assert.True(MeetSlimesAgain());
		}
		Assert.True(MeetSlimesAgain());
		Assert.True(Play.WaitForCommand(host));
		int bp = App.scr_hensu[800];
		Assert.True(bp >= 10);
		for (int i = 0; i < 3 && App.btl_pha == 2; i++)	// the art button (a tap can go unseen)
		{
			Assert.True(Play.TapKey(host, 15));
			host.Run(5);
		}
		Assert.Equal(8, App.btl_pha);
		Assert.Equal(2, App.have_item_list_max);
		Assert.Equal(30, App.have_item_list[0]);
		ChooseRow(0);
		Assert.Equal(7, App.btl_pha);
		Assert.Equal(30, App.skillIdxSta);
		Assert.True(Play.TapEnemy(host));
		for (int i = 0; i < 60 && App.scr_hensu[800] == bp; i++)
			host.Step();
		Assert.Equal(bp - 10, App.scr_hensu[800]);

		Assert.True(Play.FightByAttacking(host));
		Assert.True(Play.RunUntil(host, 13, 100));
	}

	[Fact]
	public void EscapingReturnsToTheMap()
	{
		int exp = Exp;
		Assert.True(MeetSlimes());
		Assert.True(Play.WaitForCommand(host));
		Play.Command(host, 5);					// the item list, with nothing in the bag
		Assert.Equal(9, App.btl_pha);
		Assert.Equal(0, App.have_item_list_max);
		host.Run(5);
		Assert.True(Play.TapKey(host, 8));		// back
		host.Run(5);
		Assert.Equal(2, App.btl_pha);
		Assert.True(Play.TapKey(host, 22));		// the flee button
		host.Run(5);
		Assert.Equal(49, App.btl_pha);			// "Run away?"
		Assert.True(Play.TapKey(host, 18));		// yes
		Assert.True(Play.RunUntil(host, 13, 300));
		Assert.Equal(exp, Exp);
		Assert.False(App.battle_flg);
	}

	[Fact]
	public void LostBattleReachesTheGameOverChoiceAndRetryRestartsIt()
	{
		Assert.True(MeetWolves());
		Assert.Equal(1, App.scr_hensu[317]);
		int enemies = App.btl_chr_max - App.btl_ply_max;
		Assert.True(Play.FightByAttacking(host));
		Assert.True(Play.RunUntil(host, 39, 30));
		Assert.True(App.zenmetu_flg);
		Assert.Equal(0, App.btl_chr_hp[0]);
		host.Run(10);

		// Reviving costs 100 premium points; with none bought the row does nothing.
		Assert.True(Play.TapKey(host, 14));
		host.Run(5);
		Assert.True(Play.TapKey(host, 14));
		host.Run(30);
		Assert.Equal(39, App.gamPha);
		Assert.Equal(0, App.q_active2);

		// Retry: the battle starts again from its beginning.
		Assert.True(Play.TapKey(host, 15));
		host.Run(5);
		Assert.True(Play.TapKey(host, 15));
		Assert.True(Play.RunUntil(host, 49, 100));
		Assert.True(Play.RunUntil(host, 34, 100));
		Assert.False(App.zenmetu_flg);
		Assert.Equal(App.btl_chr_hp_max[0], App.btl_chr_hp[0]);
		Assert.Equal(enemies, App.btl_chr_max - App.btl_ply_max);
	}

	[Fact]
	public void LostBattleCanGoBackToTheTitle()
	{
		Assert.True(MeetWolves());
		Assert.True(Play.FightByAttacking(host));
		Assert.True(Play.RunUntil(host, 39, 30));
		host.Run(10);
		Assert.True(Play.TapKey(host, 16));
		host.Run(5);
		Assert.True(Play.TapKey(host, 16));
		Assert.True(Play.RunUntil(host, 7, 300));
	}
}
