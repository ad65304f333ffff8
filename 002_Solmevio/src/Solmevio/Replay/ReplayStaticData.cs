using System.Collections.Generic;

namespace Solmevio.Replay
{
	/// <summary>
	/// Data recorded once for a whole recording (the setup of the battle), under a name.
	/// </summary>
	public class ReplayStaticData
	{
		public string m_sName;
		public List<object> m_lData;
	}
}
