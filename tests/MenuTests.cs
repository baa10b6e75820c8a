using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The field main menu's rows, each opened from a new game on the field (the hero alone, with his
// bronze sword and cloth tunic) through the player's host loop, doing its work and closing.
public class MenuTests : FieldTest
{
	public MenuTests() : base(20)
	{
	}

	void Key(int key, int frames = 5)
	{
		Assert.True(Play.TapKey(host, key), "no touch key " + key);
		host.Run(frames);
	}

	// A choice button: the first tap moves the cursor there, the second decides.
	void Choose(int key)
	{
		Key(key);
		Key(key);
	}

	void Back()
	{
		host.Key(KeyCode.Escape);
		host.Run(10);
	}

	// Closes the field menu from one of its rows: back to the main menu, then out to the field.
	void BackToField()
	{
		Back();
		Assert.Equal(0x20, App.mnuFlg);
		Back();
		Assert.Equal(0, App.mnuFlg);
		Assert.Equal(13, App.gamPha);
	}

	void OpenRow(int row)
	{
		Assert.True(Play.OpenFieldMenu(host));
		Play.OpenMenuRow(host, row);
		Assert.Equal(0x30, App.mnuFlg & 0x30);
	}

	// Party and item changes that the story's scripts make (CON, chests, battles), made directly.
	void Join(int chr) => App.scr_hensu[Array.IndexOf(App.scr_hensu, (short)-1, 269, 6)] = (short)chr;

	int Hp(int chr) => (App.scr_hensu[394 + chr] & 0xffff) + App.scr_hensu[1115 + chr] * 0x10000;

	void SetHp(int chr, int hp)
	{
		App.scr_hensu[394 + chr] = (short)hp;
		App.scr_hensu[1115 + chr] = 0;
	}

	object Call(string name, params object[] args) =>
		typeof(gameSystem).GetMethods(BindingFlags.Instance | BindingFlags.NonPublic)
			.First(m => m.Name == name && m.GetParameters().Length == args.Length).Invoke(host.Game, args);

	void GetWeapon(int item) => Call("add_have_wep_item", App, item, 0, new short[0]);

	int Attack(int chr) => (int)Call("get_equ_wep_atk", App, chr, 0);

	[Fact]
	public void StatusShowsTheMemberTurnsItsPageAndCloses()
	{
		OpenRow(0);
		Assert.Equal("Status", App.menu_title);
		host.Tap(920, 270);		// the next-page arrow: the personal page
		host.Run(30);
		Assert.Equal(1, App.selGrp);
		Key(22, 10);			// the first of the three buttons: the member's skills
		Assert.Equal("Energi", App.menu_title);
		Back();
		Assert.Equal("Status", App.menu_title);
		BackToField();
	}

	[Fact]
	public void TacticsSwapsThePartyOrder()
	{
		Join(1);
		OpenRow(1);
		Assert.Equal("Formation", App.menu_title);
		Key(14);				// the leader's cell: picked
		Key(16);				// the second member's cell: they change places
		Assert.Equal(1, App.scr_hensu[269]);
		Assert.Equal(0, App.scr_hensu[270]);
		Back();
		Assert.Equal(0x20, App.mnuFlg);
		Back();
		Assert.Equal(0, App.mnuFlg);
		Assert.Equal(1, App.scr_hensu[269]);
	}

	[Fact]
	public void AHealingItemRaisesHpAndIsUsedUp()
	{
		App.scr_flg[660 + 1] = 1;	// a herb
		SetHp(0, 5);
		OpenRow(2);
		Assert.Equal("Item", App.menu_title);
		Key(19);				// the herb, under the cursor
		Key(14, 10);			// on the hero
		Assert.Equal(55, Hp(0));
		Assert.Equal(0, App.scr_flg[660 + 1]);
		host.Tap(480, 320);		// the used-up notice
		host.Run(10);
		Back();
		Assert.Equal(0x20, App.mnuFlg);
		Back();
		Assert.Equal(0, App.mnuFlg);
	}

