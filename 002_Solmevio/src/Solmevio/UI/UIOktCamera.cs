using UnityEngine;

/// <summary>
/// The camera of the UI (NGUI's UICamera) with input locks: any caller may lock the input under a
/// key, and the input is on again once every lock is released. While locked, the component is
/// disabled, so it handles no touch. The instance is the one in the scene, or a new one when the
/// scene has none.
/// </summary>
public class UIOktCamera : UICamera
{
	#region Fields
	private static UIOktCamera m_pInstance;

	/// <summary>
	/// Locks held, by key.
	/// </summary>
	protected readonly OktLocker m_pLocker = new OktLocker();

	protected Camera m_pCamera;
	#endregion

	#region Properties
	/// <summary>
	/// The Camera of this object.
	/// </summary>
	public Camera cachedCamera
	{
		get
		{
			if (m_pCamera == null)
			{
				m_pCamera = GetComponent<Camera>();
			}
			return m_pCamera;
		}
	}
	#endregion

	#region Instance
	public static UIOktCamera GetInstance()
	{
		if (!HasInstance())
		{
			GameObject pObject = new GameObject("UIOktCamera");
			pObject.AddComponent<Camera>();
			m_pInstance = pObject.AddComponent<UIOktCamera>();
		}
		return m_pInstance;
	}

	/// <summary>
	/// Whether the scene has a UI camera, without making one.
	/// </summary>
	public static bool HasInstance()
	{
		if (m_pInstance == null)
		{
			m_pInstance = FindObjectOfType<UIOktCamera>();
		}
		return m_pInstance != null;
	}
	#endregion

	#region Input Lock
	/// <summary>
	/// Adds a lock under sKey.
	/// </summary>
	public void LockInput(string sKey)
	{
		m_pLocker.Lock(sKey);
		enabled = false;
	}

	/// <summary>
	/// Releases one lock of sKey, or every lock of sKey with bAll.
	/// </summary>
	public void UnlockInput(string sKey, bool bAll = false)
	{
		m_pLocker.Unlock(sKey, bAll);
		enabled = !m_pLocker.IsLocked();
	}
	#endregion
}
