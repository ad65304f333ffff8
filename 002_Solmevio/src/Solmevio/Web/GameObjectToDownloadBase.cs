using UnityEngine;
using Solmevio.Web;

/// <summary>
/// A download shown on a GameObject (the target). It uses the session's cache by URL, and may
/// keep a copy on disk (UseDisk). The subclass applies the value to its target and runs the
/// callback in its OnLoadDone.
/// </summary>
public abstract class GameObjectToDownloadBase : ObjectToDownloadBase
{
	#region Fields
	protected GameObject m_Target;
	protected bool m_bUseDisk;
	#endregion

	#region Properties
	public override bool bUseCache
	{
		get { return true; }
	}
	#endregion

	#region Constructors
	protected GameObjectToDownloadBase(GameObject pTarget, string sUrl, UtilityWWW.Callback pCallback, object pDefaultValue, bool bUseDisk = false)
		: base(sUrl, pCallback)
	{
		m_Target = pTarget;
		m_DefaultValue = pDefaultValue;
		m_bUseDisk = bUseDisk;
	}
	#endregion

	#region Methods
	public override object GetTarget()
	{
		return m_Target;
	}

	public override bool IsLoadable()
	{
		return base.IsLoadable() && m_Target != null;
	}

	public override void OnLoadDone(object obj)
	{
	}

	public bool UseDisk()
	{
		return m_bUseDisk;
	}
	#endregion
}
