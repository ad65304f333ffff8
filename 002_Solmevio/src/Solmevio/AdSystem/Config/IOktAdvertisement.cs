using System;

namespace Solmevio.AdSystem.Config
{
	/// <summary>
	/// An ad network that shows full-screen ads (interstitials and rewarded videos) for ad events.
	/// OktAdSystem tries the networks by Priority, lowest first, and waits NetworkCooldown seconds
	/// after a network showed an ad before it asks that network again.
	/// </summary>
	public interface IOktAdvertisement
	{
		int Priority { get; }
		float NetworkCooldown { get; }

		void InitializeAd(AdSystemConfig pConfiguration);
		bool IsAdInitialized();
		bool AreAdsAvailable(AdEvent pAdEvent);
		bool IsPlayingAd();
		bool IsPreloadingAd();

		/// <summary>
		/// dOnAvailabilityResponse gets (true, null) once an ad is ready, else (false, error).
		/// </summary>
		void PreloadAd(AdEvent pAdEvent, Action<bool, string> dOnAvailabilityResponse);
		void ShowAd(AdEvent pAdEvent, Action<OktAdSystem.AdResult> OnAdFinished);
	}
}
