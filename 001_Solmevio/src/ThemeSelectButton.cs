/*
 * Pooled theme button that shows a theme's texture and data view inside a sized background. The
 * pool calls OnSpawn, which refreshes the texture and background and re-anchors every child
 * widget. Callers then fill it with SetThemeData and SetTexture, size it with SetSize and style it
 * with SetBgStyle.
 */
using UnityEngine;
using Solmevio.Spawnpool;

public class ThemeSelectButton : Solmevio.Utils.AutoReferenceMonoBehaviour, IPoolObject
{
	const string STYLE_NAME = "ButtonTheme";

	[SerializeField]
	private UITexture m_spriteDynamicTexture;

	[SerializeField]
	private UIButton m_buttonSelect;

	[SerializeField]
	private UIWidget m_pBackground;

	[SerializeField]
	protected ThemeDataView m_pThemeDataView;

	private bool m_bIsSelected;

	public IPool PoolOwner
	{
		get;
		set;
	}

	public int GridIndex
	{
		get;
		set;
	}

	public string ThemeName
	{
		get;
		set;
	}

	/// <summary>
	/// The name of the assigned texture, or empty when no UITexture is set.
	/// </summary>
	public string ImageName
	{
		get
		{
			if (m_spriteDynamicTexture != null)
			{
				return m_spriteDynamicTexture.mainTexture.name;
			}
			return string.Empty;
		}
	}

	public bool IsSelected
	{
		get
		{
			return m_bIsSelected;
		}
	}

	public void OnSpawn()
	{
		// update it because UIFollowTarget in the same scene will not update the position into NGUI
		m_spriteDynamicTexture.Update();
		m_pBackground.Update();

		UIWidget[] vUIWidgets = GetComponentsInChildren<UIWidget>();
		for(int i = 0; i < vUIWidgets.Length; ++i)
		{
			vUIWidgets[i].ResetAndUpdateAnchors();
		}
	}

	public void OnDespawn()
	{

	}

	public void OnDespawnIn(float fTime)
	{

	}

	void Awake()
	{
		SetSelected(false);
	}

	public void SetButtonEnabled(bool bEnabled)
	{
		// Every UIOktButton on this object, not on its children, is switched.
		UIOktButton[] vRenrenorButton = GetComponents<UIOktButton>();
		for(int button = 0; button < vRenrenorButton.Length; ++button)
		{
			vRenrenorButton[button].isEnabled = bEnabled;
		}
	}

	[System.Obsolete("Not being used anymore, new references")]
	public void SetSelected(bool bSelected)
	{

	}

	public void SetThemeData(ThemeData pThemeData)
	{
		// The name view is reactivated each time data is set, undoing an earlier
		// SetNameVisible(false).
		SetNameVisible(true);

		if(m_pThemeDataView != null)
		{
			m_pThemeDataView.SetThemeData(pThemeData);
		}
	}

	public void SetTexture(Texture2D pTex)
	{
		if(m_spriteDynamicTexture != null)
		{
			m_spriteDynamicTexture.mainTexture = pTex;
		}
		else
		{
			Debug.LogError("UITexture not set for this object");
		}
	}

	public void BringForward()
	{
		NGUITools.BringForward(this.gameObject);
		
		NGUITools.BringForward(m_spriteDynamicTexture.gameObject);
	}

	public void SetSize(Vector2 vNewSize)
	{
		// The size is rounded to whole pixels, e.g. 120.6 by 80.4 becomes 121 by 80, and the
		// anchors are reset so dependents follow the new size.
		m_pBackground.width = Mathf.RoundToInt(vNewSize.x);
		m_pBackground.height = Mathf.RoundToInt(vNewSize.y);
		m_pBackground.ResetAndUpdateAnchors();

		// Every child widget is updated and re-anchored after the background has been resized.
		UIWidget[] vWidgets = GetComponentsInChildren<UIWidget>();
		for(int iWidget = 0; iWidget < vWidgets.Length; ++iWidget)
		{
			vWidgets[iWidget].Update();
			vWidgets[iWidget].ResetAndUpdateAnchors();
		}
	}

	public bool IsVisible()
	{
		// Reads the UIWidget on this object only; with none present, the button counts as not
		// visible.
		if( GetComponent<UIWidget>() != null )
		{
			return GetComponent<UIWidget>().isVisible;
		}
		
		return false;
	}

	public void SetBgStyle(string sTyle, int iIndex = 0)
	{
		UIOktSprite[] m_vButtonSprites = m_pBackground.GetComponentsInChildren<UIOktSprite>();
		for(int i = 0; i < m_vButtonSprites.Length ; ++i)
		{
			// Background sprites take the requested style index, while the buttons on this object
			// are always set to index 0.
			m_vButtonSprites[i].SetStyle(sTyle);
			m_vButtonSprites[i].ApplyStyleIndex(iIndex);
		}
		
		UIOktButton[] m_vUIButtons = GetComponents<UIOktButton>();
		for(int b = 0; b < m_vUIButtons.Length ; ++b)
		{
			m_vUIButtons[b].SetStyle(sTyle);
			m_vUIButtons[b].ApplyStyleIndex(0);
		}
	}

	public void SetNameVisible(bool bVisible)
	{
		if(m_pThemeDataView != null)
		{
			m_pThemeDataView.gameObject.SetActive(bVisible);
		}
	}
}