	// The first message box of a run: a herb bought right after a new game, used on the hero at
	// full HP, is refused and kept.
	[Fact]
	public void AHerbOnAHeroAtFullHpIsRefusedAndKept()
	{
		Play.BuyAHerb(host);
		int hp = Hp(0);
		OpenRow(2);
		Key(19);				// the herb
		Key(14, 10);			// on the hero: "Already at max!"
		Assert.NotEqual(0, App.dialogFlg);
		Assert.Equal(hp, Hp(0));
		Assert.Equal(1, App.scr_flg[660 + 1]);
		host.Tap(480, 320);
		host.Run(10);
		Assert.Equal(0, App.dialogFlg);
		Back();
		BackToField();
	}

	[Fact]
	public void ATravelWingFliesToATownAndIsUsedUp()
	{
		App.scr_flg[660 + 6] = 1;
		OpenRow(2);
		Key(19, 10);			// the travel wing: the towns on the world map
		Assert.Equal("Travel wing", App.menu_title);
		Assert.Equal(1, App.mnuMax);
		host.Tap(480, 484);		// the town in the middle of the list
		host.Run(5);
		Key(15);				// yes: the flight, then the map again
		for (int i = 0; i < 100 && App.gamPha == 13; i++)
			host.Step();
		Assert.NotEqual(13, App.gamPha);
		Assert.True(Play.RunUntil(host, 13, 300));
		host.Run(10);
		Assert.Equal(16 * 60, App.gchr_x[App.plyIdx]);
		Assert.Equal(17 * 60, App.gchr_y[App.plyIdx]);
		Assert.Equal(0, App.scr_flg[660 + 6]);
		Assert.Equal(0, App.mnuFlg);
	}

	[Fact]
	public void APresentRaisesAMembersTrust()
	{
		Join(1);
		App.scr_flg[660 + 7] = 1;	// a flower
		OpenRow(2);
		Key(19);				// the flower, under the cursor
		Key(15);				// for Beth: her answer, her trust gauge rising
		host.Run(30);
		Assert.Equal(5, App.genCnt);
		Assert.Equal(0, App.scr_flg[660 + 7]);
		host.Tap(480, 320);		// taken
		host.Run(10);
		Assert.Equal(5, App.scr_hensu[39]);	// Beth's trust
		Assert.Equal(0, App.genFlg);
		BackToField();
	}

	[Fact]
	public void AFieldSkillHealsAndCostsMp()
	{
		Join(1);				// Beth knows Heal
		SetHp(0, 5);
		int mp = App.scr_hensu[410 + 1];
		OpenRow(3);
		Assert.Equal("Magic", App.menu_title);
		Key(28);				// Beth's skills
		Assert.Equal(10, App.have_item_list[0]);
		Key(19);				// Heal
		Key(14, 10);			// on the hero
		Assert.True(Hp(0) > 5);
		Assert.True(App.scr_hensu[410 + 1] < mp);
		Back();
		BackToField();
	}

	[Fact]
	public void TheQuestLogListsTheStoryAndTheQuests()
	{
		App.scr_flg[400 + 113] = 1;	// the first request
		OpenRow(4);
		Assert.Equal("Story", App.menu_title);
		Assert.Equal(1, App.have_item_list_max);
		Assert.Equal(0, App.have_item_list[0]);
		Key(16);				// the quest tab
		Assert.Equal("Quest", App.menu_title);
		Assert.Equal(113, App.have_item_list[0]);
		Assert.Equal(1, App.genCnt);	// one taken
		BackToField();
	}

	[Fact]
	public void HelpOpensATopicAndCloses()
	{
		OpenRow(5);
		Assert.Equal("Help", App.menu_title);
		host.Tap(265, 161);		// the first topic
		host.Run(5);
		Assert.Equal(1, App.sys_menu_pha);
		Back();
		Assert.Equal(0, App.sys_menu_pha);
		BackToField();
	}

	[Fact]
	public void EquippingAWeaponChangesTheSlotAndTheAttack()
	{
		Assert.Equal(60, App.scr_hensu[514]);	// the bronze sword
		GetWeapon(61);
		int atk = Attack(0);
		OpenRow(6);
		Assert.Equal("Equip", App.menu_title);
		Key(14);				// the weapon slot: the weapons the hero can hold
		Choose(15);				// the iron sword
		Assert.Equal(61, App.scr_hensu[514]);
		Assert.Equal(atk + 8, Attack(0));
		BackToField();
	}

