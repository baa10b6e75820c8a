// Stands in for the ad service `ChartboostMain` (banner and interstitial ads, ad rewards).
// No ad is ever loaded: it caches and shows nothing and reports no reward.
public class ChartboostMain
{
	static ChartboostMain instance;

	// Banner: 0 nothing asked yet, 2 the load failed (nothing to show; the game asks again).
	int banner_stat = 0;
	public int banner_pos { get; private set; }
	public bool banner_shown { get; private set; }

	public static ChartboostMain GetInstance()
	{
		if (instance == null) {
			instance = new ChartboostMain();
		}
		return instance;
	}

	public void RequestBanner(int pos)
	{
		banner_pos = pos;
		banner_stat = 2;
	}

	// Only a loaded banner (stat 1) could be shown; none ever is.
	public void ShowBanner()
	{
		banner_shown = (banner_stat == 1);
	}

	public void HideBanner()
	{
		banner_shown = false;
	}

	public int get_ad_banner_stat()
	{
		return banner_stat;
	}

	// Interstitials: no ad is ever cached, so each request is only counted and a show request
	// ends at once (stat 0, not showing).
	public int interstitial_req { get; private set; }

	public void cb_cache_interstitial()
	{
		interstitial_req++;
	}

	public void RequestInterstitial()
	{
		interstitial_req++;
	}

	public void ShowReqInterstitial()
	{
		interstitial_req++;
	}

	public void ShowInterstitial()
	{
		interstitial_req++;
	}

	public void cb_show_interstitial()
	{
		interstitial_req++;
	}

	// 1 would mean an interstitial is showing.
	public int get_ad_interstitial_stat()
	{
		return 0;
	}

	public int get_cb_interstitial_stat()
	{
		return 0;
	}

	// -1: no reward product.
	public int chk_ad_product()
	{
		return -1;
	}

	public int chk_ad_unlcok_product()
	{
		return -1;
	}
}
