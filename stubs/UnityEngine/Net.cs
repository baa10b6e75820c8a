// Stand-in for the Unity engine (UnityEngine, Unity 4 shape), plain: it lets the game's code run,
// it does not render and never reaches the network. WWW answers from the local folder that
// EngineHost.ServerPath names, standing for the download server: the file is that folder plus
// the URL's path after the host ("https://host/a/b.bin" -> <ServerPath>/a/b.bin). file:// URLs
// read the local file. The answer is complete as soon as the WWW is made. While Binding.network
// is false (a phone with no network), a server URL answers an error, as a device would.
using System;
using System.IO;

namespace UnityEngine
{
	public sealed class WWW : IDisposable
	{
		byte[] data = new byte[0];
		readonly string err;

		public WWW(string url)
		{
			string file = null;
			Uri uri;
			if (Uri.TryCreate(url, UriKind.Absolute, out uri)) {
				if (uri.IsFile) file = uri.LocalPath;
				else if ((uri.Scheme == "http" || uri.Scheme == "https") && EngineHost.ServerPath != null)
					file = Path.Combine(EngineHost.ServerPath, Uri.UnescapeDataString(uri.AbsolutePath).TrimStart('/'));
			}
			if (file == null || !uri.IsFile && !Binding.network) err = "Couldn't resolve host";
			else if (!File.Exists(file)) err = uri.IsFile ? "Couldn't open file " + file : "404 Not Found";
			else data = File.ReadAllBytes(file);
		}

		public bool isDone { get { return true; } }
		public float progress { get { return 1f; } }
		public string error { get { return err; } }
		public byte[] bytes { get { return data; } }

		public void Dispose() { data = new byte[0]; }
	}
}
