using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The game runs from its start through the player's host loop, as `dotnet run --project player` does.
public class BootTests : GameTest
{
	[Fact]
	public void FirstRunDownloadsTheDataAndReachesTheTitleMenu()
	{
		Host host = new Host(save);
		Play.FirstRunToTitle(host);
		Assert.Equal(7, host.App.gamPha);
		Assert.Equal(256, new FileInfo(Path.Combine(save, "mem", "savedata0")).Length);	// the system record
		string[] data = Directory.GetFiles(save, "data0*.bin", SearchOption.AllDirectories);
		Assert.Equal(4, data.Length);	// two files and their hashes
	}

	// A phone with no network: the download fails, is retried, and ends on the game's error screen.
	[Fact]
	public void FirstRunWithoutNetworkShowsTheErrorAndDownloadsNothing()
	{
		Binding.network = false;
		try
		{
			Host host = new Host(save);
			Play.FirstRunToDownload(host);
			while (host.App.gamMod != 30 && host.App.gamMod != 31 && host.Frame < 2000) host.Step();
			Assert.Equal(30, host.App.gamMod);
			Assert.Empty(Directory.GetFiles(save, "data0*.bin", SearchOption.AllDirectories));
		}
		finally
		{
			Binding.network = true;
		}
	}

	[Fact]
	public void LaterRunChecksTheDataAndGoesStraightToTheLogo()
	{
		Play.FirstRunToTitle(new Host(save));
		Host host = new Host(save);
		Assert.True(Play.RunUntil(host, 7, 1500));
	}

	// An achievement record left empty by an interrupted write starts over cleared.
	[Fact]
	public void EmptyAchievementRecordStillStarts()
	{
		Play.FirstRunToTitle(new Host(save));
		File.WriteAllBytes(Path.Combine(save, "mem", "gc_save"), new byte[0]);
		Host host = new Host(save);
		Assert.True(Play.RunUntil(host, 7, 1500));
	}

	[Fact]
	public void BrokenDataFileIsOfferedForDownloadAgain()
	{
		Play.FirstRunToTitle(new Host(save));
		string file = Directory.GetFiles(save, "data01.bin", SearchOption.AllDirectories)[0];
		File.WriteAllBytes(file, new byte[] { 1, 2, 3 });
		Host host = new Host(save);
		while (host.App.gamMod != 27 && host.Frame < 1500) host.Step();
		Assert.Equal(27, host.App.gamMod);
	}
}
