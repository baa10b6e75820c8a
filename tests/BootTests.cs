using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The game runs from its start through the player's host loop, as `dotnet run --project player` does.
public class BootTests : IDisposable
{
	readonly string save = Path.Combine(Path.GetTempPath(), "boot_" + Guid.NewGuid().ToString("N"));

	public void Dispose()
	{
		if (Directory.Exists(save))
			Directory.Delete(save, true);
	}

	[Fact]
	public void FirstRunSavesTheSystemRecord()
	{
		Host host = new Host(save);
		host.Run(5);
		string record = Path.Combine(save, "mem", "savedata0");
		Assert.True(File.Exists(record));
		Assert.Equal(256, new FileInfo(record).Length);
	}
}
