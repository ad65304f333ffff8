using System.Collections.Generic;

namespace Solmevio.Utils
{
	/// <summary>
	/// The registry of the objects that can be paused (IPausable).
	/// </summary>
	public class OktPausable
	{
		#region Fields
		private static OktPausable s_pInstance;
		protected readonly List<IPausable> m_lPausables = new List<IPausable>();
		#endregion

		#region Methods
		public static OktPausable GetInstance()
		{
			if (s_pInstance == null)
			{
				s_pInstance = new OktPausable();
			}
			return s_pInstance;
		}

		/// <summary>
		/// Registers pPausable once.
		/// </summary>
		public void AddPausable(IPausable pPausable)
		{
			if (!m_lPausables.Contains(pPausable))
			{
				m_lPausables.Add(pPausable);
			}
		}
		#endregion
	}
}
