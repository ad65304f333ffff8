using System.Collections.Generic;

/// <summary>
/// Counts locks by key: locked while any key holds a lock.
/// </summary>
public class OktLocker
{
	#region Fields
	protected readonly Dictionary<string, int> m_vLocks = new Dictionary<string, int>();
	#endregion

	#region Methods
	/// <summary>
	/// Adds one lock under sKey.
	/// </summary>
	public void Lock(string sKey)
	{
		int iCount;
		m_vLocks.TryGetValue(sKey, out iCount);
		m_vLocks[sKey] = iCount + 1;
	}

	/// <summary>
	/// Takes one lock off sKey, or every lock of sKey when bAll.
	/// </summary>
	public void Unlock(string sKey, bool bAll)
	{
		int iCount;
		if (m_vLocks.TryGetValue(sKey, out iCount))
		{
			if (bAll || iCount <= 1)
			{
				m_vLocks.Remove(sKey);
			}
			else
			{
				m_vLocks[sKey] = iCount - 1;
			}
		}
	}

	public bool IsLocked()
	{
		return m_vLocks.Count > 0;
	}
	#endregion
}
