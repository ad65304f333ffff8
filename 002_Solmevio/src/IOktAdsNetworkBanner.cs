using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The game's view of a house-ad banner: the network fills it in, shows it, and reports whether its
/// image could be loaded.
/// </summary>
public interface IOktAdsNetworkBanner
{
	Hashtable BannerExtraParameters { get; set; }
	string BannerLink { get; set; }
	Action<bool> BannerShownCallback { get; set; }
	string BannerText { get; set; }
	Texture BannerTexture { get; set; }

	void ShowBanner();
	void HideBanner();
	void NotifyReady();
	void NotifyError(string sError);
}
