using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

// dotnet run --project player -- [--save DIR] [--frames N] [command ...]
// Commands (from the arguments, else from standard input): wait N | key NAME | tap X Y |
// pause | resume | quit. Keys are engine KeyCode names (Return, Escape, UpArrow, Z, ...); taps are
// in the game's 960x640 space, origin top left. After the commands, N more frames run (default 300).
// Each change of the game's phase is printed.
public static class Program
{
	public static int Main(string[] args)
	{
		string save = Path.Combine(Environment.CurrentDirectory, "save");
		int frames = 300;
		List<string> words = new List<string>();
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--save") save = args[++i];
			else if (args[i] == "--frames") frames = int.Parse(args[++i]);
			else words.AddRange(args[i].Split(new[] { ' ', ';' }, StringSplitOptions.RemoveEmptyEntries));
		}
		if (words.Count == 0 && Console.IsInputRedirected)
			words.AddRange(Console.In.ReadToEnd().Split(new[] { ' ', '\n', '\r', '\t', ';' }, StringSplitOptions.RemoveEmptyEntries));

		Directory.CreateDirectory(save);
		Host host = new Host(save);
		int pha = -1, mod = -1;
		Action show = () =>
		{
			gameSystem.GameLib app = host.App;
			if (app.gamPha != pha || app.gamMod != mod)
			{
				pha = app.gamPha; mod = app.gamMod;
				Console.WriteLine($"frame {host.Frame}: gamPha {pha} gamMod {mod}");
			}
		};
		Action<int> run = n => { for (int k = 0; k < n && !EngineHost.QuitRequested; k++) { host.Step(); show(); } };

		for (int i = 0; i < words.Count && !EngineHost.QuitRequested; i++)
		{
			switch (words[i])
			{
				case "wait": run(int.Parse(words[++i])); break;
				case "key": host.Key(Enum.Parse<KeyCode>(words[++i])); show(); break;
				case "tap": host.Tap(int.Parse(words[i + 1]), int.Parse(words[i + 2])); i += 2; show(); break;
				case "pause": host.Pause(true); break;
				case "resume": host.Pause(false); break;
				case "quit": EngineHost.QuitRequested = true; break;
				default: Console.Error.WriteLine("unknown command: " + words[i]); return 2;
			}
		}
		run(frames);
		Console.WriteLine(EngineHost.QuitRequested ? "quit" : $"stopped after {host.Frame} frames");
		return 0;
	}
}
