namespace Solmevio.Debugging
{
	/// <summary>
	/// Base of framework objects that write their own log lines, tagged with their type name.
	/// </summary>
	public abstract class OktDebugObject
	{
		#region Fields
		/// <summary>
		/// Lines logged with a higher level are not written; 0 writes only the level-0 lines.
		/// </summary>
		public static int m_iLogLevel = 0;
		#endregion

		#region Log
		/// <summary>
		/// Writes the line when iLevel is at most m_iLogLevel.
		/// </summary>
		protected void Log(string sMessage, int iLevel = 0)
		{
			if (iLevel <= m_iLogLevel)
			{
				UnityEngine.Debug.Log("[" + GetType().Name + "] " + sMessage);
			}
		}

		protected void LogError(string sMessage)
		{
			UnityEngine.Debug.LogError("[" + GetType().Name + "] " + sMessage);
		}
		#endregion
	}
}
