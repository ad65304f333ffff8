/*
 * Stops play when the player is out of energy and offers a refill purchase through the store or a
 * request to friends through Facebook. On wake it fills the player view and switches between
 * online and offline layouts, loading the store price only when online and in-app shopping is
 * available. From AfterWake until OnSleep a timer object exists; while it does, Update closes the
 * popup as soon as the player data reports energy again. A successful purchase also closes the
 * popup, and a failed one opens a generic message.
 */
using UnityEngine;
using System;
using Solmevio;
using Solmevio.Store;
using Solmevio.Types;
using Solmevio.Patterns;
using Solmevio.UI;
using Solmevio.Localization;
using Solmevio.Analytics;

/**
  @details NoEnergyPopup
 */
public class NoEnergyPopup : QuizBasePopup
{
    #region vars
    [SerializeField]
    protected PlayerDataView m_pPlayerDataView = null;
    [SerializeField]
    protected UIOktButton m_buttonEnergyRefill;
    [SerializeField]
    protected UIOktButton m_buttonEnergyAsk;
    [SerializeField]
    protected UIOktLabel m_labelEnergyRefillPrice = null;
    [SerializeField]
    protected UIOktLabel m_labelDescription = null;

    /// <summary>
    /// Created in AfterWake and dropped in OnSleep. Update uses its presence as the signal that the
    /// popup is live and may close itself.
    /// </summary>
    protected ClbTimingChecker m_pTimer = null;
    #endregion
    #region Main
    protected override void Update()
    {
        base.Update();

        // The conditions are checked in this order so the player data is read only when the view
        // exists and holds data.
        if (this.m_pTimer != null                     &&
            this.m_pPlayerDataView != null            &&
            this.m_pPlayerDataView.GetPlayerData()!=null  &&
            this.m_pPlayerDataView.GetPlayerData().HasEnergy())
        {
            // close when player has gained some energy from background process
            Close();
        }
    }

    protected override void OnWake()
    {
        base.OnWake();

        InitValues();
    }

    protected override void AfterWake()
    {
        base.AfterWake();

        this.m_pTimer = new ClbTimingChecker(30);
        this.m_pTimer.SetDelayRate(1.0f);
    }

    protected override void OnClose()
    {
        base.OnClose();
    }

    protected override void OnSleep()
    {
        base.OnSleep();

        this.m_pTimer = null;
    }
    #endregion

    #region animations
    protected override void DoShowAnimation()
    {
        DoShowAnimationPattern1();
    }

    protected override void DoHideAnimation()
    {
        DoHideAnimationPattern1();
    }
    #endregion
    #region mine
    /// <summary>
    /// Resolves the refill price in three steps: the IAP refill shop entry, then the store manager,
    /// then the store product by the entry's name. Any missing step logs a warning naming it and
    /// falls through to the shared failure path. Success writes the formatted price and returns
    /// true.
    /// </summary>
    protected bool LoadIapPrice()
    {
        ShopItemData pShopItemData = GameDataReaderUtility.GetShopItemData(ITEM_TYPE.EnergyRefill, SHOP_ITEM_CURRENCY.IAP);
        if (pShopItemData != null)
        {
            OktStoreManager pRenrenorStoreManager = OktDirect.Store;
            if (pRenrenorStoreManager != null)
            {
                OktStoreProduct pItem = pRenrenorStoreManager.GetProductByName(pShopItemData.GetName());
                if (pItem != null)
                {
                    SetIapInfo(pItem.GetFormattedPrice());
                    return true;
                }
                else
                {
                    UnityEngine.Debug.LogWarning("could not load the iap info: " + pShopItemData.GetName());
                }
            }
            else
            {
                UnityEngine.Debug.LogWarning("Storage Manager is null");
            }            
        }
        else
        {
            UnityEngine.Debug.LogWarning("could not load the refill iap name. Not found any shop entry of type EnergyRefill");
        }

        // something went wrong, lets just toggle how the iap button is displayed
        if (this.m_buttonEnergyRefill != null)
        {
            // On failure the price label is cleared and the refill button is shown disabled and
            // made non-interactive, but only when the button is assigned.
            SetIapInfo(String.Empty);
            this.m_buttonEnergyRefill.SetState(UIButtonColor.State.Disabled, true);
            this.m_buttonEnergyRefill.isEnabled = false;
        }
        return false;
    }

    public void InitValues()
    {
        // set player data
        if (PlayerDataManager.GetData() != null)
        {
            SetPlayerData(PlayerDataManager.GetData());
        }

        // set depending on state
        if (SingletonComponent<GameManager>.GetInstance().IsOnline() == true)
        {
            // SetOnlineView runs before LoadIapPrice, so the price text it writes is then replaced
            // by the store price or cleared.
            SetOnlineView(true);

            if (QuizUtility.HasShoppingIAP() == true)
            {
                LoadIapPrice();
            }
        }
        else
        {
            SetOnlineView(false);
        }
    }

