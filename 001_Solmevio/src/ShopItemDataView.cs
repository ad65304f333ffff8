/*
 * Displays one shop offer and runs its purchase. SetShopItemData shows either a coin amount or a
 * localized name. It also sets a price that depends on whether the offer is paid in-app or by a
 * rewarded ad, and sprite names for the dynamic views. A buy click goes to the store purchase or
 * to the ad system according to the currency. Every completion callback calls Refresh, which
 * re-applies the held data and so checks the buy button's availability again.
 */
using UnityEngine;
using Solmevio.AdSystem;
using Solmevio.AdSystem.Config;
using Solmevio.Spawnpool;
using Solmevio.Localization;

public class ShopItemDataView : Solmevio.Utils.AutoReferenceMonoBehaviour, IPoolObject
{
	/// <summary>
	/// Excluded from auto-referencing; SetSize resizes this widget.
	/// </summary>
	[SerializeField][Solmevio.Utils.IgnoreAutoReference]
	protected UIWidget		m_pContent			= null;

	[SerializeField] protected UIWidget		m_pAmountContainer	= null;
	[SerializeField] protected UILabel		m_labelName			= null;
	[SerializeField] protected UILabel		m_labelAmount		= null;
	[SerializeField] protected UILabel		m_labelPrice		= null;
	[SerializeField] protected UIButton		m_buttonBuy			= null;
	[SerializeField] protected UIOktSprite[]	m_vDynamicViews	= null;

	// Data.
	protected ShopItemData			m_pShopItemData			= null;

	//-----------------------------------------------------
	public void Refresh()
	{
		//Re-applying the current data.
		SetShopItemData(m_pShopItemData);
	}

	//-----------------------------------------------------
	public void SetShopItemData(ShopItemData pData)
	{
		m_pShopItemData	= pData;
		if (pData != null)
		{
			// Determining the type of payment and meta-game content for visual differences.
			ITEM_TYPE	eViewType	= pData.GetItemType();

			SHOP_ITEM_CURRENCY	eViewCurrency	= pData.GetItemCurrency();

			// Enabled first so that, for ad offers, ValidateAd below can still switch it off; with
			// null data it is disabled instead.
			SetButtonBuyEnabled(true);

			//---------------------------------------------
			// Coins
			if ( eViewType == ITEM_TYPE.Coin)
			{
				// Showing Amount
				if( m_labelAmount != null)
				{
					int	iAmount	= 0;
					// For ad offers, the amount shown is the reward value the ad system reports
					// for the event named by the item's data; it stays 0 when that event is not
					// rewardable.
					if(eViewCurrency == SHOP_ITEM_CURRENCY.ADS)
					{
						// Trying to get the reward amount.
						string	sEventName	= pData.GetData();
						RewardInfo	pReward	= null;
						if ( OktDirect.AdSystem.IsEventRewardable(sEventName, out pReward) == true)
						{
							iAmount	= pReward.Value;
						}
					}
					else
					{
						iAmount	= pData.GetQuantity();
					}

					m_labelAmount.text	= UtilityScript.ThousandFormat(iAmount);
				}
			}
			else
			{
				// Showing Name
				if(m_labelName != null)
				{
					string	sShopOfferLokaki	= Lokaki.GetText( pData.GetLokaki());
					m_labelName.text			= sShopOfferLokaki;
				}
			}

			// Coin offers show the amount container and hide the name, and all other types do the
			// reverse.
			if ( eViewType != ITEM_TYPE.Coin)
			{
				if(m_pAmountContainer != null)
				{
					m_pAmountContainer.gameObject.SetActive(false);
				}
				if(m_labelName != null)
				{
					m_labelName.gameObject.SetActive(true);
				}
			}
			else
			{
				if(m_pAmountContainer != null)
				{
					m_pAmountContainer.gameObject.SetActive(true);
				}
				if(m_labelName != null)
				{
					m_labelName.gameObject.SetActive(false);
				}
			}

			if ( m_labelPrice != null)
			{
				// Currencies other than IAP and ADS leave the price empty.
				string	sPrice	= string.Empty;
				if(eViewCurrency == SHOP_ITEM_CURRENCY.IAP)
				{
					sPrice	= pData.GetFormatedPrice();
				}
				else if(eViewCurrency == SHOP_ITEM_CURRENCY.ADS)
				{
					// The ad availability check runs here inside the price block, so it happens
					// only when a price label is assigned.
					sPrice	= Lokaki.GetText( 537);

					// Adjusting the visuals for the Ad-type Item.
					this.ValidateAd();
				}

				m_labelPrice.text	= sPrice;
			}


			//---------------------------------------------
			// Dynamic Visual Views.
			for ( int i = 0; i < m_vDynamicViews.Length; ++i)
			{
				// Sprite i takes its name from the item's view data at index i; index 0 is the
				// icon and is resized to its pixel size. The array must be assigned, because it is
				// read without a null check.
				UISprite	pView	= m_vDynamicViews[i];
				if(pView != null)
				{
					pView.spriteName	= pData.GetViewData(i);
					if(i == 0)	// Icon
					{
						pView.MakePixelPerfect();
					}
				}
			}
		}
		else
		{
			SetButtonBuyEnabled( false);
		}
	}

