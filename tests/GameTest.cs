using System;
using System.IO;

// Each test plays with a storage folder of its own, removed afterwards.
public abstract class GameTest : IDisposable
{
	protected readonly string save = Play.NewSaveFolder();

	public virtual void Dispose()
	{
		if (Directory.Exists(save))
			Directory.Delete(save, true);
	}
}

// A new game from the program's start, on the first map (field 0, place 0).
public abstract class FieldTest : GameTest
{
	protected readonly Host host;

	protected FieldTest(int settle = 10, bool japanese = false)
	{
		Play.Japanese(japanese);
		host = new Host(save);
		Play.FirstRunToTitle(host);
		host.Run(30);
		Xunit.Assert.True(Play.NewGameToField(host));
		host.Run(settle);
	}

	protected gameSystem.GameLib App => host.App;

	public override void Dispose()
	{
		Play.Japanese(false);
		Binding.test_points_bought = 0;
		base.Dispose();
	}
}
