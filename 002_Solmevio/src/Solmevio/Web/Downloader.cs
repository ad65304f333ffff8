using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Solmevio.Utils;
using Solmevio.Web;

/// <summary>
/// Loads one IObjectToLoad: downloads its URL with WWW (a coroutine on the Scheduler), checks the
/// value and hands it to the item, keeping the state, the attempts and the last error. Values of
/// items that use the cache are kept by URL for the session, so another item of the same URL gets
/// them without a download.
/// </summary>
public class Downloader
{
	#region Static Fields
	protected static readonly Dictionary<string, object> s_vCache = new Dictionary<string, object>();
	#endregion

	#region Fields
	protected IObjectToLoad m_pObject;
	protected UtilityWWW.LOAD_STATE m_eState = UtilityWWW.LOAD_STATE.UNDEFINED;
	protected int m_iAttempts;
	protected string m_sError;
	protected object m_pCacheValue;
	protected WWW m_pWWW;
	#endregion

	#region Constructors
	public Downloader(IObjectToLoad pObject)
	{
		m_pObject = pObject;
	}
	#endregion

	#region Methods
	public UtilityWWW.LOAD_STATE GetLoadState()
	{
		return m_eState;
	}

	public int GetAttemptCount()
	{
		return m_iAttempts;
	}

	/// <summary>
	/// The last download's error (e.g. "404 Not Found"), or null.
	/// </summary>
	public string GetError()
	{
		return m_sError;
	}

	/// <summary>
	/// The item's value held here, else (for an item that uses the cache) the one cached for its
	/// URL, or null.
	/// </summary>
	public object GetCacheValue()
	{
		if (m_pCacheValue == null && m_pObject.bUseCache)
		{
			s_vCache.TryGetValue(m_pObject.m_sUrl, out m_pCacheValue);
		}
		return m_pCacheValue;
	}

	public void SetCacheValue(object pValue)
	{
		m_pCacheValue = pValue;
	}

	/// <summary>
	/// Keeps the value held here as the cached one of the URL (for an item that uses the cache).
	/// </summary>
	public void UpdateCache()
	{
		if (m_pObject.bUseCache)
		{
			s_vCache[m_pObject.m_sUrl] = m_pCacheValue;
		}
	}

	/// <summary>
	/// Starts the download, unless the item is loading, cannot load, or (using the cache) has a
	/// valid cached value, which is then applied: as a finished download (with its callback) for an
	/// item not loaded yet.
	/// </summary>
	public UtilityWWW.ADD_RESULT Start()
	{
		if (m_eState == UtilityWWW.LOAD_STATE.LOADING)
		{
			return UtilityWWW.ADD_RESULT.AlreadyInList;
		}
		if (!m_pObject.IsLoadable())
		{
			m_eState = UtilityWWW.LOAD_STATE.SKIPPED;
			return UtilityWWW.ADD_RESULT.NotLoadable;
		}
		if (m_pObject.bUseCache && m_pObject.IsValidValue(GetCacheValue()))
		{
			bool bLoaded = m_eState == UtilityWWW.LOAD_STATE.LOADED;
			m_eState = UtilityWWW.LOAD_STATE.LOADED;
			if (bLoaded)
			{
				m_pObject.ApplyContentValue(m_pCacheValue);
			}
			else
			{
				m_pObject.OnLoadDone(m_pCacheValue);
			}
			return UtilityWWW.ADD_RESULT.AlreadyLoaded;
		}
		m_eState = UtilityWWW.LOAD_STATE.LOADING;
		m_iAttempts++;
		m_sError = null;
		m_pObject.OnLoadStart();
		Scheduler.Execute(Load());
		return UtilityWWW.ADD_RESULT.Added;
	}

	/// <summary>
	/// Drops a running download: the item's state becomes Removed and its result is ignored.
	/// </summary>
	public bool Cancel()
	{
		if (m_eState != UtilityWWW.LOAD_STATE.LOADING)
		{
			return false;
		}
		m_eState = UtilityWWW.LOAD_STATE.Removed;
		return true;
	}

	protected IEnumerator Load()
	{
		WWW pWWW = new WWW(m_pObject.m_sUrl);
		m_pWWW = pWWW;
		yield return pWWW;
		// Cancelled, or started again meanwhile.
		if (m_pWWW != pWWW || m_eState != UtilityWWW.LOAD_STATE.LOADING)
		{
			yield break;
		}
		if (pWWW.error != null)
		{
			Fail(UtilityWWW.LOAD_STATE.ERROR, pWWW.error);
			yield break;
		}
		object pValue = m_pObject.GetWWWValue(pWWW);
		if (!m_pObject.IsValidValue(pValue))
		{
			Fail(UtilityWWW.LOAD_STATE.Failure, "Invalid content");
			yield break;
		}
		SetCacheValue(pValue);
		UpdateCache();
		m_eState = UtilityWWW.LOAD_STATE.LOADED;
		m_pObject.OnLoadDone(pValue);
	}

	protected void Fail(UtilityWWW.LOAD_STATE eState, string sError)
	{
		m_sError = sError;
		m_eState = eState;
		m_pObject.OnLoadError(sError);
	}
	#endregion
}
