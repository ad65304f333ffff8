using System;
using System.Collections.Generic;
using UnityEngine;
using Solmevio.AdSystem.Config;

namespace Solmevio.AdSystem
{
	/// <summary>
	/// Shows the ads of the ad events of AdSystemConfig through the ad networks of the scene (its
	/// MonoBehaviours that are IOktAdvertisement or IOktBanner, set up with the config on first use).
	/// An event shows an ad only while AdEvent allows it (daily limit, cooldown, startup cooldown) and
	/// the player has one of its player tags and one of its segments (segment tags of
	/// PlayerSegmentSystem; an empty list allows everyone). The ad comes from the first network by
	/// priority that has one ready and is neither excluded by the caller, nor blacklisted for the
	/// event, nor in its network cooldown; when there is none the callback gets AdResult.Error at
	/// once. A network that fails to preload an event is blacklisted for that event.
	/// </summary>
	public class OktAdSystem : MonoBehaviour
	{
		#region Enums
		public enum AdResult
		{
			Finished,
			Aborted,
			Error,
			// The other names the callers give the same results.
			Completed = Finished,
			FINISHED = Finished,
			RAN_COMPLETE = Finished,
			SUCCESS = Finished,
			WATCHED_COMPLETELLY = Finished,
			DIDNT_WATCH = Aborted,
			FAILED = Error
		}
		#endregion

		#region Fields
		protected AdSystemConfig m_pConfig;

		/// <summary>
		/// Service name (the network's type name) to the time (realtimeSinceStartup) of its last ad.
		/// </summary>
		protected readonly Dictionary<string, float> m_vLastShown = new Dictionary<string, float>();

		/// <summary>
		/// The network whose banner shows now, if any.
		/// </summary>
		protected IOktBanner m_pShownBanner;

		/// <summary>
		/// The ad and banner network objects given the config so far. A network object met for the
		/// first time is set up even when its SDK already reports ready: a reloaded scene's new object
		/// over an SDK set up before (Unity Ads keeps its state for the process).
		/// </summary>
		protected readonly HashSet<object> m_vAdsSetUp = new HashSet<object>();
		protected readonly HashSet<object> m_vBannersSetUp = new HashSet<object>();
		#endregion

		#region Methods
		public void Initialize(AdSystemConfig pConfig)
		{
			m_pConfig = pConfig;
		}

		/// <summary>
		/// Whether the ad system has its config and at least one ad network is set up.
		/// </summary>
		public bool ValidateOktAdSystem()
		{
			return m_pConfig != null && GetNetworks().Count > 0;
		}

		/// <summary>
		/// Whether an ad of sEventName may show now and a network has one ready; fChance is the
		/// probability (0 to 1) of answering yes when it can.
		/// </summary>
		public bool CanShowEvent(string sEventName, float fChance = 1f)
		{
			AdEvent pEvent = GetAllowedEvent(sEventName);
			return pEvent != null && FindAd(pEvent, null) != null && UnityEngine.Random.value <= fChance;
		}

		public bool IsEventRewardable(string sEventName, out RewardInfo pReward)
		{
			AdEvent pEvent = GetEvent(sEventName);
			pReward = pEvent != null ? pEvent.Reward : null;
			return pReward != null;
		}

		/// <summary>
		/// Shows an ad of sEventName; dOnFinished gets the service that showed it (null when none
		/// did) and the result. lExcluded names services not to ask.
		/// </summary>
		public void ShowAd(string sEventName, Action<string, AdResult> dOnFinished = null, List<string> lExcluded = null)
		{
			AdEvent pEvent = GetAllowedEvent(sEventName);
			IOktAdvertisement pNetwork = pEvent != null ? FindAd(pEvent, lExcluded) : null;
			if (pNetwork == null)
			{
				if (dOnFinished != null)
				{
					dOnFinished(null, AdResult.Error);
				}
				return;
			}
			string sService = ServiceName(pNetwork);
			pEvent.UpdateAdsDisplayedTime();
			m_vLastShown[sService] = Time.realtimeSinceStartup;
			pNetwork.ShowAd(pEvent, (eResult) =>
			{
				if (dOnFinished != null)
				{
					dOnFinished(sService, eResult);
				}
			});
		}