	[Fact]
	public void TheStartingWeaponTakenOffGoesToTheBag()
	{
		OpenRow(6);
		Key(14);				// the weapon slot
		Key(14);				// take it off (the first row, under the cursor)
		Assert.Equal(-1, App.scr_hensu[514]);
		Assert.Equal(0, App.scr_hensu[1700] & 0xff);	// the bronze sword in the bag
		Key(14);				// the weapon slot again
		Key(14);				// the bronze sword
		Assert.Equal(60, App.scr_hensu[514]);
		Assert.Equal(-1, App.scr_hensu[1700]);
		BackToField();
	}

	[Fact]
	public void BestEquipmentPutsOnTheStrongest()
	{
		GetWeapon(61);
		App.scr_flg[660 + 181] = 1;	// leather armour
		OpenRow(6);
		Key(18);				// best equipment for this member: asks
		Choose(22);				// yes
		Assert.Equal(61, App.scr_hensu[514]);
		Assert.Equal(181, App.scr_hensu[522]);
		Assert.Equal(1, App.scr_flg[660 + 180]);	// the tunic back in the bag
		Key(23);				// the notice
		BackToField();
	}

	[Fact]
	public void CustomiseFeedsOneWeaponToAnother()
	{
		GetWeapon(61);			// record 5 (1 to 4: the four members' starting weapons)
		GetWeapon(60);			// record 6, to be used up
		OpenRow(7);
		Assert.Equal("Customize", App.menu_title);
		Key(16);				// the hero
		Choose(16);				// the iron sword as the base
		Choose(15);				// the spare bronze sword as material
		Key(20);				// done: asks
		Key(15);				// yes
		Key(14);				// the notice
		Assert.True(App.scr_hensu[1850 + 4 * 8] > 0);		// the iron sword's experience
		Assert.Equal(-1, App.scr_hensu[1850 + 5 * 8]);	// the spare bronze sword's record freed
		Assert.Equal(-1, App.scr_hensu[1701]);
		Back();
		BackToField();
	}

	[Fact]
	public void TheMonsterBookShowsASeenMonster()
	{
		Call("mon_zukan_set", App, 30, 1);	// met in battle
		OpenRow(8);
		Assert.Equal(-2, App.have_item_list[0]);	// the section heading
		Assert.Equal(30, App.have_item_list[1]);
		Assert.Equal(-1, App.have_item_list[2]);	// not met yet
		host.Tap(164, 401);		// the row below the middle one
		host.Run(10);
		Assert.Equal(1, App.itemIdx);
		Assert.Equal(30, App.now_monster_group_tbl[0]);
		Assert.True(App.monster_dat_tbl[0][6] > 0);	// its HP, read from set1_008
		Assert.Equal(3, App.scr_flg[1331 + 60 / 8] >> 4 & 3);	// seen and now viewed
		BackToField();
	}

	[Fact]
	public void ThePremiumShopWantsPointsForItsItems()
	{
		OpenRow(9);
		Key(14);				// the notice
		Assert.Equal(1, App.sys_save[47]);
		Choose(14);				// buy items
		Assert.Equal(3, App.mnuMax);
		Key(14);				// a lottery ticket, 100 ADP: not with 0 ADP
		Assert.Equal(0, App.shop_sel_flg);
		Assert.Equal(0, App.scr_flg[600 + 19]);
		Key(8);					// back: done shopping?
		Choose(15);				// yes: the shop's list
		Assert.Equal(0, App.selSys);
		Key(8);					// and out
		Assert.Equal(0x20, App.mnuFlg);
		Assert.Equal(0, App.kakin_shop_flg);
	}

	[Fact]
	public void PointsBoughtThroughBillingBuyAnItem()
	{
		OpenRow(9);
		Key(14);				// the notice
		Binding.test_points_bought = 100;	// the billing stand-in's answer for this purchase
		Choose(16);				// buy points: the game is saved first
		Choose(14);
		Key(18);				// file 1
		Key(18);				// yes
		Assert.True(File.Exists(Path.Combine(save, "mem", "savedata2")));
		host.Tap(480, 320);		// the notice: then the purchase
		host.Run(10);
		Assert.Equal(100, Play.Pair(App.kakin_hensu, 0));

		Choose(14);				// buy items
		Key(14);				// the ticket: how many
		host.Tap(471, 366);		// one
		host.Run(5);
		Key(15);				// yes
		Assert.Equal(1, App.scr_flg[600 + 19]);
		Assert.Equal(0, Play.Pair(App.kakin_hensu, 0));
	}

