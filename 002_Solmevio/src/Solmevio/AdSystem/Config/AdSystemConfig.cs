using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Solmevio.AdSystem.Config
{
	/// <summary>
	/// The ad networks and ad events of the AdSystemConfig settings file:
	/// &lt;Network name priority cooldown&gt; holds the network's config values as child elements and
	/// its zones as &lt;Zone name id/&gt;; &lt;Event name zone reward maxAdsPerDay adCooldown
	/// startupAdCooldown playerTags segments/&gt; describes one ad event (a missing attribute keeps
	/// AdEvent's default; no reward means the event is not rewarded; the tag lists are comma-separated).
	/// </summary>
	public class AdSystemConfig
	{
		#region Constructors
		public AdSystemConfig(XDocument pDocument)
		{
			AdNetworks = new Dictionary<string, AdNetworkConfig>();
			AdEvents = new Dictionary<string, AdEvent>();

			foreach (XElement pNetwork in pDocument.Root.Elements("Network"))
			{
				AdNetworkConfig pConfig = new AdNetworkConfig((int?)pNetwork.Attribute("priority") ?? 0, (float?)pNetwork.Attribute("cooldown") ?? 0f, pNetwork);
				foreach (XElement pZone in pNetwork.Elements("Zone"))
				{
					pConfig.AddZone((string)pZone.Attribute("name"), (string)pZone.Attribute("id"));
				}
				AdNetworks[(string)pNetwork.Attribute("name")] = pConfig;
			}

			foreach (XElement pNode in pDocument.Root.Elements("Event"))
			{
				AdEvent pEvent = new AdEvent((string)pNode.Attribute("name"), (string)pNode.Attribute("zone"));
				if (pNode.Attribute("reward") != null)
				{
					pEvent.Reward = new RewardInfo((int)pNode.Attribute("reward"));
				}
				pEvent.MaxAdsPerDay = (int?)pNode.Attribute("maxAdsPerDay") ?? AdEvent.DEFAULT_MAX_ADS_PER_DAY;
				pEvent.AdCooldown = (double?)pNode.Attribute("adCooldown") ?? AdEvent.DEFAULT_AD_COOLDOWN;
				pEvent.StartupAdCooldown = (double?)pNode.Attribute("startupAdCooldown") ?? AdEvent.DEFAULT_STARTUP_AD_COOLDOWN;
				pEvent.PlayerTags = SplitList((string)pNode.Attribute("playerTags"));
				pEvent.Segments = SplitList((string)pNode.Attribute("segments"));
				AdEvents[pEvent.EventName] = pEvent;
			}
		}
		#endregion

		#region Properties
		/// <summary>
		/// The networks by name (the name each network looks itself up by).
		/// </summary>
		public Dictionary<string, AdNetworkConfig> AdNetworks { get; private set; }

		/// <summary>
		/// The ad events by event name.
		/// </summary>
		public Dictionary<string, AdEvent> AdEvents { get; private set; }
		#endregion

		#region Methods
		private static string[] SplitList(string sList)
		{
			return (sList ?? string.Empty).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
		}
		#endregion
	}
}