    public void SetPlayerData(PlayerData pPlayerData)
    {
        if (this.m_pPlayerDataView != null)
        {
            this.m_pPlayerDataView.SetData(pPlayerData);
        }
    }
    public void SetOnlineView(bool bOnline)
    {
        // Online, both the ask and refill buttons are shown; offline, both are hidden. The
        // description switches between texts 152 and 154.
        if (this.m_buttonEnergyAsk != null)
        {
            this.m_buttonEnergyAsk.gameObject.SetActive(bOnline);


            if (bOnline == true)
            {
                this.m_labelEnergyRefillPrice.text = "(WIP) R$ 4.99";
            }
        }

        if (this.m_buttonEnergyRefill != null)
        {
            this.m_buttonEnergyRefill.gameObject.SetActive(bOnline);
        }

        if (this.m_labelDescription != null)
        {
            if (bOnline == true)
            {
                this.m_labelDescription.text = Lokaki.GetText(152);
            }
            else
            {
                this.m_labelDescription.text = Lokaki.GetText(154);
            }
        }
    }

    public void SetIapInfo(string sFormatedPrice)
    {
        if (this.m_labelEnergyRefillPrice != null)
        {
            this.m_labelEnergyRefillPrice.text = sFormatedPrice;
        }
    }

    public void OnClickBuy()
    {
        OktAudioList.Play("click-positive1", 0.0f);

        // buy stuff
        ShopItemData pShopItemData = GameDataReaderUtility.GetShopItemData(ITEM_TYPE.EnergyRefill, SHOP_ITEM_CURRENCY.IAP);
        if (pShopItemData != null)
        {
            // Requests one unit of the refill's store product. Success closes the popup through
            // OnCompletePurchase, and failure shows a message through OnPurchaseFailed.
            ShopManager.GetInstance().StartStorePurchase(pShopItemData.GetName(), 1, OnCompletePurchase, OnPurchaseFailed, null);
        }
    }

    void OnConfirm()
    {
        // Used as the cancel action of the login prompt below: it opens the settings window and
        // closes this popup.
        UIWindowManager.OpenWindow<SettingsWindow>();
        Close();
    }

    public void OnClickAskFriends()
    {
        OktAudioList.Play("click-positive1", 0.0f);

        // check if player is facebook logged
        if (OktDirect.Facebook.IsLogged() == true)
        {
            // craft facebook message
            string[] list = null;
            // The word "name" in the localized request text is replaced with the player's name
            // before sending, and OnFBRequestSent receives the outcome.
            OktDirect.Facebook.GetRequestModule().SendRequest(OktFBRequestType.AskFor, Lokaki.GetText(237).Replace("name", PlayerDataManager.Data.Name), "FACEBOOK_OBJECT_ID_PLACEHOLDER", list, OnFBRequestSent);
        }
        else
        {
            // tell player that he must login to let his friends know
            GenericPopup pPopup = GenericPopup.Spawn();
            if (pPopup != null)
            {
                pPopup.SetTitle(Lokaki.GetText(160));
                pPopup.SetDescription(Lokaki.GetText(253));
                pPopup.SetLabelConfirm(Lokaki.GetText(162));
                pPopup.SetLabelCancel(Lokaki.GetText(161), OnConfirm);
                pPopup.Open();
            }
        }
    }

    private void OnFBRequestSent(string request, string[] to)
    {
        // An empty request id means nothing was sent, so no trigger fires.
        if (string.IsNullOrEmpty(request))
        {
            return;
        }

        if (to != null)
        {
            // The trigger receives how many friends were asked, for example 4 for four recipients.
            SingletonClass<TriggerManager>.GetInstance().TriggerOnFacebookAskForEnergy(to.Length);
        }
    }

    public void OnCompletePurchase(string sData)
    {
        Close();
    }

    private void OnPurchaseFailed(string sMsg)
    {
        GenericPopup pPopup = GenericPopup.Spawn();
        string sMessage = Lokaki.GetText(218);
        pPopup.ShowConfirm(String.Empty, sMessage);
    }

    /// <summary>
    /// Fills energy to the maximum, then saves progress straight after setting it.
    /// </summary>
    public void OnRefillBought()
    {
        // set energy
        PlayerDataManager.GetData().SetEnergy(PlayerDataManager.GetMaxEnergy());
        SingletonClass<PlayerDataManager>.GetInstance().SavePlayerProgress();
    }
    #endregion
}
