/*
 * Runs a timed quiz question popup. Each frame it polls a MissionManager and mirrors its state
 * into a countdown bar and a read-time bar. It fills labels, answer buttons and powerup buttons
 * from the current QuestionData. The manager must be set through Open or SetMissionManager before
 * the popup wakes, because OnWake loads the data while the panel is still transparent. The show
 * coroutine then reveals the widgets in a staggered sequence. Answer clicks and powerup taps go to
 * the manager, and SetAnswerState, EliminateAnswers and AnimateSetData display results and move to
 * the next question.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Solmevio.Localization;
using Solmevio.Utils;
using Solmevio.Patterns;
using Solmevio.Web;

public class GameplayQuestionPopup : UIPopup
{
	#region constants
	/// <summary>
	/// Camera input lock key used during the powerup tutorial; the same key must reach UnlockInput
	/// or the lock stays in place.
	/// </summary>
	public const string LOCK_INPUT_KEY = "GameplayQuestionPopup";
	public const float HELP_OFFSCREEN = -450f;
	#endregion constants

	#region editor
	[SerializeField] protected UIWidget m_pTopFrame;
	[SerializeField] protected UIWidget m_pBackground;
	[SerializeField] protected UITexture m_textureThemeIcon;
	[SerializeField] protected UILabel m_labelTitle;
	[SerializeField] protected UILabel m_labelScore;
	[SerializeField] protected UILabel m_labelQuestion;
	[SerializeField] protected UILabel m_labelDownloading;
	[SerializeField] protected UILabel m_labelRemainingTime;
	[SerializeField] protected UIWidget m_pTimerBar;
	[SerializeField] protected UIProgressBar m_barRemainingTime;
	[SerializeField] protected UIProgressBar m_barPrepareTime;
	/// <summary>
	/// The index in this array is the answer index passed to DoAnswer and SetAnswerState.
	/// </summary>
	[SerializeField] protected UIOktButton[] m_vButtonAnswers;
	/// <summary>
	/// Indexed by the integer value of POWER_UP, as GetPowerupButton expects; an enum value past
	/// the array end simply has no button.
	/// </summary>
	[SerializeField] protected PowerupSprite[] m_vButtonHelps;
	[SerializeField] protected UIWidget m_pFeedbackContainer;
	[SerializeField] protected UISprite m_spriteCorrect;
	[SerializeField] protected UISprite m_spriteWrong;
	[SerializeField] protected UITexture m_imageQuestion;
	#endregion editor

	#region fields
	protected GenericPopup m_pConfirmPopup;
	protected MissionManager m_pMissionManager;
	/// <summary>
	/// Last state read from the manager; Update compares against it so each state-entry action runs
	/// once per transition.
	/// </summary>
	protected MissionManager.STATE m_eState;
	/// <summary>
	/// Style of the first non-null answer button, captured in Awake and restored by
	/// ResetAnswerState and the Normal state.
	/// </summary>
	protected string m_sAnswersDefaultStyle;
	/// <summary>
	/// True while _AnimateSetData runs; it rejects a second transition and makes IsAnimating report
	/// busy.
	/// </summary>
	protected bool m_bAnimatingNext;
	/// <summary>
	/// Layout positions of the answer buttons, captured on the first ResetToInit; the fly-in path
	/// of AnimateAnswers moves buttons from the origin back to these.
	/// </summary>
	protected Vector3[] m_vAnswerInitPos;
	/// <summary>
	/// Only slot 0 is filled: the parked top-frame position that AnimateTopFrame returns to on
	/// hide.
	/// </summary>
	protected Vector3[] m_vCachePositions;
	/// <summary>
	/// Title, score and theme icon transforms, built once by ResetToInit and scaled together by
	/// AnimateTopWidget.
	/// </summary>
	protected Transform[] m_vTopWidgets;
	/// <summary>
	/// Prefab value of the question label's top anchor; SetQuestionImage sets it back for image
	/// questions after zeroing it for text-only ones.
	/// </summary>
	protected int m_iInitialLabelQuestionTopAnchor;

	// For download callback.
	protected Coroutine m_pCoroutineDownload;
	/// <summary>
	/// Set by the image loader callback on every outcome; StartDownloadQuestion and
	/// _StartDownloadQuestion both poll it.
	/// </summary>
	protected bool m_bDownloadFinished;
	#endregion fields

	public enum BUTTON_STATE
	{
		Normal,
		Correct,
		Wrong,
		Eliminated
	}

	#region init
	protected override void Awake()
	{
		base.Awake();

		m_eState = MissionManager.STATE.None;

		if (m_vButtonAnswers != null)
		{
			for (int a = 0; a < m_vButtonAnswers.Length; a++)
			{
				UIOktButton pButton = m_vButtonAnswers[a];
				if (pButton != null)
				{
					int iAnswer = a;
					// iAnswer is a fresh copy per iteration; capturing the loop variable a itself
					// would give every handler the final value of a.
					pButton.onClick.Add(new EventDelegate(delegate() { OnClickAnswer(iAnswer); }));
					// save the original style
					if (string.IsNullOrEmpty(m_sAnswersDefaultStyle))
					{
						m_sAnswersDefaultStyle = pButton.GetStyleName();
					}
				}
			}
		}

		if (m_labelQuestion != null)
		{
			m_iInitialLabelQuestionTopAnchor = m_labelQuestion.topAnchor.absolute;
		}
	}
	#endregion init

	#region updates
	// Update is called once per frame
	protected override void Update()
	{
		base.Update();

		if (m_pMissionManager != null)
		{
			// Entering Prepare schedules the answer cards to fly in one second before the read
			// time ends, e.g. a 4 s read duration gives a 3 s delay. Entering WaitAnswer hides the
			// read-time bar.
			MissionManager.STATE eCurrentState = m_pMissionManager.GetUpdatedState();
			if (eCurrentState != m_eState)
			{
				m_eState = eCurrentState;
				if (eCurrentState == MissionManager.STATE.Prepare)
				{
					float fDelay = m_pMissionManager.GetPrepareReadDuration() - 1;
					Scheduler.Execute(delegate () { StartCoroutine(AnimateAnswers(true)); }, fDelay);
				}
				else if (eCurrentState == MissionManager.STATE.WaitAnswer)
				{
					m_barPrepareTime.gameObject.SetActive(false);
				}
			}

			// The countdown refreshes every frame during WaitAnswer and PrepareNext; during
			// Prepare only the read-time bar moves.
			if (m_eState == MissionManager.STATE.WaitAnswer || m_eState == MissionManager.STATE.PrepareNext)
			{
				UpdateRemainingTime();
			}
			else if (m_eState == MissionManager.STATE.Prepare)
			{
				UpdatePrepareTime();
			}
		}
	}
	#endregion updates

	#region events
	protected override void OnWake()
	{
		base.OnWake();

		if (m_pMissionManager != null)
		{
			// Data is applied while the panel alpha is zero, so nothing shows until
			// _DoShowAnimation sets alpha back to 1.
			StartCoroutine(_SetData(m_pMissionManager));
		}
		GetPanel().alpha = 0f;
	}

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

		if (UIOktCamera.HasInstance())
			UIOktCamera.GetInstance().UnlockInput("MissionManager", true);
	}

	protected override void DoShowAnimation()
	{
		Scheduler.Execute(_DoShowAnimation());
	}

	protected override void DoHideAnimation()
	{
		StartCoroutine(_DoHideAnimation());
	}

	public override bool IsAnimating()
	{
		// A question transition also counts as animating, so the base popup sees the popup as busy
		// during it.
		if (base.IsAnimating()) { return true; }
		if (m_bAnimatingNext) { return true; }
		return false;
	}

	protected override void OnClickCloseButton()
	{
		OktAudioList.Play("click-negative3");

		// The close button never closes directly; it asks for confirmation first.
		AskGiveUp();
	}
	#endregion events

	#region accessors

	public MissionManager GetMissionManager()
	{
		return m_pMissionManager;
	}

	public void SetMissionManager(MissionManager pMissionManager)
	{
		m_pMissionManager = pMissionManager;
	}
	#endregion accessors

	#region actions
	/// <summary>
	/// A coroutine wrapper so _AnimateSetData can yield on it; it finishes in the same frame.
	/// Powerup visibility and amounts are refreshed after SetData, which has already refreshed
	/// availability.
	/// </summary>
	private IEnumerator _SetData(MissionManager m_pMissionManager)
	{
		QuestionData pQuestion = m_pMissionManager.GetCurrentQuestion();

		SetData(m_pMissionManager);
		UpdatePowerupsVisibility();
		UpdatePowerupsAmount();

		yield break;
	}

	// Download Question returns true if it started or is downloading.
	//	If thats true, the popup will wait for it to be false in order to Animate In.
	public bool StartDownloadQuestion(QuestionData pQuestion)
	{
		bool bWillDownloadMore = false;
		if (m_imageQuestion != null)
		{
			if (m_pCoroutineDownload == null)
			{
				m_bDownloadFinished = false;
				m_pCoroutineDownload = StartCoroutine(_StartDownloadQuestion(pQuestion));
				bWillDownloadMore = true;
			}
			else
			{
				// This means that the last time it tries to start a new download,
				//	The one in course is finished, so will return false.
				if (m_bDownloadFinished)
				{
					bWillDownloadMore = false;
				}
				else
				{
					bWillDownloadMore = true;
				}
			}
		}
		return bWillDownloadMore;
	}

	protected IEnumerator _StartDownloadQuestion(QuestionData pQuestion)
	{
		if (m_imageQuestion != null)
		{
			if (pQuestion.IsImageQuestion())
			{
				string sUrl = pQuestion.GetImagePathFull();
				ImageToDownload pImageToDownload = new ImageToDownload(m_imageQuestion.gameObject, sUrl, (IObjectToLoad loadedImage) =>
				{
					// Every outcome marks the download finished; on success the loaded image is
					// also handed back to UtilityWWW.
					m_bDownloadFinished = true;
					if (loadedImage.GetLoadState() != UtilityWWW.LOAD_STATE.Failure && loadedImage.GetLoadState() != UtilityWWW.LOAD_STATE.Error)
					{
						UtilityWWW.AddToList(loadedImage);
					}
				});

				// The loader is queued with UtilityWWW, and a frame passes before polling begins.
				UtilityWWW.AddToList(pImageToDownload);
				
				yield return null;
				
				// The downloading label is kept on every frame until the callback sets the flag.
				while (!m_bDownloadFinished)
				{
					if (m_labelDownloading != null)
					{
						m_labelDownloading.gameObject.SetActive(true);
					}

					yield return null;
				}

				if (m_labelDownloading != null)
				{
					m_labelDownloading.gameObject.SetActive(false);
				}
				// The image is shown and faded in from 0 to 1 over 0.3 s after any outcome,
				// because the callback sets the flag on failure too.
				m_imageQuestion.gameObject.SetActive(true);

				ClbFade.DoAlpha(m_imageQuestion, EZAnimation.ANIM_MODE.FromTo, 0f, 1f, new EZAnimation.Interpolator(EZAnimation.linear), 0.3f, 0f);
			}
			else
			{
				m_imageQuestion.gameObject.SetActive(false);
			}
		}

		// Clearing the handle lets StartDownloadQuestion start a new download on its next call.
		m_pCoroutineDownload = null;
	}

	protected void OnClickAnswer(int iIndex)
	{
		// Forwards the button index unchanged; the manager judges the answer.
		m_pMissionManager.DoAnswer(iIndex);
	}

	public void OnClickPowerup(PowerupSprite pPowerupSprite)
	{
		if (pPowerupSprite != null)
		{
			POWER_UP ePowerup = pPowerupSprite.GetPowerup();
			// Special case for tutorial
			if (Tutorial.IsRunning("PowerUp.+_WaitTap", true))
			{
				// During a matching tutorial step, all four wait-tap steps are finished and input
				// is locked. The powerup is applied only when the tutorial reports it has
				// finished, with the second UsePowerup argument set to true. The delegate captures
				// ePowerup. Outside the tutorial, TryUsePowerup applies its availability check.
				TutorialMisc.Finish("PowerUpSkip_WaitTap", "PowerUpBonusTime_WaitTap", "PowerUpEliminate_WaitTap", "PowerUpTip_WaitTap");

				if (UIOktCamera.HasInstance())
				{
					UIOktCamera.GetInstance().LockInput(LOCK_INPUT_KEY);
				}

				Tutorial.AddOnFinishDelegate(delegate(){
					if (UIOktCamera.HasInstance())
					{
						UIOktCamera.GetInstance().UnlockInput(LOCK_INPUT_KEY, false);
					}

					m_pMissionManager.UsePowerup(ePowerup, true);
					UpdatePowerups();
				});
			}
			else
			{
				TryUsePowerup(ePowerup);
			}
		}
	}

	protected IEnumerator _DoShowAnimation()
	{
		yield return null;
		yield return null;

		// The panel becomes visible only after two frames, following the transparent data load in
		// OnWake.
		GetPanel().alpha = 1f;
		// ResetToInit must run before the Animate calls, because it parks the top frame and caches
		// the positions they read. Timeline: background 0 s, timer 0.1 s, question 0.4 s, top
		// frame 0.5 s, powerups 0.6 s, top widgets 0.7 s, OnShow 1.0 s. The answers are not shown
		// here; Update brings them in when Prepare is entered.
		ResetToInit();

		float fDuration = 0.3f;

		AnimateBackground(true);
		yield return new WaitForSeconds(0.1f);

		AnimateProgressTime(true);
		yield return new WaitForSeconds(fDuration);

		AnimateDescription(true);
		yield return new WaitForSeconds(0.1f);

		AnimateTopFrame(true);
		yield return new WaitForSeconds(0.1f);

		AnimateHelps(true);
		yield return new WaitForSeconds(0.1f);

		AnimateTopWidget(true);
		yield return new WaitForSeconds(0.3f);

		OnShow(null);
	}

	protected IEnumerator _DoHideAnimation()
	{
		// Any open give-up confirmation is closed first. Timeline: powerups, timer, answers and
		// question at 0 s, top widgets 0.1 s, top frame 0.3 s, background 0.6 s, OnHide 0.8 s. The
		// answer coroutine is not waited on.
		if (m_pConfirmPopup != null)
		{
			m_pConfirmPopup.Close();
		}

		AnimateHelps(false);
		AnimateProgressTime(false);
		StartCoroutine(AnimateAnswers(false));
		AnimateDescription(false);
		yield return new WaitForSeconds(0.1f);

		AnimateTopWidget(false);
		yield return new WaitForSeconds(0.2f);

		AnimateTopFrame(false);
		yield return new WaitForSeconds(0.3f);

		AnimateBackground(false);
		yield return new WaitForSeconds(0.2f);

		OnHide(null);
	}

	public void AnimateSetData()
	{
		// Ignored while a transition is already running.
		if (m_bAnimatingNext) { return; }
		m_bAnimatingNext = true;
		StartCoroutine(_AnimateSetData());
	}

	protected IEnumerator _AnimateSetData()
	{
		float fDuration = 0.5f;

		// Sequence: the question shrinks, the code waits for all answers to slide out, then pauses
		// 0.5 s before loading the next question and growing its label. The answers do not come
		// back here; they return when Update sees Prepare again.
		AnimateDescription(false);
		yield return StartCoroutine(AnimateAnswers(false));

		//Remaining Time bar animates to 0
		AnimateFloatValue.Do(m_barRemainingTime, EZAnimation.ANIM_MODE.To, 1, new EZAnimation.Interpolator(EZAnimation.quadraticOut), 0.2f, 0);

		yield return new WaitForSeconds(fDuration);

		yield return StartCoroutine(_SetData(m_pMissionManager));

		AnimateDescription(true);

		m_bAnimatingNext = false;
	}
	#endregion actions

	#region animations
	protected void ResetToInit()
	{
		// Parks the top frame above its start by its height plus 200, e.g. a 300-tall frame
		// starting at y 100 is parked at y 600. That spot is cached for the hide animation.
		Vector3 vScreenExtents = GetScreenExtents();
		m_vCachePositions = new Vector3[2];

		//Top Frame
		Vector3 vTopBook = m_pTopFrame.GetStartPosition();
		vTopBook.y += m_pTopFrame.localSize.y + 200f;
		m_pTopFrame.cachedTransform.localPosition = vTopBook;
		m_vCachePositions[0] = vTopBook;

		//Title
		m_labelTitle.transform.localScale = Vector3.zero;

		//Timer bar
		if (m_pTimerBar != null)
		{
			m_pTimerBar.alpha = 0;
		}

		//Description
		m_labelQuestion.transform.localScale = Vector3.zero;
		if (m_imageQuestion != null)
		{
			m_imageQuestion.alpha = 0;
		}

		//Powerups
		for (int a = 0; a < m_vButtonHelps.Length; a++)
		{
			UIWidget pPowerup = m_vButtonHelps[a].GetWidget();
			if (pPowerup != null)
			{
				pPowerup.alpha = 0f;
			}
		}

		//Answers
		bool bFirstTime = m_vAnswerInitPos == null;
		// Positions are captured only on the first call, before any animation has moved the
		// buttons.
		if (bFirstTime)
		{
			m_vAnswerInitPos = new Vector3[m_vButtonAnswers.Length];
		}

		m_barPrepareTime.gameObject.SetActive(false);
		for (int a = 0; a < m_vButtonAnswers.Length; a++)
		{
			if (m_vButtonAnswers[a] != null)
			{
				// Deactivated buttons are what AnimateAnswers checks to choose its fly-in path.
				m_vButtonAnswers[a].gameObject.SetActive(false);
				if (bFirstTime)
				{
					m_vAnswerInitPos[a] = m_vButtonAnswers[a].transform.localPosition;
				}
			}
		}

		// Built and zeroed only once; later calls leave the top widgets' scale untouched.
		if (m_pTopFrame != null && m_vTopWidgets == null)
		{
			m_vTopWidgets = new Transform[] {m_labelTitle.cachedTransform, m_labelScore.cachedTransform, m_textureThemeIcon.cachedTransform};

			for (int a = 0; a < m_vTopWidgets.Length; a++)
			{
				if (m_vTopWidgets[a] != null)
				{
					m_vTopWidgets[a].localScale = Vector3.zero;
				}
			}
		}
	}

	protected void AnimateBackground(bool bShow)
	{
		float fDuration = 0.3f;

		Vector3 vFinalScale;
		EZAnimation.Interpolator pInterpolator;
		float fAlpha;
		if (bShow)
		{
			vFinalScale = Vector3.one;
			pInterpolator = new EZAnimation.Interpolator(EZAnimation.backOut);
			fAlpha = 1f;
		}
		else
		{
			vFinalScale = Vector3.zero;
			pInterpolator = new EZAnimation.Interpolator(EZAnimation.backIn);
			fAlpha = 0f;
		}

		// The background fades linearly to 1 or 0 over 0.3 s.
		ClbFade.DoAlpha(m_pBackground, EZAnimation.ANIM_MODE.To, fAlpha, new EZAnimation.Interpolator(EZAnimation.linear), fDuration, 0f);
	}

	protected void AnimateDescription(bool bShow)
	{
		float fDuration = 0.3f;

		EZAnimation.Interpolator pInterpolator;
		float fImageAlpha;
		Vector3 vFinal;
		if (bShow)
		{
			vFinal = Vector3.one;
			pInterpolator = new EZAnimation.Interpolator(EZAnimation.backOut);
			fImageAlpha = 1f;
		}
		else
		{
			vFinal = Vector3.zero;
			pInterpolator = new EZAnimation.Interpolator(EZAnimation.backIn);
			fImageAlpha = 0f;
		}

		// The label grows to 1 with backOut or shrinks to 0 with backIn over 0.3 s. The image is
		// faded only on hide; fading it in is left to _StartDownloadQuestion.
		AnimateScale.Do(m_labelQuestion.gameObject, EZAnimation.ANIM_MODE.To, vFinal, pInterpolator, fDuration, 0);

		if (!bShow)
		{
			if (m_imageQuestion != null)
			{
				ClbFade.DoAlpha(m_imageQuestion, EZAnimation.ANIM_MODE.To, fImageAlpha, new EZAnimation.Interpolator(EZAnimation.linear), fDuration, 0f);
			}
		}
	}

	protected IEnumerator AnimateAnswers(bool bShow, UIOktButton[] vButtonAnswers = null, float fDelay = 0f, float fInterval = 0.01f)
	{
		// Waits fDelay, then takes one of two paths. If showing and the first button is inactive,
		// every button is activated and flown together from the origin to its cached position over
		// 0.6 s. Otherwise each button slides horizontally, one every fInterval.
		float fDuration = 0.6f;

		if (vButtonAnswers == null)
		{
			vButtonAnswers = m_vButtonAnswers;
		}

		if (fDelay > 0)
		{
			yield return new WaitForSeconds(fDelay);
		}

		if (bShow)
		{
			OktAudioList.Play("cards-enter");
		}

		if (bShow && vButtonAnswers[0] != null && !vButtonAnswers[0].gameObject.activeSelf)
		{
			for (int a = 0; a < vButtonAnswers.Length; a++)
			{
				Vector3 vStart = Vector3.zero;
				Vector3 vFinal = m_vAnswerInitPos[a];

				vButtonAnswers[a].gameObject.SetActive(true);
				AnimatePosition.Do(vButtonAnswers[a].gameObject, EZAnimation.ANIM_MODE.FromTo, vStart, vFinal, new EZAnimation.Interpolator(EZAnimation.backOut), fDuration, 0);
			}
		}
		else
		{
			//Calculate where the sprites should end up depending on the resolution...
			float fScreenOut = 0f;
			if (vButtonAnswers[0] != null)
			{
				UISprite pSprite = vButtonAnswers[0].GetComponent<UISprite>();

				if (pSprite != null)
				{
					Vector3 vScreenExtents = GetScreenExtents();
					float fScreenWidth = vScreenExtents.x * 0.5f + 1f;
					// Off-screen x is half the sprite width plus half the screen extent plus 1.
					// For example, a 400-wide sprite with extents x 1280 gives 200 + 641 = 841.
					fScreenOut = (pSprite.width * 0.5f) + fScreenWidth;
				}
			}

			for (int a = 0; a < vButtonAnswers.Length; a++)
			{
				UIOktButton pButton = vButtonAnswers[a];

				if (pButton != null)
				{
					Vector3 vPosOriginal = pButton.transform.localPosition;
					Vector3 vPosStart = vPosOriginal;
					Vector3 vPosFinal = vPosOriginal;
					EZAnimation.Interpolator pInterpolator;
					if (bShow)
					{
						vPosStart.x = -fScreenOut;
						vPosFinal.x = 0f;
						pInterpolator = new EZAnimation.Interpolator(EZAnimation.backOut);
					}
					else
					{
						// Buttons already at or past the off-screen x are skipped, so ones removed
						// by EliminateAnswers do not slide again in a later transition.
						if (vPosOriginal.x >= fScreenOut)
						{
							continue;
						}

						vPosStart.x = 0f;
						vPosFinal.x = fScreenOut;
						pInterpolator = new EZAnimation.Interpolator(EZAnimation.backIn);
					}

					AnimatePosition.Do(pButton.gameObject, EZAnimation.ANIM_MODE.FromTo, vPosStart, vPosFinal, pInterpolator, fDuration, 0);
					OktAudioList.Play("item_cut_02");

					// Clear any Feedback from this button 
					if (m_pFeedbackContainer != null && m_pFeedbackContainer.gameObject.activeSelf && m_pFeedbackContainer.cachedTransform.parent == pButton.transform)
					{
						AnimateFeedback(false);
					}
				}

				// The wait runs for every index, including null buttons.
				yield return new WaitForSeconds(fInterval);
			}
		}
	}

	protected void AnimateHelps(bool bShow)
	{
		float fDuration = 0.2f;
		float fInterval = 0.02f;

		for (int a = 0; a < m_vButtonHelps.Length; a++)
		{
			PowerupSprite pButton = m_vButtonHelps[a];
			if (pButton != null)
			{
				Vector3 vPosOriginal = pButton.transform.localPosition;
				Vector3 vPosStart = vPosOriginal;
				Vector3 vPosFinal = vPosOriginal;

				float fAlpha;
				// Staggers the powerup fades, e.g. index 3 starts after 0.06 s and fades over 0.2
				// s.
				float fDelay = (a) * fInterval;
				EZAnimation.Interpolator pInterpolator;
				if (bShow)
				{
					vPosStart.y = HELP_OFFSCREEN;
					vPosFinal.y = 0f;
					pInterpolator = new EZAnimation.Interpolator(EZAnimation.backOut);
					fAlpha = 1f;
				}
				else
				{
					vPosStart.y = 0f;
					vPosFinal.y = HELP_OFFSCREEN;
					pInterpolator = new EZAnimation.Interpolator(EZAnimation.backIn);
					fAlpha = 0f;
				}

				ClbFade.DoAlpha(pButton.GetWidget(), EZAnimation.ANIM_MODE.To, fAlpha, new EZAnimation.Interpolator(EZAnimation.linear), fDuration, fDelay);
			}
		}
	}

	protected void AnimateProgressTime(bool bShow)
	{
		float fDuration = 0.3f;

		Vector3 vFinalScale = m_barRemainingTime.cachedTransform.localScale;
		EZAnimation.Interpolator pInterpolator;
		float fAlpha;
		if (bShow)
		{
			vFinalScale.x = 1f;
			pInterpolator = new EZAnimation.Interpolator(EZAnimation.linear);
			fAlpha = 1f;
		}
		else
		{
			vFinalScale.x = 0f;
			pInterpolator = new EZAnimation.Interpolator(EZAnimation.backIn);
			fAlpha = 0f;
		}

		// Only the timer bar's alpha is faded, over 0.3 s, and only when that widget is assigned.
		if( m_pTimerBar != null ) {
			ClbFade.DoAlpha(m_pTimerBar, EZAnimation.ANIM_MODE.To, fAlpha, new EZAnimation.Interpolator(EZAnimation.linear), fDuration, 0f);
		}
	}

	protected void AnimateTopWidget(bool bShow)
	{
		float fDuration = 0.3f;

		Vector3 vInitScale, vFinalScale;
		EZAnimation.Interpolator pInterpolator;
		if (bShow)
		{
			vInitScale = Vector3.zero;
			vFinalScale = Vector3.one;
			pInterpolator = new EZAnimation.Interpolator(EZAnimation.backOut);
		}
		else
		{
			vInitScale = Vector3.one;
			vFinalScale = Vector3.zero;
			pInterpolator = new EZAnimation.Interpolator(EZAnimation.backIn);
		}

		// Relies on m_vTopWidgets built by ResetToInit, so a show must come before any hide.
		for (int a = 0; a < m_vTopWidgets.Length; a++)
		{
			if (m_vTopWidgets[a] != null)
			{
				AnimateScale.Do(m_vTopWidgets[a].gameObject, EZAnimation.ANIM_MODE.FromTo, vInitScale, vFinalScale, pInterpolator, fDuration, 0);
			}
		}
	}

	protected void AnimateTopFrame(bool bShow)
	{
		float fDuration = 0.4f;

		Vector3 vFinal;
		EZAnimation.Interpolator pInterpolator;
		if (bShow)
		{
			pInterpolator = new EZAnimation.Interpolator(EZAnimation.expOut);
			vFinal = m_pTopFrame.GetStartPosition();
		}
		else
		{
			pInterpolator = new EZAnimation.Interpolator(EZAnimation.expIn);
			vFinal = m_vCachePositions[0];
		}

		// Slides the frame to its start position on show (expOut) or back to the parked spot on
		// hide (expIn), over 0.4 s.
		AnimatePosition.Do(m_pTopFrame.gameObject, EZAnimation.ANIM_MODE.To, vFinal, pInterpolator, fDuration, 0);
	}

	protected void AnimateFeedback(bool bShow)
	{
		if (m_pFeedbackContainer == null) { return; }

		float fDuration;
		float fDelay = 0f;
		Vector3 vInit, vFinal;
		EZAnimation.Interpolator pInterpolator;
		if (bShow)
		{
			vInit = Vector3.zero;
			vFinal = Vector3.one;
			pInterpolator = new EZAnimation.Interpolator(EZAnimation.bounceOut);
			fDuration = 0.4f;
			fDelay = 0.2f;

			// On show, the container is deactivated and Scheduler reactivates it after 0.2 s. The
			// scale then bounces from 0 to 1 over 0.4 s with the same delay. On hide, it shrinks
			// over 0.2 s with no delay.
			m_pFeedbackContainer.gameObject.SetActive(false);
			Scheduler.ActiveObject(m_pFeedbackContainer.gameObject, true, fDelay);
		}
		else
		{
			vInit = Vector3.one;
			vFinal = Vector3.zero;
			pInterpolator = new EZAnimation.Interpolator(EZAnimation.backIn);
			fDuration = 0.2f;
		}

		AnimateScale.Do(m_pFeedbackContainer.gameObject, EZAnimation.ANIM_MODE.FromTo, vInit, vFinal, pInterpolator, fDuration, fDelay);
	}
	#endregion animations

	#region actions
	public void Open(MissionManager pMissionManager)
	{
		// The manager is stored before Open so that OnWake finds it and loads the question.
		m_pMissionManager = pMissionManager;
		Open();
	}

	public void SetData(MissionManager pMissionManager)
	{
		// Does nothing unless the popup is open.
		if (!IsOpen())
		{
			return;
		}

		if (pMissionManager != null)
		{
			QuestionData pQuestion = pMissionManager.GetCurrentQuestion();
			pQuestion.Dump();

			if (m_textureThemeIcon != null)
			{
				m_textureThemeIcon.mainTexture = QuizTextureFactory.GetThemeTexture(pQuestion.GetThemeNameTexture());
			}

			if (m_labelTitle != null)
			{
				// check if question is daily
				if (PlayerDataManager.GetInstance().DailyQuestion)
				{
					m_labelTitle.text = Lokaki.GetText("DailyQuestion");
				}
				else
				{
					// Builds the title from the localized "Question" text, e.g. index 2 of 10
					// replaces <Current> with 3 and <Total> with 10. A daily question uses a fixed
					// title and hides the score through SetScore(-1).
					int iCurrentIndex = pMissionManager.GetCurrentQuestionIndex();
					int iTotal = pMissionManager.GetTotal();
					string sText = Lokaki.GetText("Question").Replace("<Current>", UtilityScript.ThousandFormat (iCurrentIndex + 1, false)).Replace("<Total>", UtilityScript.ThousandFormat (iTotal, false));
					m_labelTitle.text = sText;
				}
			}

			//Question
			SetQuestionImage (pQuestion);
			SetDescription(pQuestion.GetDescription());
			SetAnswers(pQuestion.GetAnswers());

			//Remaining Time bar
			UpdateRemainingTime();
			// Re-enables and restyles buttons that the previous question left eliminated or
			// marked.
			ResetAnswerState();

			// Score
			if (PlayerDataManager.GetInstance().DailyQuestion)
				SetScore(-1);
			else
				SetScore(pMissionManager.GetCurrentScore());

			UpdatePowerupsAvailability();

			if (m_pFeedbackContainer != null)
			{
				m_pFeedbackContainer.gameObject.SetActive(false);
			}
		}
	}

	public void ResetAnswerState()
	{
		for (int a = 0; a < m_vButtonAnswers.Length; a++)
		{
			if (m_vButtonAnswers[a] != null)
			{
				m_vButtonAnswers[a].SetStyle(m_sAnswersDefaultStyle);
				m_vButtonAnswers[a].isEnabled = true;
			}
		}
	}

	public void SetAnswerState(int iIndex, BUTTON_STATE eState, bool bPlayerChoice = false)
	{
		// Out-of-range indices are ignored. Eliminated and Wrong share style "Button-10", but only
		// Eliminated disables the button. Correct uses "Button-5".
		if (iIndex < 0 || iIndex >= m_vButtonAnswers.Length)
		{
			return;
		}

		UIOktButton pButton = m_vButtonAnswers[iIndex];
		string sStyle;
		bool bEnable = true;
		if (eState == BUTTON_STATE.Normal)
		{
			sStyle = m_sAnswersDefaultStyle;
		}
		else if (eState == BUTTON_STATE.Eliminated)
		{
			sStyle = "Button-10";
			bEnable = false;
		}
		else if (eState == BUTTON_STATE.Wrong)
		{
			sStyle = "Button-10";
		}
		else
		{
			sStyle = "Button-5";
		}

		if (bPlayerChoice)
		{
			if (m_spriteCorrect != null)
			{
				m_spriteCorrect.gameObject.SetActive(eState == BUTTON_STATE.Correct);
			}

			if (m_spriteWrong != null)
			{
				m_spriteWrong.gameObject.SetActive(eState == BUTTON_STATE.Wrong);
			}

			if (m_pFeedbackContainer != null && pButton.tweenTarget != null)
			{
				UISprite pSprite = pButton.tweenTarget.GetComponent<UISprite>();
				if (pSprite)
				{
					m_pFeedbackContainer.cachedTransform.parent = pSprite.cachedTransform;

					Vector3 vPosition = Vector3.zero;
					Vector2 vSize = pSprite.localSize;
					// The feedback is placed at half the sprite size minus (100, 224), e.g. a
					// 600×300 sprite gives (200, -74).
					vPosition.x = (vSize.x * 0.5f) - 100f;
					vPosition.y = (vSize.y * 0.5f) - 224f;

					m_pFeedbackContainer.cachedTransform.localPosition = vPosition;
				}
			}

			AnimateFeedback(true);
		}

		pButton.SetStyle(sStyle);
		pButton.isEnabled = bEnable;
	}

	public void SetDescription(string sText)
	{
		if (m_labelQuestion != null)
		{
			m_labelQuestion.text = sText;
		}
	}

	public void SetQuestionImage(QuestionData pQuestionData)
	{
		if (m_imageQuestion != null)
		{
			bool bIsImageQuestion = pQuestionData.IsImageQuestion();
			// An image question keeps the prefab top anchor so the label leaves room for the
			// image. A text question hides the image and the downloading label and anchors the
			// label at 0. UpdateAnchors applies either setting.
			if (bIsImageQuestion)
			{
				m_labelQuestion.topAnchor.absolute = m_iInitialLabelQuestionTopAnchor;
			}
			else
			{
				m_imageQuestion.gameObject.SetActive(false);
				m_labelQuestion.topAnchor.absolute = 0;
				if (m_labelDownloading != null)
				{
					m_labelDownloading.gameObject.SetActive(false);
				}
			}
			m_labelQuestion.UpdateAnchors();
		}
	}

	public void SetAnswers(string[] vText)
	{
		if (vText != null)
		{
			for (int a = 0; a < vText.Length; a++)
			{
				// Texts beyond the button count are dropped; if there are fewer texts, the
				// remaining buttons keep their old text.
				if (a < 0 || a >= m_vButtonAnswers.Length)
				{
					continue;
				}

				m_vButtonAnswers[a].text = vText[a];
			}
		}
	}

	public void SetScore(int iScore)
	{
		if (m_labelScore != null)
		{
			// A negative score hides the label; zero is still shown.
			if (iScore >= 0)
			{
				string sText = Lokaki.GetText("MyScore").Replace("<Score>", UtilityScript.ThousandFormat (iScore, false));
				m_labelScore.text = sText;
				m_labelScore.gameObject.SetActive(true);
			}
			else
			{
				m_labelScore.gameObject.SetActive(false);
			}
		}
	}

	protected void UpdateRemainingTime()
	{
		QuestionData pQuestion = m_pMissionManager.GetCurrentQuestion();
		if (pQuestion == null)
		{
			return;
		}

		float fRemaining = pQuestion.GetTimeLeft();

		//Remaining Time bar
		if (m_barRemainingTime != null)
		{
			float fTotal = pQuestion.GetTotalDuration();
			// The bar value is time left over total duration, clamped, e.g. 7.5 of 15 gives 0.5.
			// Below 0.01 s, the label shows the localized text with 0 instead of a formatted time.
			float fValue = Mathf.Clamp01(fRemaining / fTotal);

			m_barRemainingTime.value = fValue;
		}

		//Remaining Time text
		if (m_labelRemainingTime != null)
		{
			if (fRemaining < 0.01f)
			{
				m_labelRemainingTime.text = Lokaki.GetText("RemaingTime").Replace("<value>", "0");
			}
			else
			{
				string sText = QuizUtility.ToDateFormatFloat(fRemaining, false);
				m_labelRemainingTime.text = sText;
			}
		}
	}

	protected void UpdatePrepareTime()
	{
		//Prepare bar
		if (m_barPrepareTime != null)
		{
			float fCurrent = m_pMissionManager.GetPrepareReadElapsed();
			float fTotal = m_pMissionManager.GetPrepareReadDuration();
			// Elapsed read time over read duration, clamped; the bar is activated again on every
			// call during Prepare.
			float fValue = Mathf.Clamp01(fCurrent / fTotal);

			m_barPrepareTime.gameObject.SetActive(true);
			m_barPrepareTime.value = fValue;
		}
	}

	public void AskGiveUp()
	{
		// Only one confirmation exists at a time; OnCloseGiveUp clears the field so the question
		// can be asked again.
		if (m_pConfirmPopup == null)
		{
			string sTitle = Lokaki.GetText("PopupGiveUpTitle");
			string sMsg = Lokaki.GetText("PopupGiveUpMsg");
			m_pConfirmPopup = GenericPopup.SpawnYesCancel(sTitle, sMsg, Lokaki.GetText("PopupGiveUpYes"), Lokaki.GetText("PopupGiveUpNo"), OnConfirmGiveUp);
			m_pConfirmPopup.SetOnCloseDelegate(OnCloseGiveUp);
		}
	}

	protected void OnConfirmGiveUp()
	{
		if (m_pMissionManager != null)
		{
			// With a manager present, the mission ends through FinishMissionCheat(0). Without one,
			// the popup closes through the base handler and a SummaryPopup opens in Defeat mode.
			m_pMissionManager.FinishMissionCheat(0);
		}
		else
		{
			Debug.LogWarning("No MissionManager in GameplayQuestionPopup! opening Defeat popup.", gameObject);
			base.OnClickCloseButton();
			UIPopupManager.OpenPopup<SummaryPopup>().SetViewMode(SummaryBasePopup.MODE.Defeat);
		}
    }

	protected void OnCloseGiveUp()
	{
        m_pConfirmPopup = null;
    }

	public PowerupSprite GetPowerupButton(POWER_UP ePowerup)
	{
		// The enum's integer value is used directly as the array index.
		int iIndex = (int)ePowerup;
		if (iIndex < 0 || iIndex >= m_vButtonHelps.Length)
		{
			return null;
		}

		return m_vButtonHelps[iIndex];
	}

    public void UpdatePowerups()
    {
        UpdatePowerupsVisibility();
        UpdatePowerupsAvailability();
        UpdatePowerupsAmount();
    }

    protected void UpdatePowerupsVisibility()
    {
        if (m_pMissionManager != null)
        {
            foreach (POWER_UP ePowerup in UtilityScript.GetEnumValues<POWER_UP>())
            {
                PowerupSprite pPowerupSprite = GetPowerupButton(ePowerup);
                if (pPowerupSprite == null)
                {
                    continue;
                }

                // Only powerups the manager reports as available are shown; each price is
                // refreshed from the settings.
                if (m_pMissionManager.IsPowerupAvailable(ePowerup))
                {
                    pPowerupSprite.gameObject.SetActive(true);
                }
                else
                {
                    pPowerupSprite.gameObject.SetActive(false);
                }

                //Cost
                pPowerupSprite.SetPrice(GameManager.GetSettings().GetPowerupCost(ePowerup));
            }
        }
    }

    protected void UpdatePowerupsAvailability()
    {
        if (m_pMissionManager != null)
        {
            foreach (POWER_UP ePowerup in UtilityScript.GetEnumValues<POWER_UP>())
            {
                PowerupSprite pPowerupSprite = GetPowerupButton(ePowerup);
                if (pPowerupSprite == null)
                {
                    continue;
                }

                // Only active buttons get a consume mode. Buttons are only switched off here, when
                // the manager disallows use.
                if (pPowerupSprite.gameObject.activeSelf)
                {
                    POWER_UP_CONSUME_MODE eConsumeMode = PlayerDataManager.GetInstance().GetPowerUpConsumeMode(ePowerup);
                    pPowerupSprite.SetConsumeMode(eConsumeMode);

                    //Availability
                    if (!m_pMissionManager.MayUsePowerup(ePowerup))
                    {
                        pPowerupSprite.SetEnabled(false);
                    }
                }
            }
        }
    }

    protected void UpdatePowerupsAmount()
    {
        if (m_pMissionManager != null)
        {
            foreach (POWER_UP ePowerup in UtilityScript.GetEnumValues<POWER_UP>())
            {
                int iAmount = m_pMissionManager.GetPowerupAmount(ePowerup);
                // Covers every enum value; values without a button are ignored by
                // SetPowerupAmount.
                SetPowerupAmount(ePowerup, iAmount);
            }
        }
    }

    public void SetPowerupAmount(POWER_UP ePowerup, int iAmount)
	{
		PowerupSprite pPowerupSprite = GetPowerupButton(ePowerup);
		if (pPowerupSprite != null)
		{
			pPowerupSprite.SetAmount(iAmount);
		}
	}

	protected void TryUsePowerup(POWER_UP ePowerup)
	{
		bool bSuccess = false;
		if (m_pMissionManager != null)
		{
			if (m_pMissionManager.MayUsePowerup(ePowerup))
			{
				bSuccess = m_pMissionManager.UsePowerup(ePowerup, false);
			}
		}

		// The UI updates only when both MayUsePowerup and UsePowerup succeed; a failure leaves the
		// counts and availability as they were.
		if (bSuccess)
		{
			SetPowerupAmount(ePowerup, m_pMissionManager.GetPowerupAmount(ePowerup));
			UpdatePowerupsAvailability();
		}
	}

	public void EliminateAnswers(int[] vIndices)
	{
		UIOktButton[] vNewAnswers = new UIOktButton[vIndices.Length];

		System.Collections.Generic.List<int> vOrderedIndices = new System.Collections.Generic.List<int>(vIndices);
		// Sorted indices make the eliminated buttons leave in ascending order. For example, {3,1}
		// slides button 1 out at 1.0 s and button 3 at 1.2 s. Both are disabled immediately but
		// stay visible during the delay.
		vOrderedIndices.Sort();

		for (int a = 0; a < vOrderedIndices.Count; a++)
		{
			int iAnswerIndex = vOrderedIndices[a];
			SetAnswerState(iAnswerIndex, BUTTON_STATE.Eliminated);
			vNewAnswers[a] = m_vButtonAnswers[iAnswerIndex];
		}

		float fDelay = 1f;

		StartCoroutine(AnimateAnswers(false, vNewAnswers, fDelay, 0.2f));
		OktAudioList.Play("item_cut_02", fDelay);
	}
	#endregion actions
}
