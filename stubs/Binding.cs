// Stands in for the native phone plug-in bridge `Binding` (storage paths, device answers, the web,
// contact and news pages, analytics, and the "priritec" points purchase, which is billing).
// Nothing here reaches a network, a shop or a web page. Billing answers unpaid: the purchase
// dialog ends at once with no points added and no item is bought, unless a test sets
// test_points_bought / test_items_bought itself.
using System.Collections.Generic;
using System.IO;

public static class Binding
{
	// The folder that stands for the phone's storage; the player or a test sets it.
	public static string folder = Path.Combine(Path.GetTempPath(), "game_storage");

	public static string package_name = "local.game";
	public static string model_name = "PC";
	public static string version = "1.0.0";
	// The download-server stand-in is reachable unless a test says otherwise.
	public static bool network = true;

	// Billing, set by a test's own call only.
	public static int test_points_bought = 0;
	public static List<string> test_items_bought = new List<string>();

	public static bool exe_open { get; private set; }
	public static bool priritec_open { get; private set; }
	public static int point_max { get; private set; }
	public static int user_point { get; private set; }
	static int point_add;

	public static string page_req { get; private set; }
	public static bool news_open { get; private set; }
	public static bool analytics_on { get; private set; }
	public static int analytics_count { get; private set; }

	// Device memory and external storage, each its own folder, ending with a separator since
	// the game joins file names straight onto them.
	public static string mem_path {
		get { return dir_get("mem"); }
	}

	public static string sdcard_path {
		get { return dir_get("sdcard"); }
	}

	static string dir_get(string name)
	{
		string path = Path.Combine(folder, name);
		Directory.CreateDirectory(path);
		return path + Path.DirectorySeparatorChar;
	}

	public static void exe_plugin_init()
	{
		Directory.CreateDirectory(folder);
		exe_open = true;
	}

	public static void exe_plugin_end()
	{
		exe_open = false;
	}

	public static bool sdcard_read_chk()
	{
		return Directory.Exists(Path.GetDirectoryName(sdcard_path));
	}

	public static bool netWorkCheck()
	{
		return network;
	}

	public static string model_name_get()
	{
		return model_name;
	}

	public static string ver_str_get()
	{
		return version;
	}

	// 0: the package is not tampered with.
	public static int crack_chk()
	{
		return 0;
	}

	// 0: not a controller phone, and no controller keys.
	public static int xplay_chk()
	{
		return 0;
	}

	public static int xplay_key_chk()
	{
		return 0;
	}

	// Pages open nothing; the last one asked for is kept. -1: no page was opened.
	public static int jump_web_page2(string url, string err_url)
	{
		page_req = url;
		return -1;
	}

	public static void otoiawase_req(string app_id)
	{
		page_req = app_id;
	}

	public static void news_req(int x, int y)
	{
		news_open = true;
	}

	public static void news_release()
	{
		news_open = false;
	}

	// Analytics sends nothing; events are only counted while it is created.
	public static void analytics_create()
	{
		analytics_on = true;
	}

	public static void analytics_destroy()
	{
		analytics_on = false;
	}

	public static void analytics_send(string category, string action, string label, long value)
	{
		if (analytics_on) {
			analytics_count++;
		}
	}

	// Points purchase.
	public static void priritec_plugin_init()
	{
		priritec_open = true;
		point_add = 0;
	}

	public static void priritec_plugin_reset()
	{
		priritec_open = true;
		point_add = 0;
	}

	public static void priritec_plugin_end()
	{
		priritec_open = false;
	}

	public static void priritec_point_max_set(int max)
	{
		point_max = max;
	}

	// The purchase dialog ends at once; only a test's own points are added.
	public static void priritec_point_buy()
	{
		point_add = test_points_bought;
		test_points_bought = 0;
	}

	public static void priritec_point_chk()
	{
		point_add = 0;
	}

	// -1: the dialog has finished.
	public static int priritec_point_dialog()
	{
		return -1;
	}

	// The points that the last dialog added, handed over once.
	public static int user_priritec_point_add_get()
	{
		int n = point_add;
		point_add = 0;
		return n;
	}

	public static void user_priritec_point_update(int point)
	{
		user_point = point;
	}

	public static bool priritec_buy_item_chk(string item)
	{
		return test_items_bought.Contains(item);
	}
}
