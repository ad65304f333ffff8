/*
 * A lazily created singleton that starts a tutorial by type. It checks MayShowTutorial and fetches
 * the block of steps for that type. It then points the first step's focus and arrow at controls on
 * the popup that type belongs to. Finally it queues the steps on the TutorialPopup and opens it.
 * The running type is kept in m_eTutorial, which GetCurrentTutorial, IsRunningTutorial and
 * TutorialPopup's completion trigger read. Clear drops the instance, so the current tutorial reads
 * None until GetInstance creates a new one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using QuizSyvelix;
using Solmevio.Patterns;
using Solmevio.PowerUps;

public class TutorialMisc
{
    private static TutorialMisc m_instance;

    protected TUTORIAL_TYPE m_eTutorial = TUTORIAL_TYPE.None;

    /// <summary>
    /// Created on first call; Clear resets it to null.
    /// </summary>
    public static TutorialMisc GetInstance()
    {
        if(m_instance == null)
        {
            m_instance = new TutorialMisc();
        }

        return m_instance;
    }

    public static void Clear()
    {
        m_instance = null;
    }

    /// <summary>
    /// Returns false when the tutorial may not be shown, the factory has no steps for it, or the
    /// type is not handled below.
    /// </summary>
    public bool StartTutorial(TUTORIAL_TYPE eType)
    {
        if(!MayShowTutorial(eType))
        {
            return false;
        }

        TutorialSettings[] vSettings = TutorialSettingsFactory.GetInstance().GetTutorialBlock(eType);

        if(vSettings == null)
        {
            Debug.LogError(eType.ToString() + ": vSettings is null!");
            return false;
        }

        bool bQueue = false;

        // Set before the switch, so a type that falls into the default case returns false with
        // m_eTutorial already changed.
        m_eTutorial = eType;

        // MayShowTutorial already returned false when this popup is missing, so it is non-null
        // here.
        TutorialPopup pPopup = UIPopupManager.GetPopup<TutorialPopup>(false);
        switch(eType)
        {
            case TUTORIAL_TYPE.PowerUpSkip:
            case TUTORIAL_TYPE.PowerUpBonusTime:
            case TUTORIAL_TYPE.PowerUpEliminate:
            case TUTORIAL_TYPE.PowerUpTip:
                GameplayQuestionPopup pGamePopup = UIPopupManager.GetPopup<GameplayQuestionPopup>(false);
                // The power-up is found by name: for example PowerUpBonusTime loses its "PowerUp"
                // prefix and "BonusTime" is converted to POWER_UP.
                POWER_UP ePowerUp = UtilityScript.ConvertEnum<POWER_UP>(eType.ToString().Substring("PowerUp".Length));
                PowerupSprite pPowerupButton = pGamePopup.GetPowerupButton(ePowerUp);
                {
                    // Makes the button free and enabled before the step focuses it, so the player
                    // can use it during the tutorial.
                    this.OnStartTutorial(ePowerUp);
                    vSettings[0].SetFocusTargets(pPowerupButton.transform );
                    vSettings[0].SetArrowTargets( new TutorialArrowSetting(pPowerupButton.transform, TutorialArrow.ARROW_POSITION.TOP) );
                    // Registers UpdatePowerups to run once the tutorial popup goes to sleep.
                    pPopup.AddOnSleepDelegate(OnCloseTutorialPowerup);
                }
                break;
            case TUTORIAL_TYPE.CollectionItem:
                RewardPopup pRewardPopup = UIPopupManager.GetPopup<RewardPopup>(false);
                // Without a reward popup, the step keeps its own targets and the tutorial still
                // opens.
                if(pRewardPopup != null)
				{
                    vSettings[0].SetFocusTargets(pRewardPopup.GetRewardWidget(),
                                                 pRewardPopup.GetButtonCollect());

					if(pRewardPopup.GetButtonCollect() != null)
					{
                        vSettings[0].SetArrowTargets(new TutorialArrowSetting(pRewardPopup.GetButtonCollect().transform, TutorialArrow.ARROW_POSITION.TOP));
					}
				}
			break;
            case TUTORIAL_TYPE.ShopEnergy:
            case TUTORIAL_TYPE.ShopCoin:
                ShopPopup pShopPopup = UIPopupManager.GetPopup<ShopPopup>(false);
                if(pShopPopup != null)
                {
                    UIOktButton pTutorialBtn = pShopPopup.GetTutorialBtn();
                    UIGrid pGrid = pShopPopup.GetShopItems();

                    if(pGrid != null)
                    {
                        // Every grid child plus the shop's tutorial button are focused together.
                        List<Transform> lFocus = pGrid.GetChildList();
                        lFocus.Add( pTutorialBtn.transform );
                        
                        vSettings[0].SetFocusTargets( lFocus.ToArray() );

                        // When this step finishes, the shop popup's EndShoptutorial is called.
                        vSettings[0].SetEndDelegate(()=>{ pShopPopup.EndShoptutorial(); });
                    }
                }
                break;
            default:
                return false;
        }

        // Steps are added before Open, because TutorialPopup.Open refuses to open with an empty
        // queue.
        pPopup.AddTutorialStep(vSettings);

        if(bQueue)
        {
            pPopup.Queue( new UIPopupManager.DelegateCommand(this.OnQueuePopup), 0 );
        }
        else
        {
            // The started trigger fires before the popup opens.
            SingletonClass<TriggerManager>.GetInstance().TriggerOnTutorialStarted(this.m_eTutorial);
            pPopup.Open();
        }

        return true;
    }

    /// <summary>
    /// Queue callback that fires the started trigger when the popup is actually opened.
    /// </summary>
    protected void OnQueuePopup(UIPopup popup)
    {
        SingletonClass<TriggerManager>.GetInstance().TriggerOnTutorialStarted(this.m_eTutorial);
        popup.Open();
    }

    protected void OnStartTutorial( object obj )
    {
        // The argument must be a boxed POWER_UP, as passed from StartTutorial.
        POWER_UP eType = (POWER_UP)obj;
        GameplayQuestionPopup pPopup = UIPopupManager.GetPopup<GameplayQuestionPopup>(false);
        if(pPopup != null)
        {
            pPopup.GetPowerupButton(eType).SetConsumeMode(POWER_UP_CONSUME_MODE.Free);
            pPopup.GetPowerupButton(eType).SetEnabled(true);
        }
    }

    protected void OnCloseTutorialPowerup()
    {
        GameplayQuestionPopup pPopup = UIPopupManager.GetPopup<GameplayQuestionPopup>(true);
        if(pPopup != null)
        {
            pPopup.UpdatePowerups();
        }
    }

    /// <summary>
    /// Static, so it can be asked before any instance exists. None is never allowed, and neither is
    /// a missing popup. The same tutorial cannot start again while the popup is open. If it is
    /// recorded as running but the popup is closed, the record is reset to None so it can start
    /// again.
    /// </summary>
    public static bool MayShowTutorial(TUTORIAL_TYPE eType)
    {
        if(eType == TUTORIAL_TYPE.None)
        {
            return false;
        }

        TutorialPopup uTutorial = UIPopupManager.GetPopup<TutorialPopup>(false);
        if(uTutorial == null)
        {
            return false;
        }

        if(IsRunningTutorial(eType))
        {
            if(uTutorial.IsOpen())
            {
                return false;
            }

            if(m_instance != null)
            {
                m_instance.m_eTutorial = TUTORIAL_TYPE.None;
            }
        }

        bool bOnlineReward = false;
        if(bOnlineReward)
        {
            return false;
        }

        return true;
    }

    public static TUTORIAL_TYPE GetCurrentTutorial()
    {
        if(m_instance != null)
        {
            return m_instance.m_eTutorial;
        }

        return TUTORIAL_TYPE.None;
    }

    /// <summary>
    /// With no instance the current tutorial reads None, so only None counts as running.
    /// </summary>
    public static bool IsRunningTutorial(TUTORIAL_TYPE eTutorial)
    {
        return eTutorial == GetCurrentTutorial();
    }

    /// <summary>
    /// Tries each name against the popup's current step and stops at the first one that finishes;
    /// does nothing when no instance exists.
    /// </summary>
    public static bool Finish(params string[] vName)
    {
        if(m_instance != null)
        {
            TutorialPopup uTutorial = UIPopupManager.GetPopup<TutorialPopup>(true);
            if(uTutorial != null)
            {
                for(int i=0; i<vName.Length; ++i)
                {
                    if(uTutorial.Finish(vName[i]))
                    {
                        return true;
                    }
                }
            }   
        }

        return false;
    }
}
