using System;
using System.Collections.Generic;

namespace Solmevio.Trigger
{
	/// <summary>
	/// The event bus. A handler added under a name runs each time that name is triggered, with the
	/// trigger's parameters, in the order the handlers were added. Nothing is caught: an exception
	/// in a handler reaches the caller of TriggerEvent and the later handlers do not run.
	/// </summary>
	public static class OktTriggerManager
	{
		#region Fields
		private static readonly Dictionary<string, List<OktTriggerEvent>> m_vEvents = new Dictionary<string, List<OktTriggerEvent>>();
		#endregion

		#region Methods
		/// <summary>
		/// Adds dHandler under sName. With iTimes above zero it is removed after that many runs.
		/// </summary>
		public static void AddEvent(string sName, Action<OktTriggerEvent> dHandler, int iTimes = 0)
		{
			List<OktTriggerEvent> lEvents;
			if (!m_vEvents.TryGetValue(sName, out lEvents))
			{
				lEvents = new List<OktTriggerEvent>();
				m_vEvents[sName] = lEvents;
			}
			lEvents.Add(new OktTriggerEvent(sName, dHandler, iTimes));
		}

		/// <summary>
		/// Removes every handler, under any name, whose method belongs to pOwner.
		/// </summary>
		public static void RemoveEvent(object pOwner)
		{
			foreach (List<OktTriggerEvent> lEvents in m_vEvents.Values)
			{
				for (int i = lEvents.Count - 1; i >= 0; i--)
				{
					if (ReferenceEquals(lEvents[i].Owner, pOwner))
					{
						lEvents[i].Remove();
						lEvents.RemoveAt(i);
					}
				}
			}
		}

		/// <summary>
		/// Runs the handlers added under sName with vParams (the same array instance for each).
		/// Handlers added while it runs wait for the next trigger; handlers removed while it runs
		/// are skipped. A handler that cancels the event ends the run.
		/// </summary>
		public static void TriggerEvent(string sName, params object[] vParams)
		{
			List<OktTriggerEvent> lEvents;
			if (!m_vEvents.TryGetValue(sName, out lEvents))
			{
				return;
			}
			OktTriggerEvent[] vSnapshot = lEvents.ToArray();
			try
			{
				foreach (OktTriggerEvent pEvent in vSnapshot)
				{
					if (!pEvent.IsRemoved && !pEvent.Invoke(vParams))
					{
						break;
					}
				}
			}
			finally
			{
				lEvents.RemoveAll(pEvent => pEvent.IsRemoved);
			}
		}
		#endregion
	}
}
