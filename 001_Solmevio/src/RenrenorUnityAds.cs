/*
 * Wraps Unity Ads as an ad network using the "UnityAdsNetwork" config entry and its
 * "AndroidGameId" value. An event's zone name maps through the config zones to a placement, and
 * the SDK's readiness for that placement is what availability and preloading report. ShowAd turns
 * the SDK's ShowResult into an AdResult.
 */
using System;

using UnityEngine;
using UnityEngine.Advertisements;

using Solmevio.AdSystem;
using Solmevio.AdSystem.Config;

using ResponseResult = Solmevio.JSON.JsonObjectHelper;
using AdResult = Solmevio.AdSystem.OktAdSystem.AdResult;

using Random = System.Random;

public class RenrenorUnityAds : MonoBehaviour, IOktAdvertisement
{
	private const string DEBUG_TITLE = "[RenrenorUnityAds]: ";
	private const string ZONE_ID_KEY = "UnityAdsNetwork";
	
	private AdNetworkConfig m_pAdNetworkConfig;

	public void InitializeAd (AdSystemConfig pConfiguration)
	{
		AdNetworkConfig pConfiguredNetwork;
		if (pConfiguration != null &&
			pConfiguration.AdNetworks.TryGetValue(ZONE_ID_KEY, out pConfiguredNetwork))
		{
			m_pAdNetworkConfig = pConfiguredNetwork;
			// On unsupported platforms the config is kept but the SDK is not initialized, so
			// IsAdInitialized stays false while Priority and NetworkCooldown come from the config.
			if (Advertisement.isSupported == true)
			{				
				string sGameId = m_pAdNetworkConfig.GetConfigValue("AndroidGameId");
				Advertisement.Initialize(sGameId);
			}
		}
	}

	public bool IsAdInitialized ()
	{
		// Reports SDK state, not whether a config entry was found.
		return Advertisement.isInitialized;
	}

	public bool IsPlayingAd ()
	{		
		return Advertisement.isShowing;
	}

	public bool IsPreloadingAd ()
	{
		return false;   //Unity ads is always preloaded, and has no preloading stage
	}

	public bool AreAdsAvailable (AdEvent pAdEvent)
	{
		string sZone = string.Empty;
		// No config or an unknown zone name gives false.
		if (m_pAdNetworkConfig != null && m_pAdNetworkConfig.Zones.TryGetValue(pAdEvent.ZoneName, out sZone))
		{
			return Advertisement.IsReady(sZone);
		}
		return false;
	}

	public void ShowAd (AdEvent pAdEvent, Action<AdResult> OnAdFinished)
	{
		string sZone = string.Empty;
		// If the zone is unknown or not ready, OnAdFinished gets Error.
		if (m_pAdNetworkConfig.Zones.TryGetValue(pAdEvent.ZoneName, out sZone))
		{
			if (Advertisement.IsReady(sZone) == true)
			{
				ShowOptions pOptions = new ShowOptions();
				pOptions.resultCallback = (eResult) => {
					// Failed maps to Error, Skipped to Aborted, and any other result to Finished.
					if (eResult == ShowResult.Failed)
					{
						if (OnAdFinished != null)
							OnAdFinished(AdResult.Error);
					}
					else if (eResult == ShowResult.Skipped)
					{
						if (OnAdFinished != null)
							OnAdFinished(AdResult.Aborted);
					}
					else
					{
						if (OnAdFinished != null)
							OnAdFinished(AdResult.Finished);
					}
				};
				Advertisement.Show(sZone, pOptions);
				return;
			}
		}		
		if (OnAdFinished != null)
			OnAdFinished(AdResult.Error);
	}

	/// <summary>
	/// No request is made; it reports current readiness at once, so false only means not ready now.
	/// </summary>
	public void PreloadAd (AdEvent pAdEvent, Action<bool, string> dOnAvailabilityResponse)
	{
		if (AreAdsAvailable(pAdEvent) == true)
		{
			if (dOnAvailabilityResponse != null)
				dOnAvailabilityResponse(true, string.Empty);
		}
		else
		{
			if (dOnAvailabilityResponse != null)
				dOnAvailabilityResponse(false, "Not available");
		}
	}
	
	public int Priority
	{
		get
		{
			if (m_pAdNetworkConfig != null)
				return m_pAdNetworkConfig.Priority;
			// Unconfigured networks report int.MaxValue here and a cooldown of 0 below.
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
}
