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
