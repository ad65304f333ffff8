/*
 * Runs the long jump minigame on top of the base controller's states. Button 1 fills the speed
 * bar; the player's speed follows the bar every frame, and the bar is pushed up whenever the
 * player drops below the minimum speed. Entering the jump trigger enables the jump and immediately
 * pauses the run behind the angle bar. Releasing button 3 maps the bar's value to an angle between
 * 13 and 40 degrees and makes the player jump. Reaching the measure trigger ends play, and the
 * result state rates the jump distance against the medal thresholds.
 */
using UnityEngine;
using System.Collections;

public class LongJumpMinigameController : BaseMinigameController
{
    protected const float MAX_ANGLE = 40.0f;
    protected const float MIN_ANGLE = 13.0f;

    [SerializeField]
    protected SpeedBar m_pSpeedBar;
    [SerializeField]
    protected AnimatedBar m_pAngleBar;

    [SerializeField, Space]
    protected JumpPlayer m_pPlayer;
    [SerializeField]
    protected MinigameField m_pField;

    protected float m_fJumpAngle;
    protected float m_fCurrentDistance;

    protected bool m_bCanJump = false;

    protected override void Initialize()
    {
        base.Initialize();
        MGName = "MG_LongJump";

        m_pWindow.SetButton1Callback(AcceleratePlayer);
        // Pressing button 3 shows the angle bar, and releasing it sets the angle and jumps.
        m_pWindow.SetButton3PressReleaseCallback(ShowAngleBar, SetJumpAngle);

        m_pSpeedBar.SetUIProgressBar(m_pWindow.GetProgressBar1());
        m_pAngleBar.SetUIProgressBar(m_pWindow.GetProgressBar3());
    }

    public override IEnumerator StartMinigame()
    {
        m_pPlayer.Initialize();
        m_pField.Initialize();

        Initialize();

        // Jump input is ignored until the player reaches the jump trigger.
        m_bCanJump = false;
        m_pWindow.SetLabelHint(null);

        yield break;
    }

    protected override void OnEnterStartState()
    {
        base.OnEnterStartState();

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
        m_pWindow.SetDistanceLabel(0);

        FinishState();
    }

    protected override void OnEnterPlayingState()
    {
        base.OnEnterPlayingState();

        m_pWindow.ShowButtonAction(true, false, false);
        m_pWindow.ShowProgressBarAction(true, false, false);
        m_pWindow.SetLabelHint(Solmevio.Localization.Lokaki.GetText("w6_gerbil_dialog_run_hint_01"));

        m_pSpeedBar.Play();
        m_pPlayer.OnEnterPlayingState();

        // The callbacks are assigned again each time play starts, because the player clears each
        // one after it fires.
        m_pPlayer.OnPlayerEnterJumpTrigger = AllowJump;
        m_pPlayer.OnPlayerEnterFoulLineTrigger = ShowFoul;
        m_pPlayer.OnPlayerEnterDistanceTrigger = GoToResult;
    }

    protected override void OnUpdatePlayingState()
    {
        base.OnUpdatePlayingState();

        m_pPlayer.SetSpeed(m_pSpeedBar.GetValue());

        CameraFollow(m_pPlayer.gameObject);

        // Automatic acceleration keeps the runner from staying below the minimum speed.
        if (m_pPlayer.CurrentSpeed < m_pPlayer.MinSpeed)
        {
            AcceleratePlayer();
        }
    }

    protected override void OnEnterResultState()
    {
        // Runs before base.OnEnterResultState, so Stars and the distance label are already set
        // when the base result handling runs.
        SetFinalResult();
        base.OnEnterResultState();

        ShowResultPopup(m_pPlayer.GetJumpDistance().ToString("0.00"));
    }

    protected IEnumerator WaitAndFinishResultState()
    {
        yield return new WaitForSeconds(2.0f);

        FinishState();
    }

    // External Events
    public void AcceleratePlayer()
    {
        m_pSpeedBar.Increase();
    }

    public void ShowAngleBar()
    {
        // Only acts after the jump trigger and before the jump; AllowJump calls this directly, so
        // the angle bar appears without a button press.
        if (m_bCanJump && !m_pPlayer.HasJumped())
        {
            m_pSpeedBar.Stop();
            m_pWindow.ShowButtonAction(false, false, true);
            m_pWindow.ShowProgressBarAction(false, false, true);
            m_pWindow.SetLabelHint(Solmevio.Localization.Lokaki.GetText("w6_gerbil_dialog_jump_hint_26"));
            m_pAngleBar.Play();
            m_pPlayer.Pause();
        }
    }

    public void SetJumpAngle()
    {
        if (m_bCanJump && !m_pPlayer.HasJumped())
        {
            m_pAngleBar.Stop();

            // For example, a bar value of 0.5 gives 13 + 27 * 0.5 = 26.5 degrees.
            float fAngle = MAX_ANGLE - MIN_ANGLE;
            m_fJumpAngle = MIN_ANGLE + (fAngle * m_pAngleBar.GetValue());

            m_pPlayer.Jump(m_fJumpAngle);
            m_pWindow.SetLabelHint(null);
        }
    }

    private void ShowFoul()
    {

    }

    private void GoToResult()
    {
        FinishState();
    }

    public void SetFinalResult()
    {
        float fValue = m_pPlayer.GetJumpDistance();
        m_pWindow.SetDistanceLabel(fValue);

        // Longer is better here; the thresholds are checked from gold down, and a distance exactly
        // on a threshold earns that medal.
        if (fValue >= m_fGoldMedalValue)
        {
            Stars = 3;
        }

        else if (fValue >= m_fSilverMedalValue)
        {
            Stars = 2;
        }

        else if (fValue >= m_fBronzeMedalValue)
        {
            Stars = 1;
        }

        else
        {
            Stars = 0;
        }
    }

    private void AllowJump()
    {
        m_bCanJump = true;

        ShowAngleBar();
    }
}
