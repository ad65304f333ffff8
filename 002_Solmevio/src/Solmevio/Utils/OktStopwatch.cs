using UnityEngine;

namespace Solmevio.Utils
{
	/// <summary>
	/// Measures time on the engine's real-time clock (Time.realtimeSinceStartup), so it keeps
	/// running while the game's time scale is zero.
	/// </summary>
	public class OktStopwatch
	{
		#region Fields
		protected float m_fElapsed;
		protected float m_fStartTime;
		protected bool m_bRunning;
		#endregion

		#region Constructor
		/// <summary>
		/// A stopwatch at zero, already running when bStart.
		/// </summary>
		public OktStopwatch(bool bStart)
		{
			if (bStart)
			{
				Start();
			}
		}
		#endregion

		#region Methods
		/// <summary>
		/// Starts or resumes measuring; no effect while running.
		/// </summary>
		public void Start()
		{
			if (!m_bRunning)
			{
				m_fStartTime = Time.realtimeSinceStartup;
				m_bRunning = true;
			}
		}

		/// <summary>
		/// Stops and sets the measured time back to zero.
		/// </summary>
		public void Reset()
		{
			m_bRunning = false;
			m_fElapsed = 0f;
		}

		/// <summary>
		/// Seconds measured so far.
		/// </summary>
		public float GetTimePast()
		{
			return m_bRunning ? m_fElapsed + Time.realtimeSinceStartup - m_fStartTime : m_fElapsed;
		}
		#endregion
	}
}
