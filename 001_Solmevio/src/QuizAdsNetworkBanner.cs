/*
 * UI frame for an ad network banner. The ad system fills the Banner* properties and calls
 * NotifyReady, NotifyError, ShowBanner and HideBanner. NotifyReady captures the properties as
 * AdData, and SetData chooses between the loading indicator, the content and the error state.
 * While content is shown, sprites in the current window whose names are listed in
 * m_vConflictSpriteNames are deactivated. They are restored on error or on close. Panel wake and
 * close events repeat the hiding, so windows opened later also lose their conflicting sprites.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using Solmevio.Localization;
using Solmevio.Trigger;
using Solmevio.Utils.Extensions;

public class QuizAdsNetworkBanner : UIFrame, IOktAdsNetworkBanner
{
	[UnityEngine.SerializeField] protected UITexture m_textureBanner;
	[UnityEngine.SerializeField] protected UIOktLabel m_labelBannerDescription;
	[UnityEngine.SerializeField] protected string[] m_vConflictSpriteNames;
	
	/// <summary>
	/// Widgets this banner deactivated and must reactivate; null means nothing is currently hidden.
	/// </summary>
	protected UIWidget[] m_vConflictedWidgets;
	protected AdData m_pData;
	

	
	// MonoBehaviour

	protected void Awake()
	{
		if(m_textureBanner != null)
		{
			LoadingUtility.InitSprite(this, m_textureBanner.cachedTransform);
		}
	}

	// UIFrame
	
	override protected void OnWake()
	{
		base.OnWake();
		Refresh();
		
		// Both subscriptions are removed together in OnClose through RemoveEvent(this).
		OktTriggerManager.AddEvent(TriggerManager.EVENT.OnPanelOnWake.ToString(), OnPanelOnWake);
		OktTriggerManager.AddEvent(TriggerManager.EVENT.OnPanelOnClose.ToString(), OnPanelOnClose);
	}
	
	override protected void OnClose()
	{
		base.OnClose();
		
		// restore modified sprites to original values
		SetConflictSpritesVisible(true);

		// TriggerManager
		OktTriggerManager.RemoveEvent(this);
		// Clearing the data makes the next opening start in the loading state until NotifyReady
		// arrives.
		m_pData = null;
	}

	// IOktAdsNetworkBanner

	public void HideBanner()
	{
		Close();
	}
	
	public void NotifyReady()
	{
		// A ready call made before the banner opens only keeps the data; OnWake refreshes from it.
		m_pData = CreateAdData();
		if(!IsOpen())
		{
			return; // Things might resolve slower if the banner is not shown yet (which is often the case, because the popup window is still being created).
		}
		Refresh();
	}

	public void ShowBanner()
	{
		Open();
	}
	
	public void NotifyError( string sError )
	{
		// The error data makes SetData restore the hidden sprites and hide the texture before the
		// frame closes.
		m_pData = CreateAdData();
		m_pData.m_bError = true;
		Refresh();
		Close();
	}

	public System.Collections.Hashtable BannerExtraParameters{ get; set; }
	public string BannerLink{ get; set; }
	public System.Action<bool> BannerShownCallback{ get; set; }
	public string BannerText{ get; set; }
	public UnityEngine.Texture BannerTexture{ get; set; }

	// UI

	public void OnClickBanner()
	{
		OktAudioList.Play("click-positive1");
		
		if(m_pData != null)
		{
			string sLink = m_pData.m_sLink;
			QuizUtility.OpenURL(sLink);
		}
	}

	// public

	public void Refresh()
	{
		SetData(GetData());
	}

	public void SetData(AdData pData)
	{
		bool bShowContent = false;
		bool bShowLoading = false;
		bool bNotifyError = false;
		bool bDescriptionUsed = false;
		// Three states: null data shows loading; error data shows nothing and restores sprites;
		// otherwise the texture and description are shown.
		if(pData != null)
		{
			if(pData.HasError())
			{
				bShowContent = false;
				bShowLoading = false;
				bNotifyError = true;
			}
			else
			{
				bShowContent = true;
				bShowLoading = false;
				if(m_textureBanner != null)
				{
					m_textureBanner.mainTexture = pData.m_pTexture;
				}
				if(m_labelBannerDescription != null)
				{
					m_labelBannerDescription.text = pData.m_sText;
					bDescriptionUsed = true;
				}
			}
		}
		else
		{
			bNotifyError = false;
			bShowContent = false;
			bShowLoading = true;
		}

		if(m_textureBanner != null)
		{
			m_textureBanner.gameObject.SetActive(bShowContent);
		}

		if(bNotifyError)
		{
			SetConflictSpritesVisible(true);
		}
		else if(m_vConflictedWidgets == null) // Only restore sprites, if sprite modification was not applied.
		{
			SetConflictSpritesVisible(false);
		}

		if(m_labelBannerDescription != null)
		{
			m_labelBannerDescription.gameObject.SetActive(bDescriptionUsed);
		}

		// The loading indicator is visible only while there is no data.
		LoadingUtility.SetVisible(this, bShowLoading);

		m_pData = pData;
	}

	public AdData GetData()
	{
		return m_pData;
	}
	
	protected AdData CreateAdData()
	{
		// Takes the Banner* values current at the time of the call; later property changes need
		// another NotifyReady or NotifyError to appear.
		return new AdData()
		{
			m_pExtraParameters = BannerExtraParameters,
			m_sLink = BannerLink,
			m_sPurpose = "hue", // odb-370
			m_sText = BannerText,
			m_pTexture = BannerTexture
		};
	}
	
	protected void SetConflictSpritesVisible(bool bVisible)
	{
		if(bVisible)
		{
			// Restore widgets to original activity state.
			if(m_vConflictedWidgets != null)
			{
				for(int i=0; i<m_vConflictedWidgets.Length; ++i)
				{
					m_vConflictedWidgets[i].gameObject.SetActive(true);
				}
			}
			m_vConflictedWidgets = null;
		}
		else if(m_vConflictSpriteNames != null && m_vConflictSpriteNames.Length > 0)
		{
			// Reset widgets to hide them.
			List<UIWidget> vWidgets = new List<UIWidget>();
			UIWindow pCurrentWindow = UIWindowManager.GetCurrentWindow();
			if(pCurrentWindow != null)
			{
				// GetComponentsInChildren without includeInactive skips sprites this banner has
				// already deactivated, so a repeat call finds only newly active conflicts.
				UISprite[] vSprites = pCurrentWindow.GetComponentsInChildren<UISprite>();
				for(int i=0; i<vSprites.Length; ++i)
				{
					UISprite pSprite = vSprites[i];
					string sSpriteName = pSprite.spriteName;
					bool bIsConflict = false;
					// Sprite names must match a listed name exactly.
					if(System.Array.IndexOf(m_vConflictSpriteNames, sSpriteName) != -1)
					{
						bIsConflict = true;
					}

					if(bIsConflict)
					{
						pSprite.gameObject.SetActive(false);
						vWidgets.Add(pSprite);
					}
				}
				
				// Do not overwrite a reference to the first set of widgets.
				// The second call should only append new widgets to the collection.
				if(m_vConflictedWidgets == null)
				{
					m_vConflictedWidgets = vWidgets.ToArray();
				}
				else
				{
					m_vConflictedWidgets = UtilityScript.Merge(new UIWidget[][]{m_vConflictedWidgets, vWidgets.ToArray()});
				}
			}
		}
	}
	
	
	
	// event handling

	protected void OnPanelOnWake(OktTriggerEvent pEvent)
	{
		// Only window wake events trigger a new scan; other panels are ignored.
		if(pEvent.HasParam<UIWindow>(0))
		{
			SetConflictSpritesVisible(false);
		}
	}

	protected void OnPanelOnClose(OktTriggerEvent pEvent)
	{
		if(pEvent.HasParam<UIWindow>(0))
		{
			SetConflictSpritesVisible(false);
		}
	}
	
	[DebuggerDisplay("{DebuggerDisplay}")]
	public new class AdData : QuizAdsNetworkPopup.AdData
	{
	}
}
