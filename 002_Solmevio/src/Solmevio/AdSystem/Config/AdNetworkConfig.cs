using Solmevio.Utils.UnityPrefs;
using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;

namespace Solmevio.AdSystem.Config
{
	/// <summary>
	/// Ad network config.
	/// </summary>
	public class AdNetworkConfig {
		public Dictionary<string, string> Zones { get; private set; }
		private XElement m_pRootNode;

		public int Priority { get; private set; }
		public float NetworkCooldown { get; private set; }

		public AdNetworkConfig(int iPriority, float fNetworkCd, XElement pRootNode = null)
		{
			Zones = new Dictionary<string, string>();
			m_pRootNode = pRootNode;

			// A negative priority or cooldown from config is clamped to zero.
			Priority = Mathf.Max(0, iPriority);
			NetworkCooldown = Mathf.Max(0.0f, fNetworkCd);
		}

		/// <summary>
		/// Adds an ad zone to this network config.
		/// </summary>
		/// <param name="sZoneName">Zone name.</param>
		/// <param name="sZoneId">Zone identifier.</param>
		public void AddZone(string sZoneName, string sZoneId)
		{
			// The first id added for a zone name wins, and later duplicates are ignored.
			if (!Zones.ContainsKey(sZoneName))
			{
				Zones.Add(sZoneName, sZoneId);
			}
		}

		/// <summary>
		/// Removes the zone.
		/// </summary>
		/// <param name="sZoneName">Zone name.</param>
		public void RemoveZone(string sZoneName)
		{
			if (Zones.ContainsKey(sZoneName))
			{
				Zones.Remove(sZoneName);
			}
		}

		/// <summary>
		/// Gets the config value.
		/// </summary>
		/// <returns>The config value.</returns>
		/// <param name="sKey">Key.</param>
		public string GetConfigValue(string sKey)
		{
			if (m_pRootNode != null)
			{
				XElement pNode = m_pRootNode.Element(sKey);
				if (pNode != null)
				{
					return pNode.Value;
				}
			}

			// Returns an empty string both when there is no root and when the key is absent, so
			// callers cannot tell these apart.
			return string.Empty;
		}
	}
}
