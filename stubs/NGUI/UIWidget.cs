// Stand-in for NGUI's widgets (UIWidget, UIBasicSprite, UISprite, UITexture, UILabel), written from the game's
// calls only, with the maker's additions the code calls (IColorable, GetStartPosition, virtual UILabel.text,
// onChangeAction, UISprite.DoAlpha). A widget keeps what is set on it; nothing is drawn.
using System;
using UnityEngine;

/// <summary>
/// A rectangle with a colour, a depth and a size.
/// </summary>
public class UIWidget : UIRect, IColorable
{
	/// <summary>Set when something shown changed; cleared after the widget's update of the frame.</summary>
	protected bool mChanged;

	private Color m_pColor = Color.white;
	private int m_iDepth;
	private int m_iWidth = 100;
	private int m_iHeight = 100;
	private Texture m_pMainTexture;
	private bool m_bVisibleByAlpha = true;
	private bool m_bVisibleByPanel = true;
	private bool m_bHasStartPosition;
	private Vector3 m_vStartPosition;

	public Color color
	{
		get { return m_pColor; }
		set
		{
			m_pColor = value;
			mChanged = true;
		}
	}

	/// <summary>IColorable: the widget's colour.</summary>
	public Color Color
	{
		get { return color; }
		set { color = value; }
	}

	public override float alpha
	{
		get { return m_pColor.a; }
		set
		{
			Color pColor = m_pColor;
			pColor.a = value;
			color = pColor;
		}
	}

	public int depth
	{
		get { return m_iDepth; }
		set
		{
			m_iDepth = value;
			mChanged = true;
		}
	}

	public int width
	{
		get { return m_iWidth; }
		set
		{
			m_iWidth = value;
			mChanged = true;
		}
	}

	public int height
	{
		get { return m_iHeight; }
		set
		{
			m_iHeight = value;
			mChanged = true;
		}
	}

	/// <summary>Size in the widget's own space.</summary>
	public Vector2 localSize { get { return new Vector2(m_iWidth, m_iHeight); } }

	public virtual Texture mainTexture
	{
		get { return m_pMainTexture; }
		set
		{
			m_pMainTexture = value;
			mChanged = true;
		}
	}

	/// <summary>Visible when neither its alpha nor its panel hides it.</summary>
	public bool isVisible { get { return m_bVisibleByAlpha && m_bVisibleByPanel && alpha > 0.001f; } }

	/// <summary>IColorable: sets only the alpha.</summary>
	public void SetColorAlpha(float fAlpha)
	{
		alpha = fAlpha;
	}

	public void UpdateVisibility(bool bVisibleByAlpha, bool bVisibleByPanel)
	{
		m_bVisibleByAlpha = bVisibleByAlpha;
		m_bVisibleByPanel = bVisibleByPanel;
	}

	/// <summary>The local position the widget had when it woke up.</summary>
	public Vector3 GetStartPosition()
	{
		if (!m_bHasStartPosition)
			KeepStartPosition();
		return m_vStartPosition;
	}

	/// <summary>Puts the widget on whole pixels.</summary>
	public virtual void MakePixelPerfect()
	{
		Vector3 vPosition = cachedTransform.localPosition;
		cachedTransform.localPosition = new Vector3(Mathf.Round(vPosition.x), Mathf.Round(vPosition.y), vPosition.z);
	}

	protected override void Awake()
	{
		base.Awake();
		KeepStartPosition();
	}

	public override void Update()
	{
		base.Update();
		mChanged = false;
	}

	private void KeepStartPosition()
	{
		m_vStartPosition = cachedTransform.localPosition;
		m_bHasStartPosition = true;
	}
}

/// <summary>
/// Base of the sprite-like widgets.
/// </summary>
public abstract class UIBasicSprite : UIWidget
{
}

/// <summary>
/// A widget that shows a sprite of an atlas by name.
/// </summary>
public class UISprite : UIBasicSprite
{
	private string m_sSpriteName = "";

	public string spriteName
	{
		get { return m_sSpriteName; }
		set
		{
			m_sSpriteName = value;
			mChanged = true;
		}
	}

	/// <summary>
	/// The maker's addition: fades the alpha from fFrom to fTo (as the mode says) over fDuration.
	/// </summary>
	public EZAnimation DoAlpha(EZAnimation.ANIM_MODE eMode, float fFrom, float fTo, EZAnimation.Interpolator pInterpolator, float fDuration)
	{
		return AnimateFloatValue.Do(this, EZAnimation.ANIM_TYPE.ClbFade, () => alpha, fValue => alpha = fValue,
			eMode, fFrom, fTo, pInterpolator, fDuration, 0f, null, null);
	}
}

/// <summary>
/// A widget that shows a texture.
/// </summary>
public class UITexture : UIBasicSprite
{
	/// <summary>Takes the texture's size.</summary>
	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		if (mainTexture != null)
		{
			width = mainTexture.width;
			height = mainTexture.height;
		}
	}
}

/// <summary>
/// A widget that shows text.
/// </summary>
public class UILabel : UIWidget
{
	/// <summary>The maker's addition: called by subclasses when a text set changed the label.</summary>
	public Action onChangeAction;

	private string m_sText = "";
	private int m_iFontSize = 16;
	private UIFont m_pBitmapFont;
	private Font m_pTrueTypeFont;

	/// <summary>The text (virtual: the maker's addition).</summary>
	public virtual string text
	{
		get { return m_sText; }
		set
		{
			if (m_sText == value)
				return;
			m_sText = value;
			mChanged = true;
		}
	}

	public int fontSize
	{
		get { return m_iFontSize; }
		set
		{
			m_iFontSize = value;
			mChanged = true;
		}
	}

	public UIFont bitmapFont
	{
		get { return m_pBitmapFont; }
		set
		{
			m_pBitmapFont = value;
			mChanged = true;
		}
	}

	public Font trueTypeFont
	{
		get { return m_pTrueTypeFont; }
		set
		{
			m_pTrueTypeFont = value;
			mChanged = true;
		}
	}
}
