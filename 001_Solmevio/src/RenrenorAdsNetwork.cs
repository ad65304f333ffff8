/*
 * Serves popup ads and banners fetched from a custom ad server, using the "RenrenorAdsNetwork"
 * entry of the ad system config. InitializeAd stores that entry, gets or adds a
 * RenrenorAdsNetworkServer on the same GameObject and creates the two caches. PreloadAd and
 * PreloadBanner ask the server for an ad and cache each passed JSON response under its event name.
 * ShowAd and ShowBanner take that cached response out, fill the popup or banner from it and
 * download its image in a coroutine. The expected order is InitializeAd,
 * InitializeGameDependencies, a preload, then the show for the same event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Solmevio.AdSystem;
using Solmevio.AdSystem.Config;
using Solmevio.JSON;

using AdResult = Solmevio.AdSystem.OktAdSystem.AdResult;

public class RenrenorAdsNetwork : MonoBehaviour, IOktAdvertisement, IOktBanner
{
	private const string DEBUG_TITLE = "[RenrenorAdsNetwork]: ";
	private const string GAME_ID_KEY = "GameId";
	private const string NETWORK_ID_KEY = "RenrenorAdsNetwork";
	private const string SERVICE_URL_KEY = "ServiceURL";
	/// <summary>
	/// Set true once a passed response is shown; cleared by the popup finish callback, an image
	/// download error, or a response that did not pass.
	/// </summary>
	private bool m_bIsPlaying;
	private bool m_bIsPlayingBanner;
	private AdNetworkConfig m_pAdNetworkConfig;
	private OktAdSystem m_pAdSystem;
	private IOktAdsNetworkBanner m_pBanner;
	private IOktAdsNetworkDataProvider m_pDataProvider;
	private IOktAdsNetworkAdPopup m_pPopup;
	private RenrenorAdsNetworkServer m_pServer;
	/// <summary>
	/// Event name to raw JSON response text; ShowAd removes the entry it uses, so each successful
	/// preload serves one show.
	/// </summary>
	private Dictionary<string, string> m_pPreloadedAdEvents;
	private Dictionary<string, string> m_pPreloadedBanners;

	/// <summary>
	/// Null until configured; InitializeAd passes it to the server right after setting the config,
	/// which these getters need first.
	/// </summary>
	protected string GameId
	{
		get
		{
			if (m_pAdNetworkConfig != null)
				return m_pAdNetworkConfig.GetConfigValue(GAME_ID_KEY);
			return null;
		}
	}

	protected string ServiceURL
	{
		get
		{
			if (m_pAdNetworkConfig != null)
				return m_pAdNetworkConfig.GetConfigValue(SERVICE_URL_KEY);
			return null;
		}
	}

	public int Priority
	{
		get
		{
			if (m_pAdNetworkConfig != null)
				return m_pAdNetworkConfig.Priority;
			// An unconfigured network reports int.MaxValue here and a cooldown of 0 below.
			return int.MaxValue;
		}
	}

	public float NetworkCooldown {
		get {
			if (m_pAdNetworkConfig != null) {				
				return m_pAdNetworkConfig.NetworkCooldown;
			}
			
			return 0.0f;
		}
	}

    public void InitializeAd (AdSystemConfig pConfiguration)
	{
		AdNetworkConfig pConfiguredNetwork;
		// The null-config guard makes every later call a no-op once one call has found the key;
		// without the key, the caches stay null and the availability and preload methods cannot be
		// used.
		if (m_pAdNetworkConfig == null && pConfiguration != null &&
			pConfiguration.AdNetworks.TryGetValue(NETWORK_ID_KEY, out pConfiguredNetwork))
		{
			m_pAdNetworkConfig = pConfiguredNetwork;
			// Reuses a server component already on this GameObject, so repeated setups don't stack
			// components.
			m_pServer = GetComponent<RenrenorAdsNetworkServer>();
			if (m_pServer == null)
				m_pServer = gameObject.AddComponent<RenrenorAdsNetworkServer>();
			m_pServer.Initialize(ServiceURL, GameId);			
			m_pAdSystem = FindObjectOfType<OktAdSystem>();
			// The caches are created only here; InitializeBanner sets up through this method.
			m_pPreloadedAdEvents = new Dictionary<string, string>();
			m_pPreloadedBanners = new Dictionary<string, string>();
		}
	}

	public void InitializeBanner (AdSystemConfig pConfiguration)
	{
		AdNetworkConfig pConfiguredNetwork;
		// Same guard as InitializeAd, so it only forwards when InitializeAd will accept the call.
		if (m_pAdNetworkConfig == null && pConfiguration != null &&
			pConfiguration.AdNetworks.TryGetValue(NETWORK_ID_KEY, out pConfiguredNetwork))
		{
			InitializeAd(pConfiguration);
		}
	}

	/// <summary>
	/// Null arguments keep the earlier dependency, so the three can be set in separate calls;
	/// preloading needs the data provider and showing needs the popup or banner.
	/// </summary>
	public void InitializeGameDependencies(IOktAdsNetworkAdPopup pPopup, IOktAdsNetworkBanner pBanner, IOktAdsNetworkDataProvider pDataProvider)
	{
		if (pPopup != null)
			m_pPopup = pPopup;
		if (pDataProvider != null)
			m_pDataProvider = pDataProvider;		
		if (pBanner != null)
			m_pBanner = pBanner;
	}

	public bool IsAdInitialized ()
	{
		return m_pAdNetworkConfig != null;
	}

	/// <summary>
	/// Banners share the ad config, so both report ready after one successful InitializeAd.
	/// </summary>
	public bool IsBannerInitialized() {
		return m_pAdNetworkConfig != null;
	}
	
	/// <summary>
	/// Ads and banners have a cache each, keyed by event name, so a preloaded banner is no available ad.
	/// </summary>
	public bool AreAdsAvailable (AdEvent pAdEvent)
	{
		// Offline devices report nothing available even when a response is cached.
		return Application.internetReachability != NetworkReachability.NotReachable &&
				m_pPreloadedAdEvents.ContainsKey(pAdEvent.EventName);
	}

	public bool AreBannersAvailable(AdEvent pAdEvent)
	{
		return Application.internetReachability != NetworkReachability.NotReachable &&
				m_pPreloadedBanners.ContainsKey(pAdEvent.EventName);				
	}
	
	/// <summary>
	/// Popup and banner have a playing flag each, so a showing banner doesn't block popup ads.
	/// </summary>
	public bool IsPlayingAd ()
	{
		return m_bIsPlaying;
	}

	public bool IsPlayingBanner ()
	{
		return m_bIsPlayingBanner;
	}

	public bool IsPreloadingAd ()
	{
		// Preloading ends in the server callback, so no in-progress state is tracked.
		return false;   //We have no preloading stage for RenrenorAds
	}

	public bool IsPreloadingBanner ()
	{
		return false;   //We have no preloading stage for RenrenorAds
	}
	
	public void PreloadAd (AdEvent pAdEvent, Action<bool, string> dOnAvailabilityResponse)
	{
		// A cached response answers at once and sends no request.
		if (m_pPreloadedAdEvents.ContainsKey(pAdEvent.EventName))
		{
			dOnAvailabilityResponse(true, null);
			return;
		}

		string sZoneId = m_pAdNetworkConfig.Zones[pAdEvent.ZoneName];

		// The data provider's JSON goes with the request; the lambda below runs when the server
		// coroutine finishes.
		m_pServer.RequestAd(sZoneId, 
							pAdEvent.EventName,
							m_pDataProvider.ToJson(), 
							
			
			(sZone, sEvent, sResponse) => {
				JsonObjectHelper pResponse = new JsonObjectHelper(sResponse);
				if (pResponse.GetBool("passed"))
				{
					// Checked again because two preloads for one event can both be in flight;
					// Dictionary.Add would throw on the second.
					if (!m_pPreloadedAdEvents.ContainsKey(pAdEvent.EventName))
						m_pPreloadedAdEvents.Add(pAdEvent.EventName, sResponse);
					dOnAvailabilityResponse(true, null);
				}				
				else
				{
					dOnAvailabilityResponse(false, "Failed to preload ad [" + pAdEvent.EventName + "]" );			//Network NOT AVAILABLE, go to next one!				
				}							
			});		
	}

	public void PreloadBanner (AdEvent pAdEvent, Action<bool, string> dOnAvailabilityResponse)
	{
		// Same flow as PreloadAd but cached separately, so one event can hold an ad and a banner.
		if (m_pPreloadedBanners.ContainsKey(pAdEvent.EventName))
		{
			dOnAvailabilityResponse(true, null);
			return;
		}

		string sZoneId = m_pAdNetworkConfig.Zones[pAdEvent.ZoneName];

		m_pServer.RequestAd(sZoneId, 
							pAdEvent.EventName,
							m_pDataProvider.ToJson(), 
							
			
			(sZone, sEvent, sResponse) => {
				JsonObjectHelper pResponse = new JsonObjectHelper(sResponse);
				if (pResponse.GetBool("passed"))
				{
					if (!m_pPreloadedBanners.ContainsKey(pAdEvent.EventName))
						m_pPreloadedBanners.Add(pAdEvent.EventName, sResponse);
					dOnAvailabilityResponse(true, null);
				}				
				else
				{
					dOnAvailabilityResponse(false, "Failed to preload ad [" + pAdEvent.EventName + "]" );			//Network NOT AVAILABLE, go to next one!				
				}							
			});		
	}
	
	public void HideBanner ()
	{
		m_pBanner.HideBanner();
		// The flag is cleared after the banner is told to hide, so a throwing HideBanner leaves it
		// set.
		m_bIsPlayingBanner = false;
	}

	public void ShowAd (AdEvent pAdEvent, Action<AdResult> OnAdFinished)
	{
		// The caller's callback runs before the flag clears, so IsPlayingAd is still true inside
		// it.
		m_pPopup.AdFinishedCallback = (eResult) =>
		{
			OnAdFinished(eResult);
			m_bIsPlaying = false;
		};

		// The indexer needs a cached response for this event, so a successful PreloadAd must come
		// first; removing it afterwards means AreAdsAvailable is false for the event until it is
		// preloaded again.
		OnRequestAdResponse(m_pAdNetworkConfig.Zones[pAdEvent.ZoneName], pAdEvent.EventName, m_pPreloadedAdEvents[pAdEvent.EventName]);
		m_pPreloadedAdEvents.Remove(pAdEvent.EventName);
	}

	public void ShowBanner(AdEvent pAdEvent, Action<bool> OnAdFinished)
	{
		// Unlike ShowAd there is no wrapper; the banner flag is cleared only by HideBanner or a
		// failed image download.
		m_pBanner.BannerShownCallback = OnAdFinished;		
		OnRequestBannerResponse(m_pAdNetworkConfig.Zones[pAdEvent.ZoneName], pAdEvent.EventName, m_pPreloadedBanners[pAdEvent.EventName]);
		m_pPreloadedBanners.Remove(pAdEvent.EventName);
	}
	
	/// <summary>
	/// The popup is already shown when this starts; on success the texture is set before
	/// NotifyReady so the popup has it when told it is ready.
	/// </summary>
	private IEnumerator DownloadAdImage (string sResourceUrl)
	{
		WWW pDownloadImage = new WWW(sResourceUrl);
		yield return pDownloadImage;
		if (string.IsNullOrEmpty(pDownloadImage.error) == true)
		{
			m_pPopup.AdTexture = pDownloadImage.texture;
			m_pPopup.NotifyReady();
		}
		else
		{						
			m_pPopup.NotifyError(pDownloadImage.error);
			m_bIsPlaying = false;
		}
	}

	/// <summary>
	/// Banner twin of DownloadAdImage.
	/// </summary>
	private IEnumerator DownloadBannerImage(string sResourceUrl)
	{
		WWW pDownloadImage = new WWW(sResourceUrl);
		yield return pDownloadImage;
		if (string.IsNullOrEmpty(pDownloadImage.error) == true)
		{
			m_pBanner.BannerTexture = pDownloadImage.texture;
			m_pBanner.NotifyReady();			
		}
		else
		{
			m_pBanner.NotifyError(pDownloadImage.error);
			m_bIsPlayingBanner = false;			
		}
	}

	/// <summary>
	/// Expects JSON with a "passed" bool and a "result" object holding "resource" (image URL),
	/// "link", "text", "adPurpose" and "extra".
	/// </summary>
	private void OnRequestAdResponse(string sZoneId, string sEventId, string sResponse)
	{
		JsonObjectHelper pResponse = new JsonObjectHelper(sResponse);
		if (pResponse.GetBool("passed"))
		{
			m_pPopup.ShowPopup();
			m_bIsPlaying = true;
			Hashtable pResult = pResponse.GetHastable("result");
			JsonObjectHelper pAdParameters = new JsonObjectHelper(pResult);
			string sImageSource = pAdParameters.GetString("resource");
			string sPayload = pAdParameters.GetString("link");
			string sText = pAdParameters.GetString("text");
			string sAdPurpose = pAdParameters.GetString("adPurpose");

			Hashtable pExtra = pAdParameters.GetHastable("extra");
			m_pPopup.AdLink = sPayload;
			m_pPopup.AdPurpose = sAdPurpose;
			m_pPopup.AdText = sText;
			m_pPopup.AdExtraParameters = pExtra;
			StartCoroutine(DownloadAdImage(sImageSource));			
		}
		else
		{
			m_bIsPlaying = false;
			// Hands the event to OktAdSystem with a list holding this class's name; the result
			// goes through the AdFinishedCallback set by ShowAd, so the caller still gets it and
			// the flag is cleared.
			m_pAdSystem.ShowAd(sEventId, (sServiceName, eResult) => {
				m_pPopup.AdFinishedCallback(eResult);
			}, new List<string>() { GetType().Name});
		}
	}

	/// <summary>
	/// Same response shape as OnRequestAdResponse, without "adPurpose".
	/// </summary>
	private void OnRequestBannerResponse(string sZoneId, string sEventId, string sResponse)
	{
		JsonObjectHelper pResponse = new JsonObjectHelper(sResponse);
		if (pResponse.GetBool("passed"))
		{
			m_pBanner.ShowBanner();
			m_bIsPlayingBanner = true;
			Hashtable pResult = pResponse.GetHastable("result");
			JsonObjectHelper pAdParameters = new JsonObjectHelper(pResult);
			string sImageSource = pAdParameters.GetString("resource");
			string sPayload = pAdParameters.GetString("link");
			string sText = pAdParameters.GetString("text");						

			Hashtable pExtra = pAdParameters.GetHastable("extra");
			m_pBanner.BannerLink = sPayload;
			m_pBanner.BannerExtraParameters = pExtra;
			m_pBanner.BannerText = sText;
			StartCoroutine(DownloadBannerImage(sImageSource));						
		}
		else
		{
			// The result goes to the BannerShownCallback set by ShowBanner; the banner flag is
			// left as it was.
			m_pAdSystem.ShowBanner(sEventId, (sServiceName, bShown) => {
				m_pBanner.BannerShownCallback(bShown);
				
			}, new List<string>() { GetType().Name});
		}
	}
}