	[Fact]
	public void SaveWritesTheRecordAndLoadRestoresIt()
	{
		OpenRow(10);
		Key(14);				// save, under the cursor
		Assert.Equal("Save", App.menu_title);
		Key(18);				// file 1
		Key(18);				// yes
		Assert.True(File.Exists(Path.Combine(save, "mem", "savedata2")));
		Key(14);				// the notice
		Back();
		Back();
		Back();
		Assert.Equal(0, App.mnuFlg);

		host.Tap(600, 320);		// two cells east
		host.Run(30);
		Assert.NotEqual(720, App.gchr_x[App.plyIdx]);

		OpenRow(10);
		Choose(15);				// load
		Key(18);				// file 1
		Key(18);				// yes
		Assert.True(Play.RunUntil(host, 13, 300));
		host.Run(20);
		Assert.Equal(720, App.gchr_x[App.plyIdx]);
		Assert.Equal(720, App.gchr_y[App.plyIdx]);
	}

	[Fact]
	public void TheHistoryOpensWithTheLastMessages()
	{
		Play.TapCell(host, 13, 14);		// the villager
		string said = App.scr_msg[0];
		Assert.False(string.IsNullOrEmpty(said));
		host.Tap(480, 500);
		host.Run(10);
		host.Tap(480, 500);
		host.Run(10);

		OpenRow(10);
		Choose(16);				// history
		host.Run(20);
		Assert.Equal(1, App.rireki_disp_flg);
		Assert.Contains(said, App.scr_keep_msg.Take(App.scr_keep_msg_idx));
		Back();					// closes it, back in the system menu
		Assert.Equal(0, App.rireki_disp_flg);
		Assert.Equal(0x30, App.mnuFlg & 0x30);
		BackToField();
	}

	// Right after a new game: the text speed and the difficulty, whose change is reported with the
	// story step.
	[Fact]
	public void OptionsFromTheMenuChangeTheTextSpeedAndTheDifficulty()
	{
		sbyte before = App.sys_save[6];
		OpenRow(10);
		Choose(17);				// options
		Assert.Equal("Option", App.menu_title);
		host.Tap(920, 270);		// the second page
		host.Run(30);
		host.Tap(200, 206);		// text speed
		host.Run(3);
		host.Tap(650, 206);
		host.Run(3);
		host.Tap(200, 512);		// the difficulty
		host.Run(3);
		host.Tap(650, 512);
		host.Run(3);
		Assert.NotEqual(App.scr_flg[140], App.sys_save[25]);
		Back();
		Assert.Equal(App.sys_save[25], App.scr_flg[140]);
		Assert.Equal(1 - before, App.sys_save[6]);
		Assert.Equal(1 - before, (sbyte)File.ReadAllBytes(Path.Combine(save, "mem", "savedata0"))[6]);
		BackToField();
	}

	[Fact]
	public void QuitReturnsToTheTitle()
	{
		OpenRow(10);
		Choose(18);				// quit: asks
		Choose(15);				// yes
		Assert.True(Play.RunUntil(host, 7, 300));
		Assert.Equal(0, App.mnuFlg);
	}

	[Fact]
	public void ACombinationSkillIsMadeFromTwoMembersSpells()
	{
		Join(1);
		App.scr_hensu[21] = 60;		// the story far enough on
		OpenRow(11);
		Key(19);				// the first empty slot: the hero's spells (Mend, Fire)
		Choose(20);				// Fire: Beth's spells that go with it
		Key(19);				// Heal
		Key(16);				// make it
		Assert.Equal(1 << 12 | (2 + 1), App.scr_hensu[3050]);	// Blaze, with Beth
		Assert.Equal(1 << 8 | 10, App.scr_hensu[3074]);		// from Fire and Heal
		Key(14);				// the notice
		BackToField();
	}
}
