/*
 * Runs the javelin throw on a custom state list that inserts WaitInput1, WaitInput2, PlayerRun and
 * PlayerThrow between CountDown and Result. After the countdown, button 1 stops the strength bar
 * and button 3 stops the angle bar; each stores a value and finishes its state. The player then
 * runs until its ready callback ends PlayerRun, and its throwing callback launches the spear from
 * the player's position. The spear's landing ends PlayerThrow, and Result rates and scores the
 * spear's distance against the medal values from LoadData.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Solmevio.Localization;

public class JavelinMinigameController : BaseMinigameController
{
	protected const float MAX_STRENGTH = 100.0f;
	protected const float MAX_ANGLE = 70;

	// Bars
	[SerializeField] protected AnimatedBar     m_pStrengthBar;
	[SerializeField] protected AnimatedBar     m_pAngleBar;

	[SerializeField, Space] protected JavelinPlayer m_pPlayer;
	[SerializeField] protected MinigameField   m_pField;
	[SerializeField] protected JavelinObject m_pSpear;

	// Controller Data
	protected float m_fLaunchStrength;
	protected float m_fLaunchAngle;

	protected float m_fCurrentDistance;


	/////-----------------------
	//
	//		PROTOTYPE
	//
	//-----------------------/

	/////-/
	//
	// Protoype
	//--
	protected override void InitializeStates()
	{
		// Order matters because GoToNextState walks this list by index: the input states follow
		// CountDown, Result follows PlayerThrow, and Dead stays last.
		m_pStates = new List<GenericState>();
		m_pStates.Add(new GenericState(STATE.None, null,						  null,						   null));
		m_pStates.Add(new GenericState(STATE.Start, OnEnterStartState,  OnUpdateStartState,  OnFinishStartState));
		m_pStates.Add(new GenericState(STATE.AnimateOpen, OnEnterAnimateOpenState, OnUpdateAnimateOpenState, OnFinishAnimateOpenState));
		m_pStates.Add(new GenericState(STATE.Prepare, OnEnterPrepareState, OnUpdatePrepareState, OnFinishPrepareState));
		m_pStates.Add(new GenericState(STATE.CountDown, OnEnterCountDownState, OnUpdateCountDownState, OnFinishCountDownState));
		m_pStates.Add(new GenericState(STATE.WaitInput1, OnEnterWaitInput1State, OnUpdateWaitInput1State, OnFinishWaitInput1State));
		m_pStates.Add(new GenericState(STATE.WaitInput2, OnEnterWaitInput2State, OnUpdateWaitInput2State, OnFinishWaitInput2State));
		m_pStates.Add(new GenericState(STATE.PlayerRun, OnEnterPlayerRunState, OnUpdatePlayerRunState, OnFinishPlayerRunState));
		m_pStates.Add(new GenericState(STATE.PlayerThrow, OnEnterPlayerThrowState, OnUpdatePlayerThrowState, OnFinishPlayerThrowState));
		m_pStates.Add(new GenericState(STATE.Result, OnEnterResultState, OnUpdateResultState, OnFinishResultState));
		m_pStates.Add(new GenericState(STATE.Dead, OnEnterDeadState, OnUpdateDeadState, OnFinishDeadState));
	}
	//---/



	/////-/
	//
	// Initialize
	//--
	protected override void Initialize()
	{
		// Continue Initialization
		base.Initialize();

		// Set after base.Initialize, which is still in time because the intro popup opens only
		// when AnimateOpen is entered on a later frame.
		MGName = "MG_JavelinThrow";


		// Setup window
		m_pWindow.SetButton1Callback(StopStrengthBar);
		m_pWindow.SetButton3Callback(StopAngleBar);

		m_pWindow.SetupJavelin();

		m_pStrengthBar.SetUIProgressBar(m_pWindow.GetProgressBar1());
		m_pAngleBar.SetUIProgressBar(m_pWindow.GetProgressBar3());

	}
	public override IEnumerator StartMinigame()
	{
		m_pPlayer.Initialize();
		m_pField.Initialize();

		// Continue Initialization
		Initialize();


		// Clears any hint after setup; the WaitInput states set their own hints.
		m_pWindow.SetLabelHint(null);
		yield break;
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

		CameraFollow(m_pPlayer.gameObject);
		ShowCountDown(string.Empty);
		m_pWindow.SetDistanceLabel(0.0f);

		// Prepare ends immediately, so the countdown begins on the next frame.
		FinishState();
	}

	/// <summary>
	/// The base starts UpdateCountDown, once.
	/// </summary>
	protected override void OnEnterCountDownState()
	{
		// Base enter state
		base.OnEnterCountDownState();
	}
	protected void OnEnterWaitInput1State()
	{
		m_pWindow.ShowButtonAction(true, false, false);
		m_pWindow.ShowProgressBarAction(true, false, false);
		m_pWindow.SetLabelHint(Lokaki.GetText(576));
		m_pStrengthBar.Play();
	}

	protected void OnEnterWaitInput2State()
	{
		m_pWindow.ShowButtonAction(false, false, true);
		m_pWindow.ShowProgressBarAction(true, false, true);
		m_pWindow.SetLabelHint(Lokaki.GetText(577));
		m_pAngleBar.Play();
	}

	protected void OnEnterPlayerRunState()
	{
		m_pPlayer.OnEnterPlayerRunState();
		// The ready callback only finishes PlayerRun, moving on to PlayerThrow.
		m_pPlayer.OnPlayerReadyToThrow = GoToThrowSpear;
	}

	protected void OnEnterPlayerThrowState()
	{
		// The throwing callback is assigned before OnEnterPlayerThrowState runs, so it is in place
		// if the player calls it during that method.
		m_pPlayer.OnPlayerThrowing = ThrowSpear;
		m_pPlayer.OnEnterPlayerThrowState();
		// Landing calls GoToResult, which finishes PlayerThrow.
		m_pSpear.OnSpearLand = GoToResult;
	}

	protected override void OnEnterResultState()
	{
		SetFinalResult();
		base.OnEnterResultState();
		ShowResultPopup(m_pSpear.GetCurrentDistance().ToString("0.00"));
	}
	//---/

	/////-/
	//
	// Updates
	//--
	protected void OnUpdateWaitInput1State()
	{
	}
	protected void OnUpdateWaitInput2State()
	{
	}
	protected void OnUpdatePlayerRunState()
	{
		CameraFollow(m_pPlayer.gameObject);
	}

	protected void OnUpdatePlayerThrowState()
	{
		CameraFollow(m_pSpear.gameObject);
		m_pWindow.SetDistanceLabel(m_pSpear.GetCurrentDistance());

	}
	//-----/


	/////-/
	//
	// On Finish
	//--
	protected void OnFinishWaitInput1State()
	{
	}

	protected void OnFinishWaitInput2State()
	{
		m_pWindow.ShowButtonAction(false, false, false);
		// The progress bars are hidden one second later, and the null check covers a window gone
		// by then.
		Solmevio.Utils.Scheduler.Execute(() => {
			if (m_pWindow != null)
			{
				m_pWindow.ShowProgressBarAction(false, false, false);
			}
		}, 1.0f);
		m_pWindow.SetLabelHint(null);
	}

	protected void OnFinishPlayerRunState()
	{

	}

	protected void OnFinishPlayerThrowState()
	{

	}
	//-----/


	//---/
	protected IEnumerator WaitAndFinishResultState()
	{
		// Wait...
		yield return new WaitForSeconds(2.0f);
		// end
		FinishState();
		yield break;
	}

	/////-----------------------
	//
	//		UTILITIES
	//
	//-----------------------/
	//
	public void SetFinalResult() 
	{
		float fResult = m_pSpear.GetCurrentDistance();
		// Ties go up: a distance exactly at a medal value earns that medal.
		if (fResult >= m_fGoldMedalValue)
		{
			Stars = 3;
		}
		else if (fResult >= m_fSilverMedalValue)
		{
			Stars = 2;
		}
		else if (fResult >= m_fBronzeMedalValue)
		{
			Stars = 1;
		}
		else
		{
			Stars = 0;
		}

		// Score 5 per correct answer at minimal distance, in that case, 5 per distance
		Score = Mathf.RoundToInt(fResult * GameManager.GetSettings().GetQuestionScoreCorrectMax() * 5.0f / m_fGoldMedalValue);
	}

	public void GoToThrowSpear()
	{
		FinishState();
	}

	public void ThrowSpear()
	{
		// Strength below 15 is raised to 15 with no upper limit, e.g. a bar value of 0.1 gives 10,
		// which is launched as 15.
		m_pSpear.Launch(m_pPlayer.transform.position, Mathf.Clamp(m_fLaunchStrength, 15, float.MaxValue), m_fLaunchAngle);
	}

	public void OnTapButton()
	{
		// Routes one tap to whichever bar the current state waits on; any other state ignores it.
		if (GetState() == STATE.WaitInput1)
		{
			StopStrengthBar(); 
		}
		else if(GetState() == STATE.WaitInput2)
		{
			StopAngleBar();
		}
	}

	// Stop strengthbar and set Launhc Strength
	protected void StopStrengthBar()
	{
		m_pStrengthBar.Stop();
		// Example: a bar value of 0.6 gives a strength of 60.
		m_fLaunchStrength = m_pStrengthBar.GetValue() * MAX_STRENGTH;
		FinishState();
	}

	protected void StopAngleBar()
	{
		m_pAngleBar.Stop();
		// Example: a bar value of 0.5 gives 35 degrees.
		m_fLaunchAngle = m_pAngleBar.GetValue() * MAX_ANGLE;
		FinishState();
	}

	public void GoToResult()
	{
		FinishState();
		if(m_pSpear != null)
		{
			// The spear is destroyed after 3 seconds, so it stays visible while the Result state
			// begins.
			Destroy(m_pSpear.gameObject, 3.0f);
		}
	}
}