	//-----------------------------------------------------
	public void SetSize( Vector2 vSize)
	{
		if( m_pContent != null)
		{
			// Non-positive components leave that dimension unchanged, and others are rounded:
			// 120.6 becomes 121.
			if( vSize.x > 0)
			{
				m_pContent.width	= Mathf.RoundToInt(vSize.x);
			}
			if( vSize.y > 0)
			{
				m_pContent.height	= Mathf.RoundToInt(vSize.y);
			}

			// Every script on this object or its children that has an UpdateAnchors method is
			// asked to re-anchor to the new size.
			BroadcastMessage("UpdateAnchors");
		}
	}

	//-----------------------------------------------------
	protected void ValidateAd()
	{
		if(m_pShopItemData != null)
		{
			string	sAdService		= m_pShopItemData.GetData();
			bool	bEnableShopItem	= false;

			// The buy button is enabled only while the ad system can show this item's event.
			if(OktDirect.AdSystem.CanShowEvent(sAdService) == true)
			{
				bEnableShopItem	= true;
			}

			SetButtonBuyEnabled(bEnableShopItem);
		}
	}

	//-----------------------------------------------------
	public void SetButtonBuyEnabled( bool bEnabled)
	{
		if(m_buttonBuy != null)
		{
			m_buttonBuy.isEnabled	= bEnabled;
		}
	}

	//-----------------------------------------------------
	public void OnClickBuy()
	{
		// The sound plays on every click; currencies other than ADS and IAP trigger nothing more.
		OktAudioList.Play( "button-buy");

		if(m_pShopItemData != null)
		{
			SHOP_ITEM_CURRENCY	eCurrency	= m_pShopItemData.GetItemCurrency();
			if(eCurrency == SHOP_ITEM_CURRENCY.ADS)
			{
				DoBuyAds();
			}
			else if(eCurrency == SHOP_ITEM_CURRENCY.IAP)
			{
				DoBuyIAP();
			}
		}
	}

	//-----------------------------------------------------
	protected void DoBuyIAP()
	{
		// Avoiding shop-purchases during Tutorial Runtime.
		if(Tutorial.IsRunning() == true)
		{
			return;
		}

		// When offline, a no-connection popup is shown instead of a purchase.
		if( GameManager.GetInstance().IsOnline() == true)
		{
			if(ShopManager.GetInstance() != null)
			{
				// The item is registered with the shop manager before one unit is requested from
				// the store; success, failure and cancel each end in OnBuyFinish.
				ShopManager.GetInstance().SetCurrentPurchaseData(m_pShopItemData);
				ShopManager.GetInstance().StartStorePurchase(m_pShopItemData.GetName(), 1, OnBuyItemComplete, OnBuyFailed, OnBuyCancel);
			}
			else
			{
				Debug.LogWarning("No Shopmanager available!");
			}
		}
		else
		{
			// Showing a Popup, telling the player that there's currently no connection available.
			GenericPopup	pPopup	= QuizUtility.GetNoConnectionPopup();
			pPopup.Show();
		}
	}

	//-----------------------------------------------------
	protected void OnBuyItemComplete( string sMsg)
	{
		this.OnBuyFinish();
	}

	//-----------------------------------------------------
	protected void OnBuyFailed(string sMsg)
	{
		// Informing the player that the purchase failed.
		GenericPopup	pPopup	= GenericPopup.SpawnConfirm(Lokaki.GetText(187), Lokaki.GetText(218));

		this.OnBuyFinish();
	}

	//-----------------------------------------------------
	protected void OnBuyCancel(string sMsg)
	{
		// Informing the player that the purchase was cancelled.
		GenericPopup	pPopup	= GenericPopup.SpawnConfirm(Lokaki.GetText(187), Lokaki.GetText(217));

		this.OnBuyFinish();
	}

	//-----------------------------------------------------
	protected void OnBuyFinish( )
	{
		this.Refresh();
	}

	//-----------------------------------------------------
	public void DoBuyAds()
	{
		// Reads the data without a null check; OnClickBuy calls it only when data is held.
		string sAdService = m_pShopItemData.GetData();
		OktDirect.AdSystem.ShowRewardAd(sAdService, this.OnWatchAd);
	}

	//-----------------------------------------------------
	protected void OnWatchAd(string sServiceName, OktAdSystem.AdResult arg1, RewardInfo arg2)
	{
		// Refreshes whatever the ad result was, so the button again reflects whether another ad
		// can be shown.
		this.Refresh();
	}



	//--------------------------------------------------------------
	public virtual void OnSpawn()
	{
	}

	//--------------------------------------------------------------
	public virtual void OnDespawn()
	{
	}

	//--------------------------------------------------------------
	public virtual void OnDespawnIn(float fTime)
	{
	}

	//--------------------------------------------------------------
	public Solmevio.Spawnpool.IPool PoolOwner { get; set; }

	//--------------------------------------------------------------
	public void Despawn()
	{
		// Returns the object to its owning pool if one is set, otherwise destroys it.
		if (this.PoolOwner != null)
		{
			this.PoolOwner.Despawn(this.gameObject);
		}
		else
		{
			GameObject.Destroy(this.gameObject);
		}
	}
}