		/// <summary>
		/// ShowAd, whose callback also gets the event's reward when the ad was watched to the end.
		/// </summary>
		public void ShowRewardAd(string sEventName, Action<string, AdResult, RewardInfo> dOnFinished = null, List<string> lExcluded = null)
		{
			ShowAd(sEventName, (sService, eResult) =>
			{
				if (dOnFinished != null)
				{
					dOnFinished(sService, eResult, eResult == AdResult.Finished ? GetEvent(sEventName).Reward : null);
				}
			}, lExcluded);
		}

		/// <summary>
		/// Asks the networks in turn to get an ad of sEventName ready, until one has it;
		/// dOnDone gets (true, null) then, else (false, error).
		/// </summary>
		public void PreloadAd(string sEventName, Action<bool, string> dOnDone = null, List<string> lExcluded = null)
		{
			AdEvent pEvent = GetEvent(sEventName);
			List<IOktAdvertisement> vNetworks = pEvent == null ? new List<IOktAdvertisement>() :
				GetNetworks().FindAll(p => IsCandidate(pEvent, p, p.NetworkCooldown, lExcluded) && !p.IsPreloadingAd());
			Preload(sEventName, pEvent, vNetworks, 0, p => p.AreAdsAvailable(pEvent), (p, d) => p.PreloadAd(pEvent, d), dOnDone);
		}

		/// <summary>
		/// Shows a banner of sEventName; dOnShown gets the service that showed it (null when none
		/// did) and whether it was shown.
		/// </summary>
		public void ShowBanner(string sEventName, Action<string, bool> dOnShown = null, List<string> lExcluded = null)
		{
			AdEvent pEvent = GetAllowedEvent(sEventName);
			IOktBanner pBanner = pEvent == null ? null :
				GetBanners().Find(p => IsCandidate(pEvent, p, 0f, lExcluded) && !p.IsPlayingBanner() && p.AreBannersAvailable(pEvent));
			if (pBanner == null)
			{
				if (dOnShown != null)
				{
					dOnShown(null, false);
				}
				return;
			}
			string sService = ServiceName(pBanner);
			pEvent.UpdateAdsDisplayedTime();
			m_pShownBanner = pBanner;
			pBanner.ShowBanner(pEvent, (bShown) =>
			{
				if (dOnShown != null)
				{
					dOnShown(sService, bShown);
				}
			});
		}

		public void PreloadBanner(string sEventName, Action<bool, string> dOnDone = null, List<string> lExcluded = null)
		{
			AdEvent pEvent = GetEvent(sEventName);
			List<IOktBanner> vBanners = pEvent == null ? new List<IOktBanner>() :
				GetBanners().FindAll(p => IsCandidate(pEvent, p, 0f, lExcluded) && !p.IsPreloadingBanner());
			Preload(sEventName, pEvent, vBanners, 0, p => p.AreBannersAvailable(pEvent), (p, d) => p.PreloadBanner(pEvent, d), dOnDone);
		}

		public void HideBanner()
		{
			if (m_pShownBanner != null)
			{
				m_pShownBanner.HideBanner();
				m_pShownBanner = null;
			}
		}
		#endregion

		#region Helpers
		protected AdEvent GetEvent(string sEventName)
		{
			AdEvent pEvent = null;
			if (m_pConfig != null)
			{
				m_pConfig.AdEvents.TryGetValue(sEventName, out pEvent);
			}
			return pEvent;
		}

		/// <summary>
		/// The event, or null when it is unknown or may not show an ad now.
		/// </summary>
		protected AdEvent GetAllowedEvent(string sEventName)
		{
			AdEvent pEvent = GetEvent(sEventName);
			if (pEvent == null || pEvent.ExceededAdRequestLimit() || pEvent.IsInAdCooldown() || pEvent.IsInStartupAdCooldown()
				|| !HasAnyTag(pEvent.PlayerTags) || !HasAnyTag(pEvent.Segments))
			{
				return null;
			}
			return pEvent;
		}

		private static bool HasAnyTag(string[] vTags)
		{
			return vTags.Length == 0 || Array.Exists(vTags, PlayerSegmentSystem.PlayerSegmentSystem.HasTag);
		}

