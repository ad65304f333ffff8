using UnityEngine;
using Solmevio.Patterns;
using Solmevio.UI;
using System;

/// <summary>
/// Label that restyles itself from a SpriteStyle by state index, applies a text case on every text
/// set, and registers with Lokaki so it can be re-localized.
/// </summary>
[AddComponentMenu("NGUI/Solmevio/OktLabel")]
public class UIOktLabel : UILabel, Solmevio.Localization.ILokakiText, IStyledSprite
{
	/// <summary>
	/// The sprite style that the Ui Solmevio Sprite is using.
	/// </summary>
	[SerializeField]
	[HideInInspector]
	protected string m_sStyleName;
	
	/// <summary>
	/// The current sprite style applied to the sprite.
	/// </summary>
	[SerializeField]
	protected SpriteStyle m_pSpriteStyle;

	/// <summary>
	/// The latest state that was applied.
	/// </summary>
	protected int? m_iLatestState;

	[SerializeField]
	protected int m_iLokakiID;

	protected Vector3? m_vInitialScale;

	public bool useLokakiText;

	public int LokakiID
	{
		get
		{
			return m_iLokakiID;
		}
		set
		{
			m_iLokakiID = value;
			// Setting the ID always replaces the text with the localized string, even when
			// useLokakiText is false.
			this.text = Solmevio.Localization.Lokaki.GetText(m_iLokakiID);
		}
	}

	#region Text Case
	public enum CASE
	{
		None = 0,
		Upper,
		Lower,
		Capital,
	};
	[HideInInspector]
	[SerializeField]
	public CASE m_TextCase = CASE.None;
	#endregion

