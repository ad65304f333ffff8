using Solmevio.IO;
using Solmevio.Utils.Unity;
using Solmevio.Utils.UnityPrefs;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Solmevio.AdSystem.Config
{
	/// <summary>
	/// Describes an ad event and holds its configuration in order to load advertising. Can also keep track of failed requests for blacklisting.
	/// </summary>
	public class AdEvent {
		public const string ADS_DISPLAY_COUNT_KEY = "AdsDisplayCount";
		public const int DEFAULT_MAX_ADS_PER_DAY = 100;
		public const float DEFAULT_AD_COOLDOWN = 0.0f;
		public const float DEFAULT_STARTUP_AD_COOLDOWN = 0.0f;

		public AdEvent(string sEventName, string sZoneName)
		{
			EventName = sEventName;
			ZoneName = sZoneName;

			PlayerTags = new string[0];
			Segments = new string[0];

			MaxAdsPerDay = DEFAULT_MAX_ADS_PER_DAY;
			AdCooldown = DEFAULT_AD_COOLDOWN;
			StartupAdCooldown = DEFAULT_STARTUP_AD_COOLDOWN;
			// Must stay after EventName is assigned, because the storage key is built from it.
			AdsDisplayedTimes = LoadAdsDisplayedTimes();
			NetworkBlacklist = new List<string>();
		}

		public string EventName { get; private set; }
		public RewardInfo Reward { get; set; }
		public string ZoneName { get; private set; }
		public string[] PlayerTags { get; set; }
		public string[] Segments { get; set; }
		public int MaxAdsPerDay { get; set; }
		public double AdCooldown { get; set; }
		public double StartupAdCooldown { get; set; }
		/// <summary>
		/// Newest display time first, oldest last. The daily limit and cooldown checks rely on this
		/// order.
		/// </summary>
		public LinkedList<DateTime> AdsDisplayedTimes { get; set; }
		public List<string> NetworkBlacklist { get; set; }

		/// <summary>
		/// Loads the ads displayed times from storage.
		/// </summary>
		/// <returns>The ads displayed times.</returns>
		private LinkedList<DateTime> LoadAdsDisplayedTimes()
		{
			LinkedList<DateTime> lTimes = new LinkedList<DateTime>();

			// There is one saved list per event name. For example, event "Menu" uses the key "Menu
			// AdsDisplayCount".
			string sKey = this.EventName + " " + ADS_DISPLAY_COUNT_KEY;
			string[] lValues = PlayerPrefsX.GetStringArray(sKey);

			if (lValues != null)
			{
				for (int i = 0; i < lValues.Length; ++i)
				{
					long lTickTime;
					// Entries that fail to parse are dropped instead of failing the whole load.
					if (long.TryParse(lValues[i], out lTickTime))
					{
						// Kind is not stored, but subtraction compares ticks only, so the saved
						// UTC values still compare correctly.
						lTimes.AddLast(new DateTime(lTickTime));
					}
				}
			}

			return lTimes;
		}

		/// <summary>
		/// Saves the ads displayed times to storage.
		/// </summary>
		/// <param name="lAdsDisplayedTimes">Ads displayed times.</param>
		private void SaveAdsDisplayedTimes(DateTime[] lAdsDisplayedTimes)
		{
			if (lAdsDisplayedTimes != null)
			{
				string[] lValues =	new string[lAdsDisplayedTimes.Length];
				for (int i = 0; i < lAdsDisplayedTimes.Length; ++i)
				{
					lValues[i] = lAdsDisplayedTimes[i].Ticks.ToString();
				}

				string sKey = this.EventName + " " + ADS_DISPLAY_COUNT_KEY;
				PlayerPrefsX.SetStringArray(sKey, lValues);
			}
		}

		/// <summary>
		/// Updates the ads displayed time.
		/// Will remove old entries if this exceeds the current limit.
		/// </summary>
		public void UpdateAdsDisplayedTime()
		{
			// Trims the oldest entries from the end before prepending, so the stored list stays
			// bounded by the cap.
			while (AdsDisplayedTimes.Count >= MaxAdsPerDay && AdsDisplayedTimes.Count > 0)
			{
				AdsDisplayedTimes.RemoveLast();
			}

			AdsDisplayedTimes.AddFirst(DateTime.UtcNow);
			SaveAdsDisplayedTimes(AdsDisplayedTimes.ToArray());
		}

		/// <summary>
		/// Checks the amount of ad requests within the last 24 hours.
		/// </summary>
		/// <returns><code>True</code>, if the daily ad request limit has been reached, <code>false</code> if otherwise.</returns>
		public bool ExceededAdRequestLimit()
		{
			// The last entry is the oldest one kept. If it is under a day old, the cap was hit
			// within 24 hours. The null check covers an empty list when MaxAdsPerDay is zero or
			// less.
			if (AdsDisplayedTimes.Count >= MaxAdsPerDay && AdsDisplayedTimes.Last != null)
			{
				DateTime adDisplayedTime = AdsDisplayedTimes.Last.Value;
				double dTimePassed = (DateTime.UtcNow - adDisplayedTime).TotalDays;

				return (dTimePassed < 1.0);
			}

			return false;
		}

		/// <summary>
		/// Checks to see if we are currently in the ad cooldown.
		/// </summary>
		/// <returns><code>True</code> if we are in the cooldown period, <code>false</code> if not.</returns>
		public bool IsInAdCooldown()
		{
			if (AdsDisplayedTimes.Count > 0 && AdsDisplayedTimes.First != null)
			{
				DateTime adDisplayedTime = AdsDisplayedTimes.First.Value;
				// AdCooldown is in minutes. For example, a cooldown of 5 with the last ad 3
				// minutes ago returns true.
				double dTimePassed = (DateTime.UtcNow - adDisplayedTime).TotalMinutes;

				return (dTimePassed < AdCooldown);
			}

			return false;
		}

		/// <summary>
		/// Checks to see if we are currently in the ad startup cooldown.
		/// </summary>
		/// <returns><code>True</code> if we are in the startup cooldown period, <code>false</code> if not.</returns>
		public bool IsInStartupAdCooldown()
		{
			// The startup cooldown is also in minutes, so 90 seconds since startup gives 1.5.
			double dTimePassed = TimeSpan.FromSeconds(UnityEngine.Time.realtimeSinceStartup).TotalMinutes;
			return (dTimePassed < StartupAdCooldown);
		}

		/// <summary>
		/// Checks the servie against our network blacklist.
		/// </summary>
		/// <param name="sServiceName">Service name.</param>
		/// <returns><code>True</code> if <paramref name="sServiceName"/> is in our blacklist, <code>false</code> if otherwise.</returns>
		public bool IsServiceBlacklisted(string sServiceName)
		{
			// Exact, case-sensitive match on the service name.
			return NetworkBlacklist.Contains(sServiceName);
		}
	}
}
