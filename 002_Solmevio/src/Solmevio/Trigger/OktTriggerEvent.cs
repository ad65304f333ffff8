using System;

namespace Solmevio.Trigger
{
	/// <summary>
	/// One handler added to the event bus under a name. While the name is triggered, it also holds
	/// that trigger's parameters, in the order the trigger passed them.
	/// </summary>
	public class OktTriggerEvent
	{
		#region Fields
		protected string m_sName;
		protected Action<OktTriggerEvent> m_dHandler;
		/// <summary>
		/// Runs left before the handler is removed; zero or less means no limit.
		/// </summary>
		protected int m_iTimesLeft;
		protected bool m_bRemoved;
		protected bool m_bCancelled;
		protected object[] m_vParams = new object[0];
		#endregion

		#region Constructor
		public OktTriggerEvent(string sName, Action<OktTriggerEvent> dHandler, int iTimes)
		{
			m_sName = sName;
			m_dHandler = dHandler;
			m_iTimesLeft = iTimes;
		}
		#endregion

		#region Properties
		/// <summary>
		/// The name the handler was added under.
		/// </summary>
		public string Name
		{
			get { return m_sName; }
		}

		/// <summary>
		/// The object whose method handles the event (null for a static method).
		/// </summary>
		public object Owner
		{
			get { return m_dHandler.Target; }
		}

		/// <summary>
		/// Whether the handler has left the bus (cancelled, removed or out of runs).
		/// </summary>
		public bool IsRemoved
		{
			get { return m_bRemoved; }
		}
		#endregion

		#region Parameters
		/// <summary>
		/// The parameter at iIndex when it is a T; default(T) when it is missing or of another type.
		/// </summary>
		public T GetParam<T>(int iIndex)
		{
			return HasParam<T>(iIndex) ? (T)m_vParams[iIndex] : default(T);
		}

		/// <summary>
		/// Whether the trigger passed a T at iIndex.
		/// </summary>
		public bool HasParam<T>(int iIndex)
		{
			return iIndex >= 0 && iIndex < m_vParams.Length && m_vParams[iIndex] is T;
		}
		#endregion

		#region Control
		/// <summary>
		/// Removes this handler from the bus and stops the current trigger from reaching the
		/// handlers after it.
		/// </summary>
		public void Cancel()
		{
			m_bRemoved = true;
			m_bCancelled = true;
		}

		/// <summary>
		/// Takes the handler off the bus without stopping the current trigger.
		/// </summary>
		public void Remove()
		{
			m_bRemoved = true;
		}

		/// <summary>
		/// Runs the handler with the parameters of one trigger. Returns false when the handler
		/// cancelled the trigger.
		/// </summary>
		public bool Invoke(object[] vParams)
		{
			m_vParams = vParams ?? new object[0];
			m_bCancelled = false;
			if (m_iTimesLeft > 0 && --m_iTimesLeft == 0)
			{
				m_bRemoved = true;
			}
			m_dHandler(this);
			return !m_bCancelled;
		}
		#endregion
	}
}
