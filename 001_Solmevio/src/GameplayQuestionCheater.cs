/*
 * Reads a drag on the top area of the question screen as a cheat. The drag's total delta picks a
 * cheat type, and while dragging the status label and a colour fade on the top sprite show it.
 * Releasing applies the cheat: it adds or consumes five of every powerup, or finishes the mission
 * with 0 to 3 stars. The question timer pauses while a cheat is shown and restarts on release. The
 * QuestionData comes from the OnQuestionStarted trigger, which Start subscribes only when
 * IsEnabled is true; since IsEnabled returns false, Start destroys the object instead.
 */
using UnityEngine;

using Solmevio.Localization;
using Solmevio.Utils;

public class GameplayQuestionCheater : AutoReferenceMonoBehaviour
{
    // ------------------------------------------------------------
    public enum CHEAT_TYPE
    {
        None = 0,
        PowerupAdd,
        PowerupConsume,
        Win,
        WinFull,
        Lose,
    }

    // ------------------------------------------------------------
    public const float DRAG_START = 10.0f;
    /// <summary>
    /// A rightward drag beyond this picks WinFull instead of Win.
    /// </summary>
    public const float DRAG_FULL_WIN = 200.0f;

    // ------------------------------------------------------------
    [SerializeField]        protected GameObject    m_pContent      = null;
    [SerializeField]        protected UILabel       m_labelStatus   = null;
    [SerializeField]        protected UISprite      m_spriteTop     = null;

    // ------------------------------------------------------------
    protected CHEAT_TYPE m_eCheat = CHEAT_TYPE.None;
    protected QuestionData m_pQuestionData = null;

    // ------------------------------------------------------------
    protected void Awake()
    {
        if (m_pContent != null)
        {
            m_pContent.gameObject.SetActive(true); // activate the gameobject so cheater appears after the popup animation
        }
    }