	/// <summary>
	/// Called when the label wakes up.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		ApplyStyleIndex(0);
	}

	protected new void Reset()
	{
		// Automatically set it up in parent
		if (this.transform.parent != null)
		{
			UIOktButton btn = this.transform.parent.GetComponent<UIOktButton>();
			
			if (btn != null && btn.m_pTextLabel == null)
			{
				btn.m_pTextLabel = this;
			}
		}
	}

	public override string text
	{
		get
		{
			return base.text;
		}
		set
		{
	        // mChanged is read before the set so onChangeAction fires only when this set makes the
	        // label dirty, not on every set while it is already dirty.
	        bool wasActive = mChanged;
			// Case is applied on the way in, so the getter returns cased text; null becomes an
			// empty string.
			value = ApplyTextCase(value);
			base.text = value;

			if (!wasActive && mChanged && onChangeAction != null)
	        {
	            onChangeAction();
	        }
		}
	}

    /// <summary>
    /// Perform any initialization steps on text init
    /// </summary>
    protected override void OnInit()
    {
        base.OnInit();
		// Registration stays until RemoveInstance is called, at the latest on destroy.
		Solmevio.Localization.Lokaki.AddText(this);
			
		if (Application.isEditor && !Application.isPlaying)
		{
			//Preview current color
			SetStyle(GetStyleName());
		}
		UpdateText();
    }
	
    /// <summary>
    /// Perform any per-frame updates here
    /// </summary>
    protected override void OnUpdate()
    {
        base.OnUpdate();
    }

	/// <summary>
	/// Whether this UI has a style.
	/// </summary>
	public bool HasStyleName()
	{
		return !string.IsNullOrEmpty(this.GetStyleName());
	}

	/// <summary>
	/// Gets the sprite style from the sprites style manager.
	/// </summary>
	/// <returns>
	/// The sprite style that the Ui Solmevio Sprite is using.
	/// </returns>
	protected SpriteStyle GetSpriteStyle()
	{
		if(Solmevio.UI.SpriteStyleManager.HasInstance())
		{
			SpriteStyle sprStyle = Solmevio.UI.SpriteStyleManager.GetInstance().GetStyle(m_sStyleName);
			return sprStyle;
		}
		return null;
	}

	/// <summary>
	/// Applies the style from the sprite style by index.
	/// </summary>
	public virtual void ApplyStyleIndex(int iIndex)
	{	
		if(string.IsNullOrEmpty(m_sStyleName))
		{
			return;
		}

        // Only apply if different
		if (m_iLatestState.HasValue && m_iLatestState.Value == iIndex)
        {
            return;
        }

        // Recorded before the style lookup, so with no style manager the index still counts as
        // applied and a repeat call is skipped.
        m_iLatestState = iIndex;
		SpriteStyle pStyle = GetSpriteStyle();
		if(pStyle != null)
		{
			if (pStyle.HasColor( iIndex) )
			{
				SetColor(pStyle.GetColor(iIndex));
			}
			if (pStyle.HasFontSize(iIndex))
			{
				fontSize = pStyle.GetFontSize(iIndex);
			}

			// Without a scale for this state, the scale captured on first use is restored, so
			// leaving a scaled state undoes it.
			Vector3 scale;
			if (pStyle.HasScale(iIndex))
			{
				scale = pStyle.GetScale(iIndex);
			}else
				scale = GetInitialScale();

			cachedTransform.localScale = scale;

			// Set bitmap font
			if (pStyle.HasFontName(iIndex))
			{
				SetFontName(pStyle.GetFontName(iIndex));
			}
			// Set truetype font
			else if (pStyle.HasTrueTypeFontName(iIndex))
			{
				SetDynamicFontName(pStyle.GetTrueTypeFontName(iIndex));
			}

			if( pStyle.HasTextCase(iIndex)) 
			{
				string sTextCase = pStyle.GetTextCase(iIndex);
				// Enum.IsDefined is case-sensitive: the name must match exactly, such as "Upper";
				// other values leave the case unchanged.
				if (Enum.IsDefined(typeof(CASE),sTextCase))
				{
					CASE newTextCase = (CASE) Enum.Parse(typeof(CASE), sTextCase);
	
					// changed?
					if (m_TextCase!=newTextCase)
					{
						// refresh text
						m_TextCase = newTextCase;
						
						// retrigger original text
						string sText = this.text;
						this.text = string.Empty;
						this.text = sText;
					}
				}
			}
		}
	}
	
    /// <summary>
    /// Sets the color of the label to the color provided.
    /// </summary>
    private void SetColor(Color pColor)
	{
        this.color = pColor;
	}
	
	/// <summary>
	/// Set the fontname for the label.
	/// </summary>
	public void SetFontName(string sFontName)
	{
		UIFont fnFont = ResolutionSwitchController.GetUIFont(sFontName);
        if (fnFont != null)
		{
            this.bitmapFont = fnFont;
		}
	}

	/// <summary>
	/// Set the fontname for the label.
	/// </summary>
	public void SetDynamicFontName(string sFontName)
	{
		Font fnFont = ResolutionSwitchController.GetDynamicFont(sFontName);
		if (fnFont != null)
		{
			this.trueTypeFont = fnFont;
		}
	}
	
	/// <summary>
	/// Sets the label style  that's being used.
	/// </summary>
	public void SetStyle(string sTyle)
	{
		m_sStyleName = sTyle;
		// Needs a SpriteStyleManager instance; GetInstance is called here without a HasInstance
		// check.
		m_pSpriteStyle = Solmevio.UI.SpriteStyleManager.GetInstance().GetStyle(m_sStyleName);
        if (Application.isPlaying)
        {
            // In play mode the last applied index is reapplied with the new style. Clearing
            // m_iLatestState first gets past the same-index check. Outside play mode index 0 is
            // always used.
            if (m_iLatestState.HasValue)
            {
                int iCurrentLatestState = m_iLatestState.Value;
                m_iLatestState = null;
                ApplyStyleIndex(iCurrentLatestState);
            } else
			    m_iLatestState = null;
        } else
        {
            m_iLatestState = null;
            ApplyStyleIndex(0);
        }
	}

	/// <summary>
	/// Get the label style that's being used.
	/// </summary>
	/// <returns>The style.</returns>
	public string GetStyleName()
	{
		return m_sStyleName;
	}


	/// <summary>
	/// Updates the text by based of the Lokaki ID.
	/// </summary>
	public void UpdateText()
	{
		if (useLokakiText)
		{
			this.text = Solmevio.Localization.Lokaki.GetText(m_iLokakiID);
		}
	}

	public void RemoveInstance()
	{
		Solmevio.Localization.Lokaki.RemoveText(this);
	}

	protected void OnDestroy()
	{
		RemoveInstance();
	}
	
	#region Private Methods
	/// <summary>
	/// Is used to check and change the text capitalization of the text provided to the setter.
	/// </summary>
	protected virtual string ApplyTextCase(string sText)
	{
		// Empty input returns early, which also keeps Substring in the Capital case from running
		// on an empty string.
		if(string.IsNullOrEmpty(sText))
		{
			return string.Empty;
		}
		
		switch(m_TextCase)
		{
		case(CASE.Upper):
			sText = sText.ToUpper();
			break;
		case(CASE.Lower):
			sText = sText.ToLower();
			break;
		case(CASE.Capital):
			sText = sText.ToLower();
			// Lowers everything, then raises the first character: "hELLO wORLD" becomes "Hello
			// world".
			sText = sText.Substring(0,1).ToUpper() + sText.Substring(1,sText.Length-1);
			break;
		default:
			break;
		}
		return sText;
	}
	#endregion

	public Vector3 GetInitialScale()
	{
		Vector3 initialScale;
		// The first call fixes the baseline: whatever scale the transform has then is kept for all
		// later calls.
		if (m_vInitialScale != null)
			initialScale = m_vInitialScale.Value;
		else
		{

			if (cachedTransform != null)
				initialScale = cachedTransform.localScale;
			else
				initialScale = Vector3.one;

			m_vInitialScale = initialScale;
		}

		return initialScale;
	}
	#region IStyledSprite implementation
	public string SpriteStyleName {
		get {
			return m_sStyleName;
		}
		set {
			this.SetStyle(value);
		}
	}
	#endregion
}
