/*
 * Runs the race minigame. Button 1 fills a speed bar, the player's speed follows the bar each
 * frame, and a stopwatch measures the time elapsed. LoadData passes the race distance to the
 * player and moves the finish line out by that distance. Crossing the finish line calls
 * SetFinalResult, which freezes the shown time, rates stars by lower-is-better thresholds,
 * computes the score, and blocks further acceleration. The player's finish callback then moves the
 * game to the result state, which shows the final time.
 */
using UnityEngine;
using System.Collections;

public class RaceMinigameController : BaseMinigameController
{
    [SerializeField]
    protected SpeedBar m_pSpeedBar;

    [SerializeField, Space]
    protected RacePlayer m_pPlayer;
    [SerializeField]
    protected MinigameField m_pField;

    [SerializeField]
    protected GameObject m_pFinishLine;

    protected float m_fCurrentTime;
    protected float m_fFinalTime;

    protected bool m_bPlayerCrossedFinishLine;
    protected Solmevio.Utils.OktStopwatch m_pTimer;

    public float CurrentTime
    {
        get { return m_fCurrentTime; }
    }

    public override IEnumerator StartMinigame()
    {
        m_pPlayer.Initialize();
        m_pField.Initialize();

        Initialize();

        yield break;
    }

    public override void LoadData(MinigameData pMinigameData)
    {
        base.LoadData(pMinigameData);

        // it must be initialized in this order

        if (m_pPlayer != null)
        {
            m_pPlayer.SetTotalDistance(m_fDistance);
        }

        if (m_pFinishLine != null)
        {
            // Moves the finish line m_fDistance units along its own x axis, starting from where it
            // already stands.
            m_pFinishLine.transform.Translate(Vector3.right * m_fDistance, Space.Self);
        }
    }

    protected override void Initialize()
    {
        base.Initialize();
        MGName = "MG_Race";

        m_pWindow.SetButton1Callback(AcceleratePlayer);
        m_pWindow.SetupRace();

        m_pSpeedBar.SetUIProgressBar(m_pWindow.GetProgressBar1());
    }

    protected override void OnEnterStartState()
    {
        base.OnEnterStartState();

        m_bPlayerCrossedFinishLine = false;

        // The player's distance is set again at the start of each run.
        m_pPlayer.SetTotalDistance(m_fDistance);
        m_pPlayer.OnEnterStartState();
        FinishState();
    }

    protected override void OnEnterAnimateOpenState()
    {
        base.OnEnterAnimateOpenState();
    }

    protected override void OnEnterPrepareState()
    {
        base.OnEnterPrepareState();

        ShowCountDown(string.Empty);
        m_pPlayer.OnEnterPreparingState();

        m_pWindow.SetTimeLabel(0.0f);
        m_pWindow.SetDistanceLabel(0.0f);

        FinishState();
    }

    protected override void OnEnterPlayingState()
    {
        base.OnEnterPlayingState();

        m_fFinalTime = 0;
        m_pSpeedBar.Show(true);
        m_pSpeedBar.Play();
        // GetTimer creates the stopwatch on first use.
        GetTimer().Start();

        m_pPlayer.OnEnterPlayingState();

      
        // The first push, so the runner starts moving without a button press.
        AcceleratePlayer();

        m_pPlayer.OnPlayerCrossedFinishLine = SetFinalResult;
        m_pPlayer.OnPlayerFinishStates = GoToResult;

        Solmevio.Trigger.OktTriggerManager.TriggerEvent( TriggerManager.EVENT.OnMinigamePlayerActionStart.ToString());
    }

    protected override void OnEnterResultState()
    {
        base.OnEnterResultState();

        string finalTime = GetFinalTime().ToString("0.00").ToString();

        ShowResultPopup(finalTime);
    }

    protected override void OnUpdatePlayingState()
    {
        CameraFollow(m_pPlayer.gameObject);

        m_pPlayer.SetSpeed(m_pSpeedBar.GetValue());

        float fCurrentTime = GetTimePast();
        // The labels are refreshed only when the time changes, and not after the finish, so they
        // keep the values SetFinalResult wrote.
        if (m_fCurrentTime != fCurrentTime)
        {
            m_fCurrentTime = fCurrentTime;

            if (!m_bPlayerCrossedFinishLine)
            {
                m_pWindow.SetTimeLabel(m_fCurrentTime);
                m_pWindow.SetDistanceLabel(m_pPlayer.GetCurrentDistance());
            }
        }
    }

    protected override void OnEnterDeadState()
    {
        base.OnEnterDeadState();
    }

    // External Event
    public virtual void AcceleratePlayer()
    {
        // After the finish, presses are ignored.
        if (!m_bPlayerCrossedFinishLine)
        {
            m_pSpeedBar.Increase();
        }
    }

    protected IEnumerator WaitAndFinishResultState()
    {
        yield return new WaitForSeconds(2.0f);

        FinishState();
    }

    protected Solmevio.Utils.OktStopwatch GetTimer()
    {
        if (m_pTimer == null)
        {
            m_pTimer = new Solmevio.Utils.OktStopwatch(true);
        }

        return m_pTimer;
    }

    public float GetTimePast()
    {
        return GetTimer().GetTimePast();
    }

    public void SetFinalResult()
    {
        // The bar drains to zero, so the player slows down past the line.
        m_pSpeedBar.SetDecreaseToZero();
        m_fFinalTime = m_fCurrentTime;
        m_pWindow.SetTimeLabel(m_fCurrentTime);
        m_pWindow.SetDistanceLabel(m_pPlayer.GetCurrentDistance());

        // Lower times are better; a time exactly on a threshold earns that medal.
        if (m_fFinalTime <= m_fGoldMedalValue)
        {
            Stars = 3;
        }

        else if (m_fFinalTime <= m_fSilverMedalValue)
        {
            Stars = 2;
        }

        else if (m_fFinalTime <= m_fBronzeMedalValue)
        {
            Stars = 1;
        }

        else
        {
            Stars = 0;
        }
        
        int questionScoreCorrectMax = (int)GameManager.GetSettings().GetQuestionScoreCorrectMax();
        // Score shrinks as the time grows: with gold at 10 s, a max of 100 and 12 s, 10 * 100 * 5 /
        // 12 = 417.
        Score = Mathf.RoundToInt(m_fGoldMedalValue * questionScoreCorrectMax * 5.0f / m_fFinalTime);
        
        // Set last; it stops both label refreshes and acceleration from here on.
        m_bPlayerCrossedFinishLine = true;
    }

    public float GetFinalTime()
    {
        return m_fFinalTime;
    }

    public void GoToResult()
    {
        FinishState();
        // Unlinks the speed bar from the window's progress bar once play has ended.
        m_pSpeedBar.SetUIProgressBar(null);
    }
}
