using System;
using Solmevio.AdSystem.Config;

/// <summary>
/// An ad network that shows banners for ad events. OktAdSystem initializes it with the ad system
/// config, asks it to preload, and shows the banner of the first network that has one.
/// </summary>
public interface IOktBanner
{
	void InitializeBanner(AdSystemConfig pConfiguration);
	bool IsBannerInitialized();
	bool AreBannersAvailable(AdEvent pAdEvent);
	bool IsPlayingBanner();
	bool IsPreloadingBanner();

	/// <summary>
	/// dOnAvailabilityResponse gets (true, null) once a banner is ready, else (false, error).
	/// </summary>
	void PreloadBanner(AdEvent pAdEvent, Action<bool, string> dOnAvailabilityResponse);

	/// <summary>
	/// OnAdFinished gets whether the banner was shown.
	/// </summary>
	void ShowBanner(AdEvent pAdEvent, Action<bool> OnAdFinished);
	void HideBanner();
}
