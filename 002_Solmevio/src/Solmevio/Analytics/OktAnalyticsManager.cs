using System.Collections.Generic;
using Solmevio.JSON;

namespace Solmevio.Analytics
{
	/// <summary>
	/// Records the analytics events of the session in order (Events) and writes each to the log,
	/// which is where an analytics debug view reads them.
	/// </summary>
	public class OktAnalyticsManager
	{
		#region Types
		public class AnalyticsEvent
		{
			public OktAnalyticsEventType m_eType;
			public Dictionary<string, object> m_vParameters;
		}
		#endregion

		#region Fields
		protected readonly List<AnalyticsEvent> m_vEvents = new List<AnalyticsEvent>();
		#endregion

		#region Properties
		public List<AnalyticsEvent> Events
		{
			get { return m_vEvents; }
		}
		#endregion

		#region Methods
		public void RegisterEvent(OktAnalyticsEventType eType, Dictionary<string, object> vParameters)
		{
			m_vEvents.Add(new AnalyticsEvent { m_eType = eType, m_vParameters = vParameters });
			UnityEngine.Debug.Log("[Analytics] " + eType + " " + MiniJSON.Serialize(vParameters));
		}
		#endregion
	}
}
