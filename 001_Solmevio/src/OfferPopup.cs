/*
 * Popup that presents one offer. Prepare picks the offer, enables it, starts the banner download
 * and queues the opening. Open reports the view to the web service, counts it against the offer's
 * limits and fills in the price. The buy button starts a store purchase, and a successful purchase
 * finishes the offer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Solmevio.Localization;
using Solmevio.Patterns;
using Solmevio.Store;
using Solmevio.Utils;
using Solmevio.Web;
using UnityEngine;

public class OfferPopup : QuizBasePopup
{
	[SerializeField]
	protected UITexture m_textureOfferBanner;

	[SerializeField]
	protected UISpriteAnimation m_pLoadingAnimation;

	[SerializeField]
	protected UILabel m_labelPrice;

	// Trigger where this offer was created
	protected OfferTriggerDefs m_eTrigger;

	protected OfferItemData m_pOfferData;

	public void Prepare(OfferTriggerDefs eTrigger, OfferItemData pOfferData)
	{
		m_pOfferData = pOfferData;
		if( m_pOfferData == null )
		{
			// A null argument falls back to the main offer from OffersManager; if that is null
			// too, nothing is prepared.
			m_pOfferData = OffersManager.GetInstance().GetMainOffer();
		}

		if( m_pOfferData != null )
		{
			m_pOfferData.SetEnabled( true, true );
			m_eTrigger = eTrigger;

	        LoadBanner();

			// Try open automatically
			if( ! IsOpen() )
			{
				Queue( OnQueuFinish, 0 );
			}
		}
	}

	protected override void DoShowAnimation ()
	{
		DoShowAnimationPattern1();
	}

	protected override void DoHideAnimation ()
	{
		DoHideAnimationPattern1();
	}

	public string GetBannerURL()
	{
		string bannerURL = m_pOfferData.GetBannerURL();
		Lokaki.LANGUAGES language = Lokaki.GetUsingLanguage();
		// Both the "%language%" and "<language>" placeholders are replaced with the name of the
		// current language enum value.
		bannerURL = bannerURL.Replace("%language%", language.ToString()).Replace("<language>", language.ToString());

		return bannerURL;
	}

	// Load texture
	void LoadBanner()
	{
		// Clearing the texture first means the previous banner is not shown while the new one
		// downloads.
		m_textureOfferBanner.mainTexture = null;
        UtilityWWW.AddToList( new ImageToDownload(m_textureOfferBanner.gameObject, GetBannerURL()) );
	}

	public int GetOfferId()
	{
		if( m_pOfferData != null )
		{
			return m_pOfferData.GetId();
		}

		return 0;
	}
	
	// Called from ImageToDownload.cs
	protected void OnBannerDownloaded()
	{
		Loading.CloseLoading();
	}

	private void OnQueuFinish( UIPopup popup )
	{
		Open();
	}

	public override void Open()
	{
		base.Open();

		// Call calback to webserver
		GameWebService.GetInstance().CallProcessOfferView( m_pOfferData.GetId() );

		// Only an open caused by a trigger counts against the frequency limits. Clearing the
		// trigger afterwards stops a later reopen of this popup from counting again.
		if(m_eTrigger != OfferTriggerDefs.None )
		{
			m_pOfferData.UpdateOfferOpen(m_eTrigger);
		}

		m_eTrigger = OfferTriggerDefs.None;

		OktStoreProduct product = ShopManager.GetInstance().GetProductByName(m_pOfferData.GetData());

		if( product != null )
		{
			m_labelPrice.text = product.FormattedPrice;
			Debug.Log("Price: " + product.FormattedPrice );
		}
		else
		{
			Debug.LogError("PRODUCT identifier["+ m_pOfferData.GetData() +"] Does not exists!" );
		}

		// The ribbon starts hidden here, and OnShow turns it on when the offer asks for it.
		SetChances( false );
	}

	protected override void OnShow (EZAnimation anim)
	{
		base.OnShow(anim);
		if( m_pOfferData.ShouldShowChancesRibbon() )
		{
			SetChances( true );
		}
	}

	public void SetChances( bool bEnabled )
	{
	}

	public void OnClickBuy()
	{
		OktStoreProduct product = ShopManager.GetInstance().GetProductByName(m_pOfferData.GetData());
		
		// Nothing happens when the shop does not know the offer's product name.
		if( product != null )
		{
			ShopManager.GetInstance().StartStorePurchase(product.Name, 1,
				OnCompletePurchase,
				OnPurchaseFailed);
		}

	}

	public void OnCompletePurchase( string sData )
	{
		// A completed purchase finishes the offer, which deactivates it and has OffersManager
		// disable it.
		m_pOfferData.OnTimeFinish();
		Close();
	}

	//OnBuyFailed
	private void OnPurchaseFailed( string sMsg )
	{
		Debug.Log( "OnBuyFailed:" + sMsg );

		this.CloseAndDoSomething( ()=>
		{
			GenericPopup vPopup = GenericPopup.Spawn();
			string msg = Lokaki.GetText(218);
			vPopup.ShowConfirm(string.Empty, msg, null);
		});
	}
}
