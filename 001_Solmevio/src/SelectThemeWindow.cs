/*
 * Drives the multiplayer theme picker. On wake it fills the challenge view and the theme buttons
 * from MultiplayerManager, shows the new-theme and play prices, and shows the back button only for
 * a challenge in state NONE. A theme reaches SelectTheme either through a direct click on its view
 * or through OnClickNext, which reads whichever view the scroll list has centered. SelectTheme
 * stores the theme in m_pSelectedThemeData first. It then hands the theme to MultiplayerManager if
 * the player can pay the play price, or else starts the out-of-coins flow. That flow can offer a
 * rewarded ad whose completion later submits the stored theme, so the field is the state shared
 * between the click and the deferred callbacks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Solmevio.Localization;
using Solmevio.Patterns;

public class SelectThemeWindow : UIWindow
{
    [SerializeField]
    protected ChallengeDataView m_pChallengeDataView;
    [SerializeField]
    protected ThemeDataView[] m_vButtonTheme;
    [SerializeField]
    protected UILabel m_labelPrice;
    [SerializeField]
    protected UILabel m_labelPricePlay;
    [SerializeField]
    protected UIOktButton m_buttonNewTheme;
    [SerializeField]
    protected UIOktButton m_buttonBack;

    [SerializeField]
    protected UIScrollView m_scrollThemes;

    /// <summary>
    /// Set by SelectTheme before the coin check, even when the check fails, so the ad-reward
    /// callbacks can submit the same theme afterwards. It holds null if SelectTheme was given null.
    /// </summary>
    protected ThemeData m_pSelectedThemeData;

    /// awake
    protected override void OnWake()
    {
        base.OnWake();

        ChallengeData pChallenge = MultiplayerManager.GetInstance().GetActiveChallenge();
        if(m_pChallengeDataView != null)
        {
            m_pChallengeDataView.SetChallengeData(pChallenge);
        }

        //-Themes-\\
        SetThemes(MultiplayerManager.GetInstance().GetThemes());
        //--- New Theme ---\\
        if(m_labelPrice != null)
        {
            int iNTprice = GameManager.GetSettings().GetMultiplayerNewThemePrice();
            m_labelPrice.text = UtilityScript.ThousandFormat(iNTprice);
        }
        //--- Play Multiplayer ---\\
        if (m_labelPricePlay != null)
        {
            int iPrice = GetMultiplayerPrice();
            m_labelPricePlay.text = UtilityScript.ThousandFormat(iPrice);
        }

        if (m_buttonBack != null)
        {
            // Back is offered only before a challenge has started (state NONE). For any other
            // state this button is hidden, although OnInputBack still cancels the stage.
            if (pChallenge.GetState() == CHALLENGE_STATE.NONE)
                m_buttonBack.gameObject.SetActive(true);
            else
                m_buttonBack.gameObject.SetActive(false);
        }
    }

    //these will be called after intro animation finished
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
    }

    protected override void OnInputBack()
    {
        Solmevio.Audio.OktAudioList.Play("click-negative3");
        // The input back path cancels the stage whatever the challenge state, unlike the on-screen
        // back button.
        MultiplayerManager.GetInstance().CancelStage();
    }

    /// on new theme
    public void OnClickNewTheme()
    {
        Solmevio.Audio.OktAudioList.Play("click-positive1");

        int iPrice = GameManager.GetSettings().GetMultiplayerNewThemePrice();
        // Coins are taken here without calling MayBuyTheme. The button is only clickable after
        // UpdateNewThemeButton found enough coins.
        PlayerDataManager.GetInstance().ConsumeCoin(iPrice);
        TriggerManager.GetInstance().TriggerOnCoinConsumedEvent(iPrice, TRIGGER_SCREEN.ThemeSelection.ToString(), TRIGGER_CONTEXT.Theme.ToString());

        // SetThemes calls UpdateNewThemeButton, which may re-enable the button, so the disabling
        // below must come after it. The button then stays off until the next SetThemes call, such
        // as the one in OnWake.
        SetThemes(MultiplayerManager.GetInstance().ReloadThemes());
        m_buttonNewTheme.SetState(UIButtonColor.State.Disabled, true);
        m_buttonNewTheme.isEnabled = false;
    }

    public void OnClickBack()
    {
        MultiplayerManager.GetInstance().CancelStage();
        Solmevio.Audio.OktAudioList.Play("click-positive1");
    }

    /// on theme
    public void OnClickTheme(ThemeDataView pThemeView)
    {
        Solmevio.Audio.OktAudioList.Play("click-positive1");
        if (pThemeView != null)
            SelectTheme(pThemeView.GetThemeData()); 
    }

    /// on next
    public void OnClickNext()
    {
        Solmevio.Audio.OktAudioList.Play("click-positive1");
       SelectCurtentTheme();
    }

    /// set themes
    public void SetThemes(List<ThemeData> lThemes, bool bAnimate = false)
    {
        if(bAnimate)
        {

        }
        else
        {
            // lThemes is indexed by button position, so it must hold at least
            // m_vButtonTheme.Length entries. Null buttons and null themes are skipped, and such a
            // button keeps its previous data.
            for (int i=0; i < m_vButtonTheme.Length; ++ i)
            {
                if(m_vButtonTheme[i] != null && lThemes[i] != null)
                {
                    m_vButtonTheme[i].SetThemeData(lThemes[i]);
                }
            }
            UpdateNewThemeButton();
        }
    }

    public void UpdateNewThemeButton()
    {
        // Enabled exactly when MayBuyTheme is true; a null button reference is ignored.
        if(m_buttonNewTheme != null) m_buttonNewTheme.isEnabled = MayBuyTheme();  
    }

    /// may buy
    public bool MayBuyTheme()
    {
        int iPrice = GameManager.GetSettings().GetMultiplayerNewThemePrice();
        // Example: with a price of 500, a balance of 500 coins allows the purchase and 499 does
        // not.
        if(PlayerDataManager.GetData().GetCoin() >= iPrice)
        {
            return true;
        }
        return false;
    }

    /// gets the current theme and selects it
    public void SelectCurtentTheme()
    {
        if (m_scrollThemes != null)
        {
            // Next picks whatever theme the scroll list has snapped to the center. If the
            // centering component, its centered object or a ThemeDataView under that object is
            // missing, nothing is selected.
            UICenterOnChild comp = m_scrollThemes.GetComponentInChildren<UICenterOnChild>();
            if (comp != null)
            {
                GameObject centerd = comp.centeredObject;
                if (centerd != null)
                {
                    ThemeDataView view = centerd.GetComponentInChildren<ThemeDataView>();
                    if (view != null)
                    {
                        SelectTheme(view.GetThemeData());
                    }
                }
            }
        }
    }


    /// on select theme
    public void SelectTheme(ThemeData pThemeData)
    {
        // Stored before the null check, so a null argument clears the previous selection.
        m_pSelectedThemeData = pThemeData;
        if (pThemeData != null)
        {
            // For a challenge already past NONE the price is 0, so only a new challenge costs
            // coins here.
            int iPrice = GetMultiplayerPrice();
            if (PlayerDataManager.GetData().HasCoin(iPrice))
            {
                MultiplayerManager.GetInstance().OnThemeSelected(pThemeData);
            }
            else
            {
                OnOutOfCoinsForChallenge();
            
            }
        }
    }

    /// <summary>
    /// Defers submitting the stored theme until a popup goes to sleep. The handler acts only on
    /// OnPanelOnSleep events whose first parameter is a UIPopup, and only when at most one popup is
    /// still open. It then selects m_pSelectedThemeData and cancels the event. The coin check is
    /// not repeated on this path.
    /// </summary>
    protected void OnOutOfCoinsForChallengeWatchFinished()
    {
        Solmevio.Trigger.OktTriggerManager.AddEvent(TriggerManager.EVENT.OnPanelOnSleep.ToString(), delegate(Solmevio.Trigger.OktTriggerEvent pEvent)
        {
            if (pEvent.HasParam<UIPopup>(0))
            {
               
                if (UIPopupManager.GetInstance().GetOpenPopups().Count <= 1)
                {
                    MultiplayerManager.GetInstance().OnThemeSelected(m_pSelectedThemeData);
                    pEvent.Cancel();
                }
            }
        });
    }
    /// on out of coins
    protected void OnOutOfCoinsForChallenge()
    {
        // ShowBemobiNoCoin can handle the out-of-coins case itself; if it returns true, no ad
        // offer is made.
        if (QuizUtility.ShowBemobiNoCoin())
            return;
        
        // If the ad system fails validation, the no-coins popup offers the shop instead.
        if (OktDirect.AdSystem.ValidateOktAdSystem())
        {
            // The popup is created hidden, given its texts and actions, and then queued with the
            // value -5 instead of being opened directly.
            GenericPopup pPopup = GenericPopup.Spawn();
            pPopup.Hide();
            pPopup.ReadyYesCancel(Lokaki.GetText("lblOutOfCoinsTitle"), Lokaki.GetText("lblOutOfCoinsMsg"), null, null,
                //watch video ad action
                delegate
                {
                    // A FINISHED result submits the theme through the popup-sleep hook; any other
                    // result cancels the stage.
                    OktDirect.AdSystem.ShowRewardAd(TRIGGER_CONTEXT.Out_of_Coins.ToString(),
                    delegate(string sServiceName, Solmevio.AdSystem.OktAdSystem.AdResult completed, Solmevio.AdSystem.Config.RewardInfo reward)
                    {
                        // success
                        if (completed == Solmevio.AdSystem.OktAdSystem.AdResult.FINISHED)
                        {
                            OnOutOfCoinsForChallengeWatchFinished();
                        }
                        else
                        { 
                                //close
                                  MultiplayerManager.GetInstance().CancelStage();
                            
                        }                      

                    }, null);
                }, delegate
                {
                    // Declining the ad reports the offer with false and sends the player to the
                    // shop confirmation.
                    TriggerManager.GetInstance().TriggerOnRewardedAdOffer(TRIGGER_CONTEXT.Out_of_Coins.ToString(), false);
                    QuizUtility.ShowConfirmGoToShopping();
                });
            pPopup.Queue(-5);
        }
        else
            QuizUtility.ShowConfirmGoToShopping();
    }

    /// <summary>
    /// Variant of the out-of-coins prompt that spawns the popup at once with explicit button
    /// labels. On a finished ad it runs SelectTheme again with the stored theme, which repeats the
    /// coin check. Any other result does nothing.
    /// </summary>
    protected void AskShowAdAndConfirm()
    {
        if( QuizUtility.ShowBemobiNoCoin()) return;
        string sAdName = TRIGGER_CONTEXT.Out_of_Coins.ToString();
        GenericPopup.SpawnYesCancel(Lokaki.GetText("lblOutOfCoinsTitle"), Lokaki.GetText("lblOutOfCoinsMsg")
                                    , Lokaki.GetText("lblDialogRewardedAdYes"), Lokaki.GetText("lblWatchAdCancel"),
                                    delegate 
                                    {OktDirect.AdSystem.ShowRewardAd(sAdName,

                delegate(string sServiceName, Solmevio.AdSystem.OktAdSystem.AdResult arg1, Solmevio.AdSystem.Config.RewardInfo arg2)
                {
                    if (arg1 == Solmevio.AdSystem.OktAdSystem.AdResult.FINISHED)
                    {
                       SelectTheme(m_pSelectedThemeData);
                    }
                }, null); }, null);
    }

    //-GETTERS / SETTERS-\\

    public int GetMultiplayerPrice()
    {
        // Example: a challenge in state NONE returns the configured play price; any other state
        // returns 0.
        int iPrice = 0;
        if (MultiplayerManager.GetInstance().GetActiveChallenge().GetState() == CHALLENGE_STATE.NONE)
        {
            iPrice = GameManager.GetSettings().GetMultiplayerPlayPrice();
        }
        return iPrice;
    }

}
