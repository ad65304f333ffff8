using System.Collections.Generic;

namespace Solmevio.Replay
{
	/// <summary>
	/// One recorded action: its type, its time from the start of the recording (seconds) and its data.
	/// </summary>
	public class ReplayBattleAction
	{
		public string m_eType;
		public float m_iOccurredTime;
		public List<object> m_lData;
	}
}
