/*
 * Full-screen ad popup driven by the ad system. The system sets the Ad* properties, NotifyReady or
 * NotifyError build AdData and refresh the view, and ShowPopup and ClosePopup open and close it.
 * SetData shows one of three containers (loading, success, error), and when data exists it
 * switches under a fading foreground. The outcome is kept in m_eAdResult and handed to
 * AdFinishedCallback in OnSleep. Reward ads are closed through DoAction, which grants the gift
 * first. A stopwatch started on each wake controls when a background click may close the popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using Solmevio.AdSystem;
using Solmevio.Localization;
using Solmevio.Patterns;
using Solmevio.Utils;
using Solmevio.Utils.Extensions;

public class QuizAdsNetworkPopup : QuizBasePopup, IOktAdsNetworkAdPopup
{
	[UnityEngine.Tooltip("(seconds) after this amount of time, clicking anywhere will close the popup")]
	[UnityEngine.Range(0, 5)]
	[UnityEngine.SerializeField] protected float m_fAllowCloseAfter;
	
	[UnityEngine.Header("Containers:")]
	[UnityEngine.SerializeField] protected UIOktSpriteScrollForeground m_pForeground;
	[UnityEngine.Tooltip("0: Loading, 1: Success, 2: Error")]
	[UnityEngine.SerializeField] protected UIWidget[] m_vContainer;
	[UnityEngine.Header("Success Data")]
	[UnityEngine.SerializeField] protected UITexture m_textureBanner;
	[UnityEngine.SerializeField] protected UIOktLabel m_labelDescription;
	[UnityEngine.SerializeField] protected UIOktLabel m_labelRewardAction;
	[UnityEngine.SerializeField] protected RewardItemView m_pRewardItemView;
	
	protected AdData m_pData;
	protected OktAdSystem.AdResult m_eAdResult;
	protected OktStopwatch m_pTimer;
	
	

	
	// MonoBehaviour

	protected override void Awake()
	{
		base.Awake();

		// Created once here; OnWake resets and restarts it on each opening.
		m_pTimer = new OktStopwatch(true);
		
		if(m_vContainer.Length > 0 && m_vContainer[0] != null)
		{
			// Reset sprite to ensure that the sprite animation begins from the first frame while sitting idle.
			UnityEngine.Transform pContainer = m_vContainer[0].cachedTransform;
			UISpriteAnimation pSprite = LoadingUtility.InitSprite(this, pContainer);
			LoadingUtility.SetVisible(this, true);
			if(pSprite != null)
			{
				// Moving the loading animation under container 0 makes it appear and disappear
				// with the loading container.
				pSprite.transform.parent = pContainer;
			}
		}
	}
	
	protected override void OnWake()
	{
		base.OnWake();
		m_eAdResult = OktAdSystem.AdResult.DIDNT_WATCH; // Initial result in a case that the popup will just be closed (e.g. clicking anywhere while loading). Shows loading indicator.
		Refresh();
		m_pTimer.Reset();
		m_pTimer.Start();
	}
	
	protected override void AfterWake()
	{
		base.AfterWake();
	}
	
	protected override void OnClose()
	{
		base.OnClose();
	}
	
	protected override void OnSleep()
	{
		base.OnSleep();

		// AdFinishedCallback
		if(AdFinishedCallback != null)
		{
			// Closing while still loading has no data, so the DIDNT_WATCH set in OnWake is what
			// gets reported.
			OktAdSystem.AdResult eAdResult = m_eAdResult;
			
			// If there was an error generating the popup, report the failure.
			if(m_pData != null && m_pData.HasError())
			{
				eAdResult = OktAdSystem.AdResult.FAILED;
			}
			
			AdFinishedCallback(eAdResult);
		}
		
		// Cleared so the next opening starts in the loading state.
		m_pData = null;
	}
	
	protected override void OnInputBack()
	{
		bool bUse = true;
		
		// Prevent closing while loading, see OnClickBackground.
		if(m_pData != null && !m_pData.HasError() && m_pData.m_sPurpose == "Reward")
		{
			// On a ready reward ad, back grants the reward and closes through DoAction instead of
			// the plain back handling.
			DoAction();
			bUse = false;
		}

		if(bUse)
		{
			base.OnInputBack();
		}
	}
	
	// IOktAdsNetworkAdPopup

	public void ClosePopup()
	{
		Close();
	}
	
	public void NotifyReady()
	{
		m_pData = CreateAdData();
		Refresh();
	}

	public void ShowPopup()
	{
		Open();
	}

	public void NotifyError( string sError )
	{
		m_pData = CreateAdData();
		m_pData.m_bError = true;
		Refresh();
	}
	
	public System.Collections.Hashtable AdExtraParameters{ get; set; }
	public Action<OktAdSystem.AdResult> AdFinishedCallback{ get; set; }
	public string AdLink{ get; set; }
	public string AdPurpose{ get; set; }
	public string AdText{ get; set; }
	public UnityEngine.Texture AdTexture{ get; set; }
	
	// UI

	public void OnClickBackground()
	{
		// With m_fAllowCloseAfter at 2, a click at 1.5 s is ignored and a click at 2.5 s closes
		// the popup, except on a ready reward ad.
		if(m_pTimer.GetTimePast() >= m_fAllowCloseAfter)
		{
			if(m_pData != null && !m_pData.HasError())
			{
                if(m_pData.m_sPurpose == "Reward")
                {
                    // Force to collect reward before closing, because player might believe the ad disappeared causing a lower reward.
                }
                else
                {
                    OnClickClose();
                }
            }
            else
            {
                OnClickClose();
            }            
        }
    }
    
	public void OnClickBanner()
	{
		OktAudioList.Play("click-positive1");

		if(m_pData != null)
		{
			string sLink = m_pData.m_sLink;
			QuizUtility.OpenURL(sLink);
		}
	}

	public void OnClickAction()
	{
		OktAudioList.Play("reward-collect");

		DoAction();
	}

	
	
	// public
	
	public void Refresh()
	{
		SetData(GetData());
	}

	public void SetData(AdData pData)
	{
		// Index 0 is the loading container, and with null data there is no fade, so loading
		// appears at once.
		int iVisibleIndex = 0;
		bool bAnimate = false;
		if(pData != null)
		{
			bAnimate = true;
			if(pData.HasError())
			{
				iVisibleIndex = 2;
			}
			else
			{
				iVisibleIndex = 1;

				if(m_textureBanner != null)
				{
					m_textureBanner.mainTexture = pData.m_pTexture;
				}
				
				if(m_labelDescription != null)
				{
					m_labelDescription.text = pData.m_sText;
				}
				
				if(m_pRewardItemView != null)
				{
					IRewardItem pItem = pData.GetRewardItem();
					if(pItem != null)
					{
						m_pRewardItemView.SetRewardItem(pItem);
						m_pRewardItemView.SetVisible(true);
					}
					else
					{
						m_pRewardItemView.SetVisible(false);
					}
				}
				
				if(m_labelRewardAction != null)
				{
					string sText;
					// The purpose string chooses the action button text; only "Reward" and
					// "Cross-Promotion" get their own text.
					if(pData.m_sPurpose == "Reward")
					{
						sText = Lokaki.GetText(581); // ODB-629
					}
					else if(pData.m_sPurpose == "Cross-Promotion")
					{
						sText = Lokaki.GetText(537); // ODB-629
					}
					else
					{
						// Doesn't matter, because it is not visible.
						sText = Lokaki.GetText(581); // ODB-629
					}
					m_labelRewardAction.text = sText;
				}
			}
		}

		// The data is stored before the containers switch, so handlers reading m_pData during the
		// fade already see the new state.
		m_pData = pData;
		SetContentVisible(iVisibleIndex, bAnimate);
	}
	
	public AdData GetData()
	{
		return m_pData;
	}
	
	protected AdData CreateAdData()
	{
		return new AdData()
		{
			m_pExtraParameters = AdExtraParameters,
			m_sLink = AdLink,
			m_sPurpose = AdPurpose,
			m_sText = AdText,
			m_pTexture = AdTexture
		};
	}
	
	protected void SetContentVisible(int iIndex, bool bAnimate)
	{
		if(!UnityEngine.Application.isPlaying)
		{
			bAnimate = false; // Animating is forbidden, when not playing due to heavy use of routines in OnClickFoo functions.
		}
		
		// Fading needs a foreground to be assigned; without one the containers switch at once.
		if(bAnimate && m_pForeground != null)
		{
			StartCoroutine(_SetContentVisible(iIndex));
		}
		else
		{
			// Sets sprite to the index image to get a corresponding frame.
			for(int i=0; i<m_vContainer.Length; ++i)
			{
				// Only the container at iIndex stays active, so an index outside 0 to 2 hides them
				// all.
				bool bActive = (i == iIndex);
				UIWidget pContainer = m_vContainer[i];
				if(pContainer != null)
				{
					pContainer.gameObject.SetActive(bActive);
				}
			}
		}
	}
	
	/// <summary>
	/// Fades the foreground in, waits its fade duration, swaps containers while they are covered,
	/// then fades out. The inner call passes false so it does not start this coroutine again.
	/// </summary>
	protected IEnumerator _SetContentVisible(int iIndex)
	{
		m_pForeground.SetVisible(true, true);
		yield return new UnityEngine.WaitForSeconds(m_pForeground.GetFadeDuration());
		
		SetContentVisible(iIndex, false);
		m_pForeground.SetVisible(false, true);
	}
	
	protected void DoAction()
	{
		// Any letter case of "reward" is accepted here. For other purposes nothing happens and the
		// popup stays open.
		if(m_pData != null && m_pData.m_sPurpose.ToLower() == "reward")
		{
			GiftData pGift = m_pData.GetRewardItem();
			// A failing grant is logged and reported as a failed ad; the popup closes either way.
			try
			{
                SingletonClass<PlayerDataManager>.GetInstance().GiveGift(pGift);
				m_eAdResult = OktAdSystem.AdResult.WATCHED_COMPLETELLY;
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError(e.Message);
				m_eAdResult = OktAdSystem.AdResult.FAILED;
            }
			Close();
		}
	}

	[DebuggerDisplay("{DebuggerDisplay}")]
	public class AdData
	{
		public System.Collections.Hashtable m_pExtraParameters;
		public string m_sLink;
		public string m_sPurpose;
		public string m_sText;
		public UnityEngine.Texture m_pTexture;
		public bool m_bError;
		
		public bool HasError()
		{
			return m_bError;
		}
		
		/// <summary>
		/// Returns null when there are no extra parameters. Otherwise it adds "silent" = 1 to the
		/// shared hashtable if the key is missing, then builds the gift from that table.
		/// </summary>
		public GiftData GetRewardItem()
		{
			GiftData pGift = null;
			if(m_pExtraParameters != null)
			{
				pGift = new GiftData();
				if(!m_pExtraParameters.ContainsKey("silent"))
				{
					m_pExtraParameters["silent"] = 1;
				}
				pGift.FromHashtable(m_pExtraParameters);
			}
			return pGift;
		}
		
		public string DebuggerDisplay
		{
			// Text shown for this object in the debugger, for example AdData "Win coins" (Reward).
			get { return string.Format("AdData \"{0}\" ({1})", m_sText, m_sPurpose); }
		}
	}
}
