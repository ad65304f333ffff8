/*
 * Runs the high jump on the base state flow. Start and Prepare end at once, the intro popup ends
 * AnimateOpen, and the countdown leads into Playing. During Playing, button 1 fills the speed bar
 * and the player's speed follows it each frame. When the player enters the jump trigger the angle
 * bar starts, and releasing button 2 jumps with an angle mapped from that bar. The distance
 * trigger ends Playing, and Result rates the jump height against the gold, silver and bronze
 * distances.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class HighJumpMinigameController : BaseMinigameController
{

	/// <summary>
	/// Jump angle range in degrees that SetJumpAngle maps the angle bar onto.
	/// </summary>
	protected const float MAX_ANGLE = 74.0f;
	protected const float MIN_ANGLE = 50.0f;

	// Bars
	[SerializeField] protected SpeedBar	    m_pSpeedBar;
	[SerializeField] protected AnimatedBar     m_pAngleBar;

	[SerializeField, Space] protected JumpPlayer m_pPlayer;
	[SerializeField] protected MinigameField   m_pField;

	// Controller Data
	protected float m_fJumpAngle;
	protected float m_fCurrentDistance;


	// Limits to win the medal
	[SerializeField, Space, Header("Limits"), Tooltip("to win gold medal, in meters")]
	protected float m_fGoldDistance = 2.0f;
	/// <summary>
	/// Like the gold and bronze limits, LoadData overwrites this with the data's score ranges, so
	/// the inspector values stay only when no data is loaded.
	/// </summary>
	[SerializeField, Tooltip("to win silver medal, in meters")]
	protected float m_fSilverDistance = 1.8f;
	[SerializeField, Tooltip("to win bronze medal, in meters")]
	protected float m_fBronzeDistance = 1.4f;
	[SerializeField]
	protected float m_fRunDistance = 20.0f;

	protected bool m_bCanJump;

	/////-----------------------
	//
	//		PROTOTYPE
	//
	//-----------------------/

	/////-/
	//
	// Initialize
	//--
	protected override void Initialize()
	{
		base.Initialize();

		// This is set after base.Initialize, but the intro popup that reads it opens only in
		// AnimateOpen, which is entered on a later frame.
		MGName = "MG_HighJump";

		// Setup window
		m_pWindow.SetButton1Callback(AcceleratePlayer);
		// Press restarts the angle bar, and release sets the angle and jumps.
		m_pWindow.SetButton2PressReleaseCallback(ShowAngleBar, SetJumpAngle);

		m_pWindow.SetupJump();

		m_pSpeedBar.SetUIProgressBar(m_pWindow.GetProgressBar1());
		m_pAngleBar.SetUIProgressBar(m_pWindow.GetProgressBar2());
	}
	public override IEnumerator StartMinigame()
	{

		m_pPlayer.Initialize();
		m_pField.Initialize();

		// Continue Initialization
		Initialize();

		// Stays false until the player enters the jump trigger and AllowJump runs.
		m_bCanJump = false;
		yield break;
	}

	public override void LoadData(MinigameData pMinigameData)
	{
		base.LoadData(pMinigameData);
		m_fGoldDistance = pMinigameData.GetScoreRangeGold();
		m_fSilverDistance = pMinigameData.GetScoreRangeSilver();
		m_fBronzeDistance = pMinigameData.GetScoreRangeBronze();
		m_fRunDistance = pMinigameData.GetDistance();
	}
	//---/


	/////-/
	//
	// Entering
	//--
	protected override void OnEnterStartState()
	{
		base.OnEnterStartState();
		m_pPlayer.OnEnterStartState();

		// Start ends immediately, so AnimateOpen is entered on the next frame.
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
		m_pWindow.SetDistanceLabel(0.0f);
		FinishState();
	}

	protected override void OnEnterPlayingState()
	{
		base.OnEnterPlayingState();
		m_pWindow.ShowButtonAction(true, false, false);
		m_pWindow.ShowProgressBarAction(true, false, false);
		m_pSpeedBar.Play();
		m_pPlayer.OnEnterPlayingState();

		// These player callbacks are wired only once Playing begins; the distance trigger is what
		// ends Playing.
		m_pPlayer.OnPlayerEnterJumpTrigger   = AllowJump;
		m_pPlayer.OnPlayerEnterFoulLineTrigger = ShowFoul;
		m_pPlayer.OnPlayerEnterDistanceTrigger = GoToResult;
	}

	protected override void OnUpdatePlayingState()
	{
		base.OnUpdatePlayingState();
		m_pPlayer.SetSpeed(m_pSpeedBar.GetValue());
		CameraFollow(m_pPlayer.gameObject);
		// Each frame the speed is below the minimum adds one speed bar increase.
		if(m_pPlayer.CurrentSpeed < m_pPlayer.MinSpeed)
		{
			AcceleratePlayer();
		}
	}

	protected override void OnEnterResultState()
	{
		// Stars are set before ShowResultPopup fires the result event that passes them on.
		SetFinalResult();
		base.OnEnterResultState();
		ShowResultPopup(m_pPlayer.GetJumpHeight().ToString("0.00"));
	}
	//---/

	protected IEnumerator WaitAndFinishResultState()
	{
		// Wait...
		yield return new WaitForSeconds(2.0f);
		// end
		FinishState();
		yield break;
	}

	// Charge speedbar input
	public void AcceleratePlayer()
	{
		m_pSpeedBar.Increase();
	}

	// Stop the speedbar and start from zero the angle bar
	public void ShowAngleBar()
	{
		// This guard covers both the automatic call from AllowJump and the button press. The
		// method does nothing before the jump trigger or after the jump.
		if (m_bCanJump && !m_pPlayer.HasJumped())
		{
			m_pSpeedBar.Stop();

			m_pWindow.ShowButtonAction(false, true, false);
			m_pWindow.ShowProgressBarAction(true, true, false);
			m_pAngleBar.Play();
			m_pPlayer.Pause();
		}
	}

	// Stop angle bar and perform the jump
	public void SetJumpAngle()
	{
		if (m_bCanJump && !m_pPlayer.HasJumped())
		{
			m_pAngleBar.Stop();

			float varAngle = MAX_ANGLE - MIN_ANGLE;
			// Example: a bar value of 0.5 gives 50 + 24 × 0.5 = 62 degrees; 0 gives 50 and 1 gives
			// 74.
			m_fJumpAngle = MIN_ANGLE + varAngle * m_pAngleBar.GetValue();

			m_pPlayer.Jump(m_fJumpAngle);
		}
	}

	// Foul function callback
	private void ShowFoul()
	{
	}

	// When player have changed to Result state
	private void GoToResult()
	{
		// Go to result state
		FinishState();
	}

	public void SetFinalResult()
	{
		// Ties go up: a height exactly at a threshold earns that medal, e.g. 1.8 with the default
		// limits gives 2 stars.
		float fResult = m_pPlayer.GetJumpHeight();
		m_pWindow.SetDistanceLabel(fResult);
		if(fResult >= m_fGoldDistance)
		{
			Stars = 3;
		}
		else if (fResult >= m_fSilverDistance)
		{
			Stars = 2;
		}
		else if (fResult >= m_fBronzeDistance)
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
