using UnityEngine;
using Solmevio.Web;

/// <summary>
/// An item of the download queue (UtilityWWW): a URL, a callback, and the value it turns the
/// download into. By default the value is kept as the item's target, and the callback runs when
/// the item is done or has failed (a failed item first takes its default value, if it has one).
/// </summary>
public abstract class ObjectToDownloadBase : IObjectToLoad
{
	#region Fields
	protected object m_pValue;

	/// <summary>
	/// Applied when the download fails.
	/// </summary>
	protected object m_DefaultValue;
	protected Downloader m_pLoader;
	#endregion

	#region Properties
	public string m_sUrl { get; set; }
	public UtilityWWW.Callback m_Callback { get; set; }

	/// <summary>
	/// Whether the value is taken from (and kept in) the session's cache by URL.
	/// </summary>
	public virtual bool bUseCache
	{
		get { return false; }
	}
	#endregion

	#region Constructors
	protected ObjectToDownloadBase(string sUrl, UtilityWWW.Callback pCallback)
	{
		m_sUrl = sUrl;
		m_Callback = pCallback;
	}
	#endregion

	#region Methods
	public virtual object GetTarget()
	{
		return m_pValue;
	}

	public UtilityWWW.ADD_RESULT StartDownload()
	{
		return UtilityWWW.AddToList(this);
	}

	public bool CancelDownload()
	{
		return m_pLoader != null && m_pLoader.Cancel();
	}

	public abstract object GetWWWValue(WWW wwwObject);

	public abstract bool IsValidValue(object value);

	public virtual bool IsLoadable()
	{
		return !string.IsNullOrEmpty(m_sUrl);
	}

	public virtual void OnLoadStart()
	{
	}

	public virtual void OnLoadDone(object obj)
	{
		ApplyContentValue(obj);
		ExecuteCallback();
	}

	public virtual void OnLoadError(string sError)
	{
		if (m_DefaultValue != null)
		{
			ApplyContentValue(m_DefaultValue);
		}
		ExecuteCallback();
	}

	public virtual void ApplyContentValue(object value)
	{
		m_pValue = value;
	}

	public UtilityWWW.LOAD_STATE GetLoadState()
	{
		return m_pLoader != null ? m_pLoader.GetLoadState() : UtilityWWW.LOAD_STATE.UNDEFINED;
	}

	public void SetLoader(Downloader pLoader)
	{
		m_pLoader = pLoader;
	}

	public Downloader GetLoader()
	{
		return m_pLoader;
	}

	public int GetAttemptCount()
	{
		return m_pLoader != null ? m_pLoader.GetAttemptCount() : 0;
	}

	protected void ExecuteCallback()
	{
		if (m_Callback != null)
		{
			m_Callback(this);
		}
	}
	#endregion
}
