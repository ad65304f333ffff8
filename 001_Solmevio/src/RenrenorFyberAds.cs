/*
 * Wraps the Fyber SDK as an ad network for rewarded videos and interstitials, using the
 * "FyberNetwork" config entry. While enabled it listens to FyberCallback's static events, which
 * resolve the pending availability or finish callback and then clear it. PreloadAd requests a
 * rewarded video when the event has a reward and an interstitial otherwise, and the SDK's answer
 * stores the ad in m_pVideoAd. AreAdsAvailable and ShowAd accept the stored ad only when its
 * format matches that choice, and OnAdFinished turns the SDK result into an AdResult.
 */
using System;

using Solmevio.AdSystem;
using Solmevio.AdSystem.Config;

using ResponseResult = Solmevio.JSON.JsonObjectHelper;
using AdResult = Solmevio.AdSystem.OktAdSystem.AdResult;

using FyberPlugin;

public class RenrenorFyberAds : UnityEngine.MonoBehaviour, IOktAdvertisement
{
	private const string DEBUG_TITLE = "[RenrenorFyber]: ";
	private const string ZONE_ID_KEY = "FyberNetwork";
	private const string APP_ID_KEY = "AndroidAppId";
	private const string DEBUG_KEY = "Debug";
	private const string TIME_TO_PRELOAD_KEY = "WaitPreloadTime";
	
	/// <summary>
	/// Default wait, replaced in InitializeAd by the "WaitPreloadTime" config value when it parses.
	/// </summary>
	private float m_fTimeToWaitPreload = 10;
	private bool m_bInitialized = false;
	private bool m_bIsPlaying = false;
	private bool m_bIsPreloading = false;
	private AdNetworkConfig m_pAdNetworkConfig;
	/// <summary>
	/// Only one pending preload callback is kept; a second PreloadAd before the SDK answers
	/// replaces the first, which is then never called.
	/// </summary>
	private Action<bool, string> m_pOnAvailabilityResponse;
	private Action<OktAdSystem.AdResult> m_pOnAdFinished;
	private Ad m_pVideoAd;
	
	/// <summary>
	/// Handlers are added on enable and removed on disable, so a disabled component gets no SDK
	/// events and the static events hold no handlers for it.
	/// </summary>
	protected virtual void OnEnable()
	{
		FyberCallback.NativeError += this.OnNativeExceptionReceivedFromSDK;
		FyberCallback.AdAvailable += this.OnAdAvailable;
		FyberCallback.AdNotAvailable += this.OnAdNotAvailable;
		FyberCallback.RequestFail += this.OnRequestFail;
		FyberCallback.AdFinished += this.OnAdFinished;
	}

	protected virtual void OnDisable()
	{
		FyberCallback.NativeError -= this.OnNativeExceptionReceivedFromSDK;
		FyberCallback.AdAvailable -= this.OnAdAvailable;
		FyberCallback.AdNotAvailable -= this.OnAdNotAvailable;
		FyberCallback.RequestFail -= this.OnRequestFail;
		FyberCallback.AdFinished -= this.OnAdFinished;
	}

	/// <summary>
	/// Clears the callback after either outcome so a later SDK event cannot answer the same preload
	/// twice.
	/// </summary>
	private void OnAdAvailable(Ad pAd) {

		m_bIsPreloading = false;
		if (pAd != null)
		{
			m_pVideoAd = pAd;
			if (m_pOnAvailabilityResponse != null)
				m_pOnAvailabilityResponse(true, string.Empty);
		}
		else
		{
			if (m_pOnAvailabilityResponse != null)
				m_pOnAvailabilityResponse(false, "Video was null!");
		}
		m_pOnAvailabilityResponse = null;
	}

	private void OnAdNotAvailable(AdFormat eAdFormat) {
		m_bIsPreloading = false;
		if (m_pOnAvailabilityResponse != null)
			m_pOnAvailabilityResponse(false, "Not available!");		
		m_pOnAvailabilityResponse = null;
	}

	/// <summary>
	/// Reads the stored ad's format, so an ad must have been started; it is then dropped, so each
	/// show needs a new preload.
	/// </summary>
	private void OnAdFinished(FyberPlugin.AdResult pAdResult) {
		AdFormat eAdFormat = m_pVideoAd.AdFormat;
		m_pVideoAd = null;
		m_bIsPlaying = false;

		if (pAdResult != null)
		{
			// Rewarded: "CLOSE_FINISHED" gives Finished and "CLOSE_ABORTED" gives Aborted; other
			// messages, a null result or another format fall through to Error below. Interstitials
			// give Finished for any non-null result.
			if (eAdFormat == AdFormat.REWARDED_VIDEO)
			{
				if (pAdResult.Message == "CLOSE_FINISHED")
				{
					if (m_pOnAdFinished != null)
					{
						m_pOnAdFinished(AdResult.Finished);
						m_pOnAdFinished = null;			
					}			
					return;			
				}
				else if (pAdResult.Message == "CLOSE_ABORTED")
				{
					if (m_pOnAdFinished != null)
					{
						m_pOnAdFinished(AdResult.Aborted);
						m_pOnAdFinished = null;			
					}			
					return;			
				}
			}
			else if (eAdFormat == AdFormat.INTERSTITIAL)
			{				
				if (m_pOnAdFinished != null)
				{
					m_pOnAdFinished(AdResult.Finished);
					m_pOnAdFinished = null;			
				}							
				return;	
			}
		}
		if (m_pOnAdFinished != null)
		{
			m_pOnAdFinished(AdResult.Error);
			m_pOnAdFinished = null;			
		}		
	}
	
