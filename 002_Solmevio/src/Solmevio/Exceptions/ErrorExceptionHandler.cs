using System.Text;
using UnityEngine;

namespace Solmevio.Exceptions
{
	/// <summary>
	/// Collects the errors and exceptions the engine logs while it is enabled, so they can be sent
	/// to the server (GetLogs). Warnings and plain messages are not kept.
	/// </summary>
	public class ErrorExceptionHandler : MonoBehaviour
	{
		#region Fields
		protected readonly StringBuilder m_pLogs = new StringBuilder();
		protected bool m_bDisabled;
		#endregion

		#region Unity Messages
		protected void OnEnable()
		{
			Application.logMessageReceived += OnLogMessageReceived;
		}

		protected void OnDisable()
		{
			Application.logMessageReceived -= OnLogMessageReceived;
		}
		#endregion

		#region Methods
		/// <summary>
		/// Stops collecting for good and drops what was collected.
		/// </summary>
		public void SetDisabled()
		{
			m_bDisabled = true;
			m_pLogs.Length = 0;
		}

		/// <summary>
		/// The collected entries, one per line with its stack trace; emptied when bClear.
		/// </summary>
		public string GetLogs(bool bClear)
		{
			string sLogs = m_pLogs.ToString();
			if (bClear)
			{
				m_pLogs.Length = 0;
			}
			return sLogs;
		}

		protected void OnLogMessageReceived(string sCondition, string sStackTrace, LogType eType)
		{
			if (!m_bDisabled && (eType == LogType.Error || eType == LogType.Exception || eType == LogType.Assert))
			{
				m_pLogs.Append('[').Append(eType).Append("] ").Append(sCondition).Append('\n').Append(sStackTrace).Append('\n');
			}
		}
		#endregion
	}
}
