/*
 * Listens to gameplay events from TriggerManager and starts tutorials through TutorialMisc when
 * their conditions hold. Init subscribes only while some tutorial is still incomplete; otherwise
 * it destroys the object, and OnDestroy unsubscribes. Question events store the current question
 * and mission and count wrong answers. Update then polls the question timer to choose among the
 * power-up tutorials, and it waits for the reward popup to settle before starting the collection
 * tutorial. m_bTutorialShown stops the power-up checks until the next mission starts.
 */
using UnityEngine;
using Solmevio.Localization;
using CodeStage.AntiCheat.ObscuredTypes;
using Solmevio.Patterns;

/// <summary>
/// Trigger for tutorial, keep checking when to show tutorial.
/// </summary>
public class TutorialTriggerer : SingletonComponent<TutorialTriggerer>
{
    protected PlayerData m_pPlayerData;

    /// <summary>
    /// m_iWrongMission resets on each mission start. m_iWrongTotal keeps counting for the life of
    /// this object, and it is the one the checks read.
    /// </summary>
    protected int m_iWrongMission;
    protected int m_iWrongTotal;
    protected bool m_bCheckTime;
    protected QuestionData m_pQuestionData;
    protected MissionData m_pMissionData;
    /// <summary>
    /// Any tutorial start sets this flag; a mission start clears it.
    /// </summary>
    protected bool m_bTutorialShown;

    protected bool m_bWaitRewardPopup;

    protected override void Awake()
    {
        base.Awake();
        m_iWrongMission = 0;
        m_iWrongTotal = 0;
    }

    protected void Start()
    {
        Init(PlayerDataManager.GetData());
    }

    protected void Update()
    {
        if (m_pQuestionData != null && !m_bTutorialShown && m_bCheckTime)
        {
            UpdateCheckTime();
        }

        // The collection tutorial waits until the reward popup is fully open and no longer
        // animating. OnRewardReceived sets m_bWaitRewardPopup.
        if (m_bWaitRewardPopup)
        {
            // If another popup is on top, the wait goes on until the reward popup is current
            // again.
            if (UIPopupManager.GetInstance().GetCurrentPopup() is RewardPopup)
            {
                RewardPopup pPopup = (RewardPopup)UIPopupManager.GetInstance().GetCurrentPopup();
                if (pPopup.IsOpen() && !pPopup.IsAnimating())
                {
                    m_bWaitRewardPopup = false;
                    if (!m_pPlayerData.GetTutorialData().IsCompleted(TUTORIAL_TYPE.CollectionItem))
                        TutorialMisc.GetInstance().StartTutorial(TUTORIAL_TYPE.CollectionItem);
                }
            }
        }
    }

    protected void OnDestroy()
    {
        CancelTrigger();
    }

    public void Init(PlayerData pPlayerData)
    {
        bool bInit = false;
        if (pPlayerData != null && pPlayerData.GetTutorialData() != null)
        {
            if (!pPlayerData.GetTutorialData().IsCompletedAll())
            {
                bInit = true;
            }
        }

        if (bInit)
        {
            this.m_pPlayerData = pPlayerData;
            RegisterTrigger();
        }
        else
        {
            // Destroying the object runs OnDestroy. CancelTrigger then removes handlers that were
            // never added, which C# events ignore.
            Destroy(gameObject);
        }
    }

    protected void RegisterTrigger()
    {
        // Each handler added here is removed in CancelTrigger, so keep the two lists matching.
        TriggerManager.OnMissionStarted += OnMissionStarted;
        TriggerManager.OnQuestionStarted += OnQuestionStarted;
        TriggerManager.OnQuestionAnswered += OnQuestionAnswered;

        TriggerManager.OnTutorialStarted += OnTutorialStarted;
        TriggerManager.OnRewardReceived += OnRewardReceived;

        TriggerManager.OnGameRestart += OnGameRestart;
    }