    private void OnRequestFail(RequestError pError) {
		m_bIsPreloading = false;
		if (m_pOnAvailabilityResponse != null)
			m_pOnAvailabilityResponse(false, pError.ToString());			
		m_pOnAvailabilityResponse = null;
    }

	/// <summary>
	/// Resets every state flag and fails both pending callbacks, prefixing the message with the
	/// debug title.
	/// </summary>
	private void OnNativeExceptionReceivedFromSDK(string sMessage)
	{
		m_pVideoAd = null;
		m_bIsPlaying = false;
		m_bIsPreloading = false;
		sMessage = DEBUG_TITLE + sMessage;
		if (m_pOnAvailabilityResponse != null)
		{
			m_pOnAvailabilityResponse(false, sMessage);			
			m_pOnAvailabilityResponse = null;
		}

		if (m_pOnAdFinished != null)
		{
			m_pOnAdFinished(AdResult.Error);			
			m_pOnAdFinished = null;
		}
	}
	
	public int Priority
	{
		get
		{
			if (m_pAdNetworkConfig != null)
				return m_pAdNetworkConfig.Priority;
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
	
	public bool AreAdsAvailable(AdEvent pAdEvent)
	{
		bool bAdsAvailable = false;
		if (m_pVideoAd != null)
		{
			// A non-null reward marks a rewarded event; for example, a stored interstitial with a
			// rewarded event gives false.
			if (pAdEvent.Reward != null)
			{
				bAdsAvailable = (m_pVideoAd.AdFormat == AdFormat.REWARDED_VIDEO);
			}
			else
			{
				bAdsAvailable = (m_pVideoAd.AdFormat == AdFormat.INTERSTITIAL);
			}
		}
		return bAdsAvailable;
	}	
	
	public void InitializeAd (AdSystemConfig pConfiguration)
	{
		AdNetworkConfig pConfiguredNetwork;
		// No already-configured guard: each call with the key reloads the config and starts the
		// SDK again.
		if (pConfiguration != null &&
			pConfiguration.AdNetworks.TryGetValue(ZONE_ID_KEY, out pConfiguredNetwork))
		{
			m_pAdNetworkConfig = pConfiguredNetwork;
			string sAppId = m_pAdNetworkConfig.GetConfigValue(APP_ID_KEY);							
			Settings pSDK = Fyber.With(sAppId).Start();

			bool bDebugAds;
			// Logging changes only when the value parses as a bool.
			if (bool.TryParse(m_pAdNetworkConfig.GetConfigValue(DEBUG_KEY), out bDebugAds) == true)
				FyberLogger.EnableLogging(bDebugAds);

			// A missing or unparsable value keeps the initial wait of 10.
			m_fTimeToWaitPreload = m_pAdNetworkConfig.GetConfigValue(TIME_TO_PRELOAD_KEY).ToFloat(m_fTimeToWaitPreload);

			// Initialized only when Start returns settings.
			if (pSDK != null)
				m_bInitialized = true;
		}
	}

	public bool IsAdInitialized ()
	{
		return m_bInitialized;
	}

	public bool IsPlayingAd ()
	{
		return m_bIsPlaying;
	}

	public bool IsPreloadingAd ()
	{
		return m_bIsPreloading;
	}
	
	public void PreloadAd (AdEvent pAdEvent, Action<bool, string> pOnAvailabilityResponse)
	{
		m_pOnAvailabilityResponse = pOnAvailabilityResponse;
		if (pAdEvent.Reward != null)
			RewardedVideoRequester.Create().NotifyUserOnCompletion(false).Request();
		else
			InterstitialRequester.Create().Request();
		// Set after the request call, so the flag is true until an SDK event answers.
		m_bIsPreloading = true;
	}	

	public void ShowAd (AdEvent pAdEvent, Action<AdResult> OnAdFinished)
	{
		// A format that does not match the event drops the stored ad and falls through; the
		// callback then gets Error, as it does with no stored ad.
		if (m_pVideoAd != null)
		{			
			if (pAdEvent.Reward != null)
			{
				if (m_pVideoAd.AdFormat == AdFormat.REWARDED_VIDEO)
				{   
					m_pOnAdFinished = OnAdFinished;

					m_bIsPlaying = true;
					m_pVideoAd.Start();
					
					return;                                                        
				}
			}
			else
			{
				if (m_pVideoAd.AdFormat == AdFormat.INTERSTITIAL)
				{                
					m_pOnAdFinished = OnAdFinished;

					m_bIsPlaying = true;
					m_pVideoAd.Start();
					
					return;
				}
			}
			m_pVideoAd = null;
			m_bIsPlaying = false;
		}
		
		if(OnAdFinished != null)
			OnAdFinished(AdResult.Error);
	}
}