    // ------------------------------------------------------------
    protected void Start()
    {
        if (IsEnabled() == true)
        {
            SetCheatVisible(false);
            TriggerManager.OnQuestionStarted += OnQuestionStarted;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    // ------------------------------------------------------------
    protected void OnDestroy()
    {
        // Runs even when Start did not subscribe; removing a handler that was never added leaves
        // the event unchanged.
        TriggerManager.OnQuestionStarted -= OnQuestionStarted;
    }

    // ------------------------------------------------------------
    public void OnTopAreaDrag()
    {
        if (UICamera.currentTouch != null)
        {
            // totalDelta is measured from where the touch began, so the whole drag decides the
            // cheat, not the last frame's movement.
            Vector2 vDelta = UICamera.currentTouch.totalDelta;
            CHEAT_TYPE eCheatType = GetCheatType(vDelta);
            if (eCheatType == CHEAT_TYPE.None)
            {
                SetCheatVisible(false);
            }
            else
            {
                SetCheatVisible(true);
                if (m_pQuestionData != null)
                {
                    m_pQuestionData.TimerPause();
                }
                // The label and fade restart only when the type changes. m_eCheat is set after
                // this comparison, so each event is compared with the one before it.
                if (m_eCheat != eCheatType)
                {
                    // state changed
                    SetCheatState(eCheatType);
                }
            }
            m_eCheat = eCheatType;
        }
    }

    // ------------------------------------------------------------
    public void OnTopAreaRelease()
    {
        EZAnimator.instance.Cancel(m_spriteTop);
        SetCheatVisible(false);
        if (m_pQuestionData != null)
        {
            m_pQuestionData.TimerStart(false);
        }
        switch (m_eCheat)
        {
            case CHEAT_TYPE.PowerupAdd:
            {
                AddPowerups(5);
            }
            break;
            case CHEAT_TYPE.PowerupConsume:
            {
                AddPowerups(-5);
            }
            break;
            case CHEAT_TYPE.Lose:
            {
                FinishGame(0);
            }
            break;
            case CHEAT_TYPE.Win:
            {
                // Unity's integer Random.Range excludes its upper bound.
                FinishGame(Random.Range(1, 3)); // 1 or 2 stars
            }
            break;
            case CHEAT_TYPE.WinFull:
            {
                FinishGame(3); //3 stars
            }
            break;
            default:
            {
                
            }
            break;
        }
        m_eCheat = CHEAT_TYPE.None;
    }

    // ------------------------------------------------------------
    protected void SetCheatVisible(bool bVisible)
    {
        if (bVisible == true)
        {
            m_labelStatus.gameObject.SetActive(true);
            m_spriteTop.SetColorAlpha(1.0f);
        }
        else
        {
            m_labelStatus.gameObject.SetActive(false);
            // Hidden means alpha 1/255, the lowest nonzero value, rather than 0.
            m_spriteTop.SetColorAlpha(1.0f / 255.0f);
        }
    }

    // ------------------------------------------------------------
    public CHEAT_TYPE GetCheatType(Vector2 vDelta)
    {
        // The larger axis decides, and ties take the horizontal branch. A delta of (5, 150) gives
        // PowerupAdd, (250, 30) gives WinFull, and (120, -40) gives Win. A delta of (-15, 5) gives
        // Lose, while (8, 3) stays None because neither part passes DRAG_START.
        CHEAT_TYPE eResult = CHEAT_TYPE.None;
        if (Mathf.Abs(vDelta.y) > Mathf.Abs(vDelta.x))
        {
            if (vDelta.y > DRAG_START)
            {
                eResult = CHEAT_TYPE.PowerupAdd;
            }
            else if (vDelta.y < -DRAG_START)
            {
                eResult = CHEAT_TYPE.PowerupConsume;
            }
        }
        else
        {
            if (vDelta.x > DRAG_START)
            {
                if (vDelta.x > DRAG_FULL_WIN)
                {
                    eResult = CHEAT_TYPE.WinFull;
                }
                else
                {
                    eResult = CHEAT_TYPE.Win;
                }
            }
            else if (vDelta.x < -DRAG_START)
            {
                eResult = CHEAT_TYPE.Lose;
            }
        }
        return eResult;
    }

    // ------------------------------------------------------------
    protected void AddPowerups(int iAmount)
    {
        POWER_UP[] aPowerups = UtilityScript.GetEnumValues<POWER_UP>();
        foreach (POWER_UP powerUp in aPowerups)
        {
            // A positive amount is added to each powerup type. Any other amount consumes its
            // negation, so -5 consumes 5 of each.
            if (iAmount > 0)
            {
                PlayerDataManager.GetInstance().GetInventory().AddPowerup(powerUp, iAmount);
            }
            else
            {
                PlayerDataManager.GetInstance().GetInventory().ConsumePowerup(powerUp, (-iAmount));
            }
            
        }
        // update powerup buttons ui
        GameplayQuestionPopup pGameplay = UIPopupManager.GetPopup<GameplayQuestionPopup>(false);
        if (pGameplay != null)
        {
            pGameplay.UpdatePowerups();
        }
    }

    // ------------------------------------------------------------
    protected void FinishGame(int iStars)
    {
        int[] aScoreRank = GameManager.GetSettings().GetQuestionScoreRank();
        int iCorrectAnswers = 0;
        // Finds the first score rank entry equal to the star count, and its index plus one becomes
        // the number of correct answers. With a table {0, 1, 2, 3}, 3 stars gives 4 answers and 0
        // stars gives 1. A star count not in the table leaves 0.
        for (int i = 0; i < aScoreRank.Length; ++i)
        {
            if (aScoreRank[i] == iStars)
            {
                iCorrectAnswers = i + 1;
                break;
            }
        }
        UIPopupManager.GetPopup<GameplayQuestionPopup>(false).GetMissionManager().FinishMissionCheat(iCorrectAnswers);
    }

    // ------------------------------------------------------------
    protected void OnQuestionStarted(TriggerManager.EVENT eEvent, params object[] parameters)
    {
        // Events whose first parameter is not QuestionData are ignored, and the earlier question
        // stays stored.
        if (parameters != null && parameters[0] is QuestionData)
        {
            m_pQuestionData = (QuestionData)parameters[0];
        }
    }

    // ------------------------------------------------------------
    protected void SetCheatState(CHEAT_TYPE eCheatType)
    {
        Color cColor = Color.white;
        string sStatus = eCheatType.ToString();
        switch (eCheatType)
        {
            case CHEAT_TYPE.PowerupAdd:
            {
                cColor = new OktColor("ffb910");
                sStatus = "+5 All Powerups";
            }
            break;
            case CHEAT_TYPE.PowerupConsume:
            {
                cColor = new OktColor("ff7010");
                sStatus = "-5 All Powerups";
            }
            break;
            case CHEAT_TYPE.Lose:
            {
                cColor = new OktColor("e44c4c");
                sStatus = "Lose";
            }
            break;
            case CHEAT_TYPE.Win:
            {
                cColor = new OktColor("d7f284");
                sStatus = "Win";
            }
            break;
            case CHEAT_TYPE.WinFull:
            {
                cColor = new OktColor("48ff00");
                sStatus = "3 STAR Winner";
            }
            break;
            default:
            {
                
            }
            break;
        }
        m_labelStatus.text = sStatus;
        // The current alpha is kept so the fade changes only the hue, leaving visibility to
        // SetCheatVisible.
        cColor.a = m_spriteTop.Color.a;
        // Cancelling first keeps an earlier fade from running alongside the new one.
        EZAnimator.instance.Cancel(m_spriteTop);
        ClbFade.Do(m_spriteTop, EZAnimation.ANIM_MODE.To, cColor, EZAnimation.linear, 0.3f, 0.0f, null, null, false);
    }

    // ------------------------------------------------------------
    protected bool IsEnabled() // keep it false, so no cheater in the game
    {
        return false;
    }
}
