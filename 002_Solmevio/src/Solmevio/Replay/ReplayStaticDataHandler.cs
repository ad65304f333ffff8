using System.Collections.Generic;

namespace Solmevio.Replay
{
	/// <summary>
	/// Holds the static data of the recording that plays, by name (a name recorded twice keeps its
	/// last data).
	/// </summary>
	public class ReplayStaticDataHandler
	{
		#region Fields
		protected readonly Dictionary<string, List<object>> m_vData = new Dictionary<string, List<object>>();
		#endregion

		#region Methods
		public virtual void SetStaticData(List<ReplayStaticData> lStaticData)
		{
			m_vData.Clear();
			foreach (ReplayStaticData pData in lStaticData)
			{
				m_vData[pData.m_sName] = pData.m_lData;
			}
		}

		/// <summary>
		/// The data recorded under sName, or null.
		/// </summary>
		public List<object> GetStaticData(string sName)
		{
			List<object> lData;
			m_vData.TryGetValue(sName, out lData);
			return lData;
		}
		#endregion
	}
}