    protected void CancelTrigger()
    {
        TriggerManager.OnMissionStarted -= OnMissionStarted;
        TriggerManager.OnQuestionStarted -= OnQuestionStarted;
        TriggerManager.OnQuestionAnswered -= OnQuestionAnswered;

        TriggerManager.OnTutorialStarted -= OnTutorialStarted;
        TriggerManager.OnRewardReceived -= OnRewardReceived;

        TriggerManager.OnGameRestart -= OnGameRestart;
    }

    protected void OnMissionStarted(TriggerManager.EVENT eEvent, params object[] parameters)
    {
        m_bTutorialShown = false;
        m_iWrongMission = 0;
    }

    protected void OnQuestionStarted(TriggerManager.EVENT eEvent, params object[] parameters)
    {
        if (parameters != null)
        {
            // Only the first parameter is read. If it is not a QuestionData, the previous question
            // stays in place.
            if (parameters[0] is QuestionData)
            {
                m_pQuestionData = (QuestionData)parameters[0];
            }
        }

        m_pMissionData = SinglePlayerModeManager.GetInstance().GetSelectedMission();

        // This is true while any of the four power-up tutorials is still incomplete.
        m_bCheckTime = IsNeedCheckTime();
        if (m_bCheckTime)
        {
            TutorialPopup pTutPopUp = UIPopupManager.GetPopup<TutorialPopup>(false);
        }
    }

    protected void OnQuestionAnswered(TriggerManager.EVENT eEvent, params object[] parameters)
    {
        if (parameters != null)
        {

            if (parameters[0] is QuestionData)
            {
                QuestionData pQData = (QuestionData)parameters[0];
                // Only wrong answers are counted.
                if (!pQData.IsSelectedAnswerCorrect())
                {
                    m_iWrongTotal++;
                    m_iWrongMission++;
                }
            }
        }
    }

    protected void OnTutorialStarted(TriggerManager.EVENT eEvent, params object[] parameters)
    {
        m_bTutorialShown = true;
    }

    protected void OnRewardReceived(TriggerManager.EVENT eEvent, params object[] parameters)
    {
        // A reward given is shown in a reward popup queued after it.
        m_bWaitRewardPopup = true;
    }

    protected void OnGameRestart(TriggerManager.EVENT eEvent, params object[] parameters)
    {
        // Destroying the object runs OnDestroy, which unsubscribes from every event.
        DestroyImmediate(gameObject);
    }

    protected bool IsNeedCheckTime()
    {
        bool bNeedCheck = false;
        if (m_pPlayerData.GetTutorialData().IsCompletedAll(
            TUTORIAL_TYPE.PowerUpBonusTime, TUTORIAL_TYPE.PowerUpEliminate, TUTORIAL_TYPE.PowerUpSkip,
            TUTORIAL_TYPE.PowerUpTip))
        {
            bNeedCheck = false;
        }
        else
        {
            bNeedCheck = true;
        }
        return bNeedCheck;
    }

    protected void UpdateCheckTime()
    {
        // Nothing starts while the question popup is animating.
        if (!IsGameplayAnimating())
        {
            // The checks run in this order, and at most one tutorial starts per call.
            if (MayShowSkip())
            {
                TutorialMisc pTutorialMisc = TutorialMisc.GetInstance();
                pTutorialMisc.StartTutorial(TUTORIAL_TYPE.PowerUpSkip);
            }
            else if (MayShowBonusTime())
            {
                TutorialMisc.GetInstance().StartTutorial(TUTORIAL_TYPE.PowerUpBonusTime);
            }
            else if (MayShowTip())
            {
                TutorialMisc.GetInstance().StartTutorial(TUTORIAL_TYPE.PowerUpTip);
            }
            else if (MayShowEliminate())
            {
                TutorialMisc.GetInstance().StartTutorial(TUTORIAL_TYPE.PowerUpEliminate);
            }
        }
    }

    protected bool IsGameplayAnimating()
    {
        bool bIsAnimating = false;
        GameplayQuestionPopup pPopup = UIPopupManager.GetPopup<GameplayQuestionPopup>(true);
        if (pPopup != null)
        {
            if (pPopup.IsAnimating()) bIsAnimating = true;
        }
        return bIsAnimating;
    }

