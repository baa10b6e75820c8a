// Stand-in for the Unity engine (UnityEngine, Unity 4 shape), plain: it lets the game's code run,
// it does not render. Assets: Resources reads the folder that EngineHost.ResourcesPath names, and
// an AssetBundle is a zip archive whose entries are named as Resources files are. A file gives
// the type its extension says:
//   .png .jpg .jpeg          Texture2D (the image's width and height)
//   .bytes .txt .bin         TextAsset
//   .ttf .otf .fontsettings  Font (.ttf/.otf dynamic)
//   .prefab .fbx .obj .asset GameObject: a template outside the scene, as Unity's assets are, for
//                            Instantiate. A model file may hold lines of the form
//                              node NAME [PARENT]         a child object (with a MeshRenderer and
//                                                         one Material), under PARENT or the root
//                              clip NAME [SECONDS] [WRAP] an animation clip (WRAP: Once, Loop,
//                                                         ClampForever); the first is the default
//                            and no other lines count.
//   .wav .ogg .mp3           AudioClip (a WAV's length in seconds)
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
	public sealed class TextAsset : Object
	{
		readonly byte[] data;

		internal TextAsset(string name, byte[] data)
		{
			this.name = name;
			this.data = data;
		}

		// A fresh copy each time, as Unity's.
		public byte[] bytes { get { return (byte[])data.Clone(); } }

		public string text
		{
			get { using (StreamReader r = new StreamReader(new MemoryStream(data), Encoding.UTF8, true)) return r.ReadToEnd(); }
		}
	}

	internal static class AssetFile
	{
		// The asset that a file's bytes make, or null for a kind of file that is no asset.
		internal static Object Make(string fileName, byte[] data)
		{
			string name = Path.GetFileNameWithoutExtension(fileName);
			switch (Path.GetExtension(fileName).ToLowerInvariant()) {
			case ".png": case ".jpg": case ".jpeg":
				Texture2D tex = new Texture2D(2, 2, TextureFormat.ARGB32, false);
				tex.LoadImage(data);
				tex.name = name;
				return tex;
			case ".bytes": case ".txt": case ".bin":
				return new TextAsset(name, data);
			case ".ttf": case ".otf":
				return new Font(name, true);
			case ".fontsettings":
				return new Font(name, false);
			case ".prefab": case ".fbx": case ".obj": case ".asset":
				return Model(name, data);
			case ".wav": case ".ogg": case ".mp3":
				return new AudioClip(name, AudioClip.WavLength(data));
			}
			return null;
		}

		static GameObject Model(string name, byte[] data)
		{
			GameObject root = new GameObject(name, false);
			Dictionary<string, GameObject> nodes = new Dictionary<string, GameObject>();
			Animation anim = null;
			foreach (string raw in Encoding.UTF8.GetString(data).Split('\n')) {
				string[] f = raw.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
				if (f.Length >= 2 && f[0] == "node") {
					GameObject go = new GameObject(f[1], false);
					MeshRenderer mr = go.AddComponent<MeshRenderer>();
					mr.materials = new Material[] { new Material("") };
					GameObject parent;
					if (f.Length < 3 || !nodes.TryGetValue(f[2], out parent)) parent = root;
					go.transform.parentT = parent.transform;
					parent.transform.children.Add(go.transform);
					nodes[f[1]] = go;
				}
				else if (f.Length >= 2 && f[0] == "clip") {
					float len = 0f;
					WrapMode wrap = WrapMode.Default;
					if (f.Length >= 3) float.TryParse(f[2], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out len);
					if (f.Length >= 4) Enum.TryParse(f[3], out wrap);
					if (anim == null) anim = root.AddComponent<Animation>();
					anim.AddClip(new AnimationClip(f[1], len, wrap));
				}
			}
			return root;
		}

		// Whether a file name, without its extension, is the asked-for name ('/' between folders).
		internal static bool Names(string path, string name)
		{
			int dot = path.LastIndexOf('.');
			if (dot > path.LastIndexOf('/')) path = path.Substring(0, dot);
			return string.Equals(path, name, StringComparison.OrdinalIgnoreCase);
		}
	}

	public static class Resources
	{
		// Loaded assets by file, so a name loads to the same object until it is unloaded.
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		// The first file (in name order) of that name whose asset is of the type; null if none.
		public static Object Load(string path, Type systemTypeInstance)
		{
			foreach (string file in Files(path)) {
				Object o;
				if (!cache.TryGetValue(file, out o) || o.destroyed) {
					o = AssetFile.Make(file, File.ReadAllBytes(file));
					if (o == null) continue;
					cache[file] = o;
				}
				if (systemTypeInstance.IsInstanceOfType(o)) return o;
			}
			return null;
		}

		public static void UnloadAsset(Object assetToUnload)
		{
			foreach (KeyValuePair<string, Object> kv in new List<KeyValuePair<string, Object>>(cache))
				if (ReferenceEquals(kv.Value, assetToUnload)) cache.Remove(kv.Key);
		}

		// Lets go of every loaded asset; the ones still referenced stay usable.
		public static void UnloadUnusedAssets() { cache.Clear(); }

		internal static void Clear() { cache.Clear(); }

		// Files under the Resources folder named `path` without their extension; folder and file
		// names match regardless of case, as Unity's.
		static List<string> Files(string path)
		{
			List<string> found = new List<string>();
			string dir = EngineHost.ResourcesPath;
			if (dir == null || path == null) return found;
			string[] parts = path.Split('/');
			for (int i = 0; i < parts.Length - 1; i++) {
				string next = null;
				if (Directory.Exists(dir))
					foreach (string d in Directory.GetDirectories(dir))
						if (string.Equals(Path.GetFileName(d), parts[i], StringComparison.OrdinalIgnoreCase)) { next = d; break; }
				if (next == null) return found;
				dir = next;
			}
			if (!Directory.Exists(dir)) return found;
			foreach (string f in Directory.GetFiles(dir))
				if (AssetFile.Names(Path.GetFileName(f), parts[parts.Length - 1])) found.Add(f);
			found.Sort(StringComparer.Ordinal);
			return found;
		}
	}

	public sealed class AssetBundle : Object
	{
		ZipArchive zip;
		readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		AssetBundle(ZipArchive zip) { this.zip = zip; }

		// null when the file is missing or no readable archive.
		public static AssetBundle CreateFromFile(string path)
		{
			if (path == null || !File.Exists(path)) return null;
			try {
				return new AssetBundle(new ZipArchive(new MemoryStream(File.ReadAllBytes(path)), ZipArchiveMode.Read));
			}
			catch (InvalidDataException) {
				return null;
			}
		}

		public Object Load(string name) { return Load(name, typeof(Object)); }

		public Object Load(string name, Type type)
		{
			if (zip == null) return null;
			foreach (ZipArchiveEntry e in zip.Entries) {
				if (!AssetFile.Names(e.FullName, name)) continue;
				Object o;
				if (!loaded.TryGetValue(e.FullName, out o)) {
					MemoryStream ms = new MemoryStream();
					using (Stream s = e.Open()) s.CopyTo(ms);
					o = AssetFile.Make(e.Name, ms.ToArray());
					if (o == null) continue;
					loaded[e.FullName] = o;
				}
				if (type.IsInstanceOfType(o)) return o;
			}
			return null;
		}

		// Frees the archive; with true the assets loaded from it are destroyed too.
		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects)
				foreach (Object o in loaded.Values) Destroy(o);
			loaded.Clear();
			if (zip != null) zip.Dispose();
			zip = null;
		}
	}
}
