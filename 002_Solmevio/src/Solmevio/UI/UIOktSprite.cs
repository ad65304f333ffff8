using UnityEngine;
using Solmevio.UI;

/// <summary>
/// A sprite that takes its colour, sprite name and scale from a SpriteStyle, by state index. The
/// index last applied is kept, so applying it again does nothing until the style changes.
/// </summary>
public class UIOktSprite : UISprite, IStyledSprite
{
	#region Fields
	[SerializeField]
	[HideInInspector]
	protected string m_sStyleName;

	protected int? m_iLatestState;
	#endregion

	#region Properties
	public string SpriteStyleName
	{
		get { return m_sStyleName; }
		set { SetStyle(value); }
	}
	#endregion

	#region Unity Messages
	protected override void Awake()
	{
		base.Awake();
		ApplyStyleIndex(0);
	}
	#endregion

	#region Style
	/// <summary>
	/// Uses the style sStyle and applies again the index applied last (0 when none was).
	/// </summary>
	public void SetStyle(string sStyle)
	{
		m_sStyleName = sStyle;
		int iLatestState = m_iLatestState.HasValue ? m_iLatestState.Value : 0;
		m_iLatestState = null;
		ApplyStyleIndex(iLatestState);
	}

	/// <summary>
	/// Applies the values the style has for iIndex (an index it has no value for keeps the current
	/// one). Does nothing without a style name or when iIndex was the last applied.
	/// </summary>
	public virtual void ApplyStyleIndex(int iIndex)
	{
		if (string.IsNullOrEmpty(m_sStyleName))
		{
			return;
		}
		if (m_iLatestState.HasValue && m_iLatestState.Value == iIndex)
		{
			return;
		}
		m_iLatestState = iIndex;

		SpriteStyle pStyle = SpriteStyleManager.HasInstance() ? SpriteStyleManager.GetInstance().GetStyle(m_sStyleName) : null;
		if (pStyle == null)
		{
			return;
		}
		if (pStyle.HasColor(iIndex))
		{
			color = pStyle.GetColor(iIndex);
		}
		if (pStyle.HasSpriteName(iIndex))
		{
			spriteName = pStyle.GetSpriteName(iIndex);
		}
		if (pStyle.HasScale(iIndex))
		{
			cachedTransform.localScale = pStyle.GetScale(iIndex);
		}
	}
	#endregion
}