    /// <summary>
    /// Needs at least one wrong answer and a time past strictly between 0.1 and 0.5.
    /// </summary>
    protected bool MayShowEliminate()
    {
        bool bMayShow = false;
        if (m_iWrongTotal > 0)
        {
            float fTimePast = m_pQuestionData.GetTimePast();
            if (fTimePast > 0.1f && fTimePast < 0.5f)
            {
                bMayShow = true;
            }
        }
        if (bMayShow)
        {
            if (m_pPlayerData.GetTutorialData().IsCompleted(TUTORIAL_TYPE.PowerUpEliminate))
                bMayShow = false;
        }

        return bMayShow;
    }

    /// <summary>
    /// Needs three or more wrong answers, a mission index above 0, and between 0.1 and 3 of time
    /// left.
    /// </summary>
    protected bool MayShowSkip()
    {
        bool bMayShow = false;

        if (m_iWrongTotal > 2 && m_pMissionData != null && m_pMissionData.GetIndex() > 0 && IsRemainingSeconds(3f))
        {
            bMayShow = true;
        }

        if (bMayShow)
        {
            if (m_pPlayerData.GetTutorialData().IsCompleted(TUTORIAL_TYPE.PowerUpSkip))
                bMayShow = false;
        }

        return bMayShow;
    }

    /// <summary>
    /// Needs the other three power-up tutorials completed and between 0.1 and 5 of time left, so
    /// Tip can only come after them.
    /// </summary>
    protected bool MayShowTip()
    {

        bool bMayShow = false;
        if (m_pPlayerData != null)
        {
            if (m_pPlayerData.GetTutorialData().IsCompletedAll(
                                        TUTORIAL_TYPE.PowerUpBonusTime,
                                        TUTORIAL_TYPE.PowerUpSkip,
                                        TUTORIAL_TYPE.PowerUpEliminate)
                && IsRemainingSeconds(5))
                bMayShow = true;
        }

        if (bMayShow)
        {
            if (m_pPlayerData.GetTutorialData().IsCompleted(TUTORIAL_TYPE.PowerUpTip))
                bMayShow = false;
        }

        return bMayShow;
    }

    /// <summary>
    /// Needs only between 0.1 and 3 of time left. Because Skip is checked first, Skip wins when
    /// both would qualify.
    /// </summary>
    protected bool MayShowBonusTime()
    {
        bool bMayShow = false;

        if (IsRemainingSeconds(3f))
        {
            bMayShow = true;
        }

        if (bMayShow)
        {
            if (m_pPlayerData.GetTutorialData().IsCompleted(TUTORIAL_TYPE.PowerUpBonusTime))
                bMayShow = false;
        }

        return bMayShow;
    }

    /// <summary>
    /// Returns true for item types other than Coin and Energy. It needs m_pPlayerData, which is set
    /// only when Init subscribes.
    /// </summary>
    public bool MayShowShopTutorial(ITEM_TYPE eType)
    {
        bool bMayShow = true;

        if (eType == ITEM_TYPE.Coin)
        {
            if (m_pPlayerData.GetTutorialData().IsCompleted(TUTORIAL_TYPE.ShopCoin))
                bMayShow = false;
        }

        if (eType == ITEM_TYPE.Energy)
        {
            if (m_pPlayerData.GetTutorialData().IsCompleted(TUTORIAL_TYPE.ShopEnergy))
                bMayShow = false;
        }

        return bMayShow;
    }

    /// <summary>
    /// Both bounds are strict: with fTime 3, a time left of 2.5 gives true, while 0.05 or exactly 3
    /// gives false. The caller must have set m_pQuestionData, as Update's check does.
    /// </summary>
    protected bool IsRemainingSeconds(float fTime)
    {

        float fTimeLeft = m_pQuestionData.GetTimeLeft();

        if (fTimeLeft > 0.1f && fTimeLeft < fTime)
        {
            return true;
        }
        return false;
    }

}
