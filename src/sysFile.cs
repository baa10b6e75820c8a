using System.IO;

using UnityEngine;

public class sysFile
{
	// Reads a data file by name: from its downloaded bundle when the bundle table names one and
	// the bundle is there, else from Resources. Outside Japan a "set" name tries its "e" file
	// first, as the PNG loader does. No file gives null and size 0.
	public static byte[] fread_buff(string name, out int size, bool japan)
	{
		TextAsset txt = null;
		if (!japan && name.IndexOf("set") == 0) {
			txt = text_load("e" + name);
		}
		if (txt == null) {
			txt = text_load(name);
		}
		byte[] buff = null;
		if (txt != null) {
			buff = txt.bytes;
		}
		if (buff == null || buff.Length == 0) {
			size = 0;
			return null;
		}
		size = buff.Length;
		return buff;
	}

	static TextAsset text_load(string name)
	{
		string bundle_name = null;
		if (Glb.Wk.game_system != null) {
			bundle_name = Glb.Wk.game_system.get_data_bundle_name(name);
		}
		return res_load(name, bundle_name, typeof(TextAsset)) as TextAsset;
	}

	// From the bundle file when it is there, else from Resources.
	public static Object res_load(string name, string bundle_name, System.Type type)
	{
		Object res = null;
		if (bundle_name != null && File.Exists(bundle_name)) {
			AssetBundle bundle = AssetBundle.CreateFromFile(bundle_name);
			if (bundle != null) {
				res = bundle.Load(name, type);
				bundle.Unload(false);
			}
		}
		else {
			res = Resources.Load(name, type);
		}
		return res;
	}
}
