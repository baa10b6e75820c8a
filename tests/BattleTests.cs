using System;
using System.IO;
using Xunit;

// Battles from a random encounter on the first map, run from the program's start through the
// player's host loop. The map's encounter file (mp00_0_emy) has no encounters around the start,
// slimes and bats (group 0) up to x 22 and wolves (group 1) from x 23 on; the first encounter
// comes after 38 steps at the least. Whatever the random numbers, a level 1 hero beats any
// group 0 and falls to the wolves (a bite takes more than the hero's 56 HP).
public class BattleTests : IDisposable
{
	readonly string save = Play.NewSaveFolder();
	readonly Host host;

	public BattleTests()
	{
		host = new Host(save);
		Play.FirstRunToTitle(host);
		host.Run(30);
		Assert.True(Play.NewGameToField(host));
		host.Run(30);
	}

	public void Dispose()
	{
		if (Directory.Exists(save))
			Directory.Delete(save, true);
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

		// First a spell (magic, the only one known) on an enemy: it costs SP.
		Assert.True(Play.WaitForCommand(host));
		int sp = App.btl_chr_sp[0];
		Play.Command(host, 4);
		Assert.Equal(8, App.btl_pha);
		host.Run(10);
		Play.TapKey(host, 19);
		host.Run(10);
		Assert.Equal(7, App.btl_pha);
		Assert.True(Play.TapEnemy(host));
		for (int i = 0; i < 60 && App.btl_chr_sp[0] == sp; i++)
			host.Step();
		Assert.True(App.btl_chr_sp[0] < sp);

		Assert.True(Play.FightByAttacking(host));
		Assert.True(Play.RunUntil(host, 13, 100));
		Assert.True(App.btl_get_exp > 0);
		Assert.Equal(exp + App.btl_get_exp + App.btl_get_exp_bonus, Exp);
		Assert.True(Gold > gold);
		Assert.False(App.battle_flg);
	}

	[Fact]
	public void EscapingReturnsToTheMap()
	{
		int exp = Exp;
		Assert.True(MeetSlimes());
		Assert.True(Play.WaitForCommand(host));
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