		private IOktAdvertisement FindAd(AdEvent pEvent, List<string> lExcluded)
		{
			return GetNetworks().Find(p => IsCandidate(pEvent, p, p.NetworkCooldown, lExcluded) && !p.IsPlayingAd() && p.AreAdsAvailable(pEvent));
		}

		private bool IsCandidate(AdEvent pEvent, object pNetwork, float fCooldown, List<string> lExcluded)
		{
			string sService = ServiceName(pNetwork);
			float fLastShown;
			return (lExcluded == null || !lExcluded.Contains(sService)) && !pEvent.IsServiceBlacklisted(sService)
				&& !(m_vLastShown.TryGetValue(sService, out fLastShown) && Time.realtimeSinceStartup - fLastShown < fCooldown);
		}

		private static string ServiceName(object pNetwork)
		{
			return pNetwork.GetType().Name;
		}

		/// <summary>
		/// The ad networks of the scene that are set up, by priority (lowest first).
		/// </summary>
		protected List<IOktAdvertisement> GetNetworks()
		{
			List<IOktAdvertisement> vNetworks = FindInScene<IOktAdvertisement>();
			foreach (IOktAdvertisement pNetwork in vNetworks)
			{
				if (m_pConfig != null && (!m_vAdsSetUp.Contains(pNetwork) || !pNetwork.IsAdInitialized()))
				{
					m_vAdsSetUp.Add(pNetwork);
					pNetwork.InitializeAd(m_pConfig);
				}
			}
			vNetworks = vNetworks.FindAll(p => p.IsAdInitialized());
			vNetworks.Sort((a, b) => a.Priority.CompareTo(b.Priority));
			return vNetworks;
		}

		/// <summary>
		/// The banner networks of the scene that are set up. A network of both kinds is set up as
		/// an ad network first.
		/// </summary>
		protected List<IOktBanner> GetBanners()
		{
			GetNetworks();
			List<IOktBanner> vBanners = FindInScene<IOktBanner>();
			foreach (IOktBanner pBanner in vBanners)
			{
				if (m_pConfig != null && (!m_vBannersSetUp.Contains(pBanner) || !pBanner.IsBannerInitialized()))
				{
					m_vBannersSetUp.Add(pBanner);
					pBanner.InitializeBanner(m_pConfig);
				}
			}
			return vBanners.FindAll(p => p.IsBannerInitialized());
		}

		private static List<T> FindInScene<T>() where T : class
		{
			List<T> vFound = new List<T>();
			foreach (MonoBehaviour pBehaviour in FindObjectsOfType<MonoBehaviour>())
			{
				T pNetwork = pBehaviour as T;
				if (pNetwork != null)
				{
					vFound.Add(pNetwork);
				}
			}
			return vFound;
		}

		/// <summary>
		/// Asks vNetworks[iIndex] and the ones after it in turn until one has the ad ready. A network
		/// that answers no, or throws before answering, is blacklisted for the event.
		/// </summary>
		private void Preload<T>(string sEventName, AdEvent pEvent, List<T> vNetworks, int iIndex, Func<T, bool> dIsReady, Action<T, Action<bool, string>> dPreload, Action<bool, string> dOnDone)
		{
			if (iIndex >= vNetworks.Count)
			{
				if (dOnDone != null)
				{
					dOnDone(false, "No ad network has an ad for [" + sEventName + "]");
				}
				return;
			}
			T pNetwork = vNetworks[iIndex];
			if (dIsReady(pNetwork))
			{
				if (dOnDone != null)
				{
					dOnDone(true, null);
				}
				return;
			}
			bool bAnswered = false;
			Action<bool, string> dNext = (bReady, sError) =>
			{
				bAnswered = true;
				if (bReady)
				{
					if (dOnDone != null)
					{
						dOnDone(true, null);
					}
					return;
				}
				pEvent.NetworkBlacklist.Add(ServiceName(pNetwork));
				Preload(sEventName, pEvent, vNetworks, iIndex + 1, dIsReady, dPreload, dOnDone);
			};
			try
			{
				dPreload(pNetwork, dNext);
			}
			catch (Exception e)
			{
				if (bAnswered)
				{
					throw;
				}
				UnityEngine.Debug.LogWarning("[OktAdSystem] " + ServiceName(pNetwork) + " failed to preload [" + sEventName + "]: " + e.Message);
				dNext(false, e.Message);
			}
		}
		#endregion
	}
}
