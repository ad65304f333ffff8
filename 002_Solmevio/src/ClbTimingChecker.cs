/// <summary>
/// Spreads work over frames by counting calls: MayEndFrame says yes once every
/// (calls per period x delay rate) calls. Built with 30 and a delay rate of 1, a check made each
/// frame says yes about once a second at 30 frames per second; built with 10 and called once per
/// item, it says yes after every tenth item.
/// </summary>
public class ClbTimingChecker
{
	#region Fields
	protected int m_iCallsPerPeriod;
	protected float m_fDelayRate = 1f;
	protected int m_iCalls;
	#endregion

	#region Constructor
	public ClbTimingChecker(int iCallsPerPeriod)
	{
		m_iCallsPerPeriod = iCallsPerPeriod;
	}
	#endregion

	#region Methods
	/// <summary>
	/// Sets how many periods to wait between two yes answers.
	/// </summary>
	public void SetDelayRate(float fDelayRate)
	{
		m_fDelayRate = fDelayRate;
	}

	/// <summary>
	/// Counts one call; true when the wait is over. With bRestart (the default) the count then
	/// starts again; otherwise the answer stays true until UpdateTimer.
	/// </summary>
	public bool MayEndFrame(bool bRestart = true)
	{
		m_iCalls++;
		if (m_iCalls < m_iCallsPerPeriod * m_fDelayRate)
		{
			return false;
		}
		if (bRestart)
		{
			UpdateTimer();
		}
		return true;
	}

	/// <summary>
	/// Starts the wait again from now.
	/// </summary>
	public void UpdateTimer()
	{
		m_iCalls = 0;
	}
	#endregion
}
