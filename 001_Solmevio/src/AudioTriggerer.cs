/*
 * Turns game events into sounds. A singleton component registers one handler per event with the
 * trigger manager on Start and cancels them on destroy. Each handler plays, stops or schedules
 * clips and background music for missions, questions, power-ups, panels and minigames. The
 * question timer is the only shared state: OnQuestionStarted stores the question data, Update
 * polls its time left and calls SetInHurry when the hurry state flips, and SetInHurry(null) ends
 * the timer audio and drops the question data.
 */
using UnityEngine;

using Solmevio.Patterns;
using Solmevio.Utils;
using Solmevio.Trigger;



public class AudioTriggerer : SingletonComponent<AudioTriggerer>
{
	/// <summary>
	/// Set by OnQuestionStarted and cleared by SetInHurry(null); while it is null, Update does
	/// nothing.
	/// </summary>
	protected QuestionData m_pQuestionData = null;
	/// <summary>
	/// Null means no timer clip is active, true means the countdown clip and false the running
	/// clip. It is kept across a pause so that resuming can restart the right clip.
	/// </summary>
	protected bool? m_bIsInHurry = null;
	/// <summary>
	/// Seconds of time left below which the countdown clip replaces the running clip.
	/// </summary>
	protected float m_fAudioDurationHurry = 5.0f;
	/// <summary>
	/// Loop length used to align the running clip; Start overwrites it with the length reported for
	/// that clip.
	/// </summary>
	protected float m_fAudioDurationNormal = 2.0f;

	protected void Start()
	{
		RegisterTrigger();

		m_fAudioDurationNormal = OktAudioList.GetInstance().GetAudioLength("time-running", 2);
	}

	protected void Update()
	{
		if(m_pQuestionData != null)
		{
			float fTimePast = m_pQuestionData.GetTimePast();
			// Waits until a little time has passed on the question before starting any timer
			// audio.
			if(fTimePast > 0.1f)
			{
				float fTimeLeft = m_pQuestionData.GetTimeLeft();

				bool bIsInHurry = false;

				if(fTimeLeft < m_fAudioDurationHurry)
				{
					bIsInHurry = true;
				}
				else
				{
					bIsInHurry = false;
				}

				// Calls SetInHurry only on the first poll or when the state flips; calling it
				// every frame would keep resetting the clip's playback position.
				if(m_bIsInHurry == null || m_bIsInHurry.Value != bIsInHurry)
				{
					SetInHurry(bIsInHurry);
				}
			}
		}
	}

	protected void OnDestroy()
	{
		CancelTrigger();
	}

	/// <summary>
	/// Switches the timer audio between countdown, running and silent, taking the clip's start
	/// offset from the time left so the sound stays in step even when entered mid-question or after
	/// a pause.
	/// </summary>
	public void SetInHurry(bool? bHurry)
	{
		m_bIsInHurry = bHurry;

		if(bHurry != null)
		{
			if(bHurry.Value == true)
			{
				AudioSource pSource = OktAudioList.Play("time-countdown");

				OktAudioList.Stop("time-running");

				if(pSource != null)
				{
					float fTime = 0;

					if(m_pQuestionData != null)
					{
						// With a 5 s threshold and 3.2 s left, playback begins at 1.8 s, as if the
						// clip had started when 5 s remained.
						fTime = m_fAudioDurationHurry - m_pQuestionData.GetTimeLeft();
					}

					pSource.time = fTime;
				}
			}
			else
			{
				OktAudioList.Stop("time-countdown");

				AudioSource pSource = OktAudioList.Play("time-running");

				if(pSource != null)
				{
					float fTime = 0;

					if(m_pQuestionData != null)
					{
						float fTimeLeft = m_pQuestionData.GetTimeLeft();
						// With a 2 s loop and 7.3 s left, 7.3 % 2 = 1.3, so playback starts at 0.7
						// s and each loop boundary falls on a whole multiple of 2 s remaining.
						fTime = m_fAudioDurationNormal - (fTimeLeft % m_fAudioDurationNormal);
					}

					pSource.time = fTime;
				}
			}
		}
		else
		{
			// Dropping the question data stops Update from polling, so the timer audio stays
			// silent until the next OnQuestionStarted.
			m_pQuestionData = null;

			OktAudioList.Stop("time-countdown", 0.2f);
			OktAudioList.Stop("time-running", 0.2f);
		}
	}

	/// <summary>
	/// Pausing fades both timer clips but keeps m_bIsInHurry. Resuming passes that state back to
	/// SetInHurry, which recomputes the offset from the current time left. With no saved state,
	/// nothing restarts.
	/// </summary>
	public void SetTimerAudioPaused(bool bPaused)
	{
		if(bPaused)
		{
			OktAudioList.GetInstance().StopAudio("time-countdown", 0.3f);
			OktAudioList.GetInstance().StopAudio("time-running", 0.3f);
		}
		else
		{
			if(m_bIsInHurry != null)
			{
				SetInHurry(m_bIsInHurry.Value);
			}
		}
	}

	#region Trigger Management
	protected void RegisterTrigger()
	{
		// Event names are the enum member names as strings; CancelTrigger hands this instance to
		// RemoveEvent to unregister them.
		OktTriggerManager.AddEvent(TriggerManager.EVENT.OnMissionStarted.ToString(), OnMissionStarted);
		OktTriggerManager.AddEvent(TriggerManager.EVENT.OnMissionFinish.ToString(), OnMissionFinish);
		OktTriggerManager.AddEvent(TriggerManager.EVENT.OnQuestionStarted.ToString(), OnQuestionStarted);
		OktTriggerManager.AddEvent(TriggerManager.EVENT.OnQuestionAnswered.ToString(), OnQuestionAnswered);
		OktTriggerManager.AddEvent(TriggerManager.EVENT.OnPowerupUsed.ToString(), OnPowerupUsed);
		OktTriggerManager.AddEvent(TriggerManager.EVENT.OnQuestionPaused.ToString(), OnQuestionPaused);
		OktTriggerManager.AddEvent(TriggerManager.EVENT.OnPanelOnClose.ToString(), OnPanelOnClose);
		OktTriggerManager.AddEvent(TriggerManager.EVENT.OnPanelOnWake.ToString(), OnPanelOnWake);
		OktTriggerManager.AddEvent(TriggerManager.EVENT.OnPanelAfterWake.ToString(), OnPanelAfterWake);
		OktTriggerManager.AddEvent(TriggerManager.EVENT.OnGameRestart.ToString(), OnGameRestart);

		// Minigames.
		OktTriggerManager.AddEvent(TriggerManager.EVENT.OnMinigameStart.ToString(), OnMinigameStart);
		OktTriggerManager.AddEvent(TriggerManager.EVENT.OnMinigameCountDown.ToString(), OnMinigameCountDown);
		OktTriggerManager.AddEvent(TriggerManager.EVENT.OnMinigamePlayerStep.ToString(), OnMinigamePlayerStep);
		OktTriggerManager.AddEvent(TriggerManager.EVENT.OnMinigamePlayerCollide.ToString(), OnMinigamePlayerCollide);
		OktTriggerManager.AddEvent(TriggerManager.EVENT.OnMinigameJavelinLand.ToString(), OnMinigameJavelinLand);
		OktTriggerManager.AddEvent(TriggerManager.EVENT.OnMinigameJavelinLaunch.ToString(), OnMinigameJavelinLaunch);
		OktTriggerManager.AddEvent(TriggerManager.EVENT.OnMinigamePlayerActionStart.ToString(), OnMinigamePlayerActionStart);
		OktTriggerManager.AddEvent(TriggerManager.EVENT.OnMinigamePlayerActionFinish.ToString(), OnMinigamePlayerActionFinish);
		OktTriggerManager.AddEvent(TriggerManager.EVENT.OnMinigameFinish.ToString(), OnMinigameFinish);
	}

	protected void CancelTrigger()
	{
		OktTriggerManager.RemoveEvent(this);
	}
	#endregion

	#region OnMissionStarted
	protected void OnMissionStarted(OktTriggerEvent pEvent)
	{
		QuizUtility.PlayBGM("theme-quiz1");
	}
	#endregion

	#region OnMissionFinish
	/// <summary>
	/// Challenge missions get no jingle, zero stars get the defeat sound, and any stars get the
	/// victory sound, with the bonus sound added at Defs.MISSION_MAX_STAR. Without a MissionData
	/// parameter, stars stay 0 and defeat is chosen.
	/// </summary>
	protected void OnMissionFinish(OktTriggerEvent pEvent)
	{
		int iStars = 0;
		bool bIsHighday = false;
		if(pEvent.HasParam<MissionData>(0))
		{
			MissionData pMission = pEvent.GetParam<MissionData>(0);

			iStars = pMission.GetStars();

			if(pMission.GetMissionType() == MISSION_TYPE.Challenge)
			{
				bIsHighday = true;
			}
		}

		// PlayBGM receives null before the jingles, which the scheduler plays 0.5 s later.
		QuizUtility.PlayBGM(null);

		string sAudio = string.Empty;
		string sAudioBonus = null;

		if(bIsHighday)
		{
			sAudio = null;
		}
		else if(iStars <= 0)
		{
			sAudio = "defeat-sound1";
		}
		else
		{
			sAudio = "victory-sound1";

			if(iStars >= Defs.MISSION_MAX_STAR)
			{
				sAudioBonus = "victory-sound2";
			}
		}

		Scheduler.Execute(()=>{
			OktAudioList.Play(sAudio, 1);
			OktAudioList.Play(sAudioBonus, 1);
		}, 0.5f);
	}
	#endregion

	#region OnQuestionStarted
	protected void OnQuestionStarted(OktTriggerEvent pEvent)
	{
		if(pEvent.HasParam<QuestionData>(0))
		{
			m_pQuestionData = pEvent.GetParam<QuestionData>(0);
		}
	}
	#endregion

	#region OnQuestionAnswered
	protected void OnQuestionAnswered(OktTriggerEvent pEvent)
	{
		// Ends the timer audio and clears the question data before the answer sound plays.
		SetInHurry(null);

		if(pEvent.HasParam<QuestionData>(0))
		{
			QuestionData pQuestionData = pEvent.GetParam<QuestionData>(0);

			if(pQuestionData.IsSelectedAnswerCorrect())
			{
				OktAudioList.Play("answer-correct");
			}
			else
			{
				OktAudioList.Play("answer-incorrect");
			}
		}
	}
	#endregion

	#region OnPowerupUsed
	/// <summary>
	/// Unknown power-ups play nothing. BonusTime also ends the timer audio and drops the question
	/// data, so Update idles until the next OnQuestionStarted.
	/// </summary>
	protected void OnPowerupUsed(OktTriggerEvent pEvent)
	{
		if(pEvent.HasParam<POWER_UP>(0))
		{
			POWER_UP iPowerup = pEvent.GetParam<POWER_UP>(0);
			string sAudio = string.Empty;

			switch(iPowerup)
			{
				case POWER_UP.Skip:
				sAudio = "item-skip";
				break;
				case POWER_UP.BonusTime:
				sAudio = "item-time";
				break;
				case POWER_UP.Eliminate:
				sAudio = "item_cut_01";
				break;
				case POWER_UP.Tip:
				sAudio = "item-tip";
				break;
				default:
				sAudio = string.Empty;
				break;
			}

			if(!string.IsNullOrEmpty(sAudio))
			{
				OktAudioList.Play(sAudio);
			}

			if(iPowerup == POWER_UP.BonusTime)
			{
				SetInHurry(null);
			}
		}
	}
	#endregion

	#region OnQuestionPaused
	protected void OnQuestionPaused(OktTriggerEvent pEvent)
	{
		bool bPaused = pEvent.GetParam<bool>(0);

		SetTimerAudioPaused(bPaused);
	}
	#endregion

	#region OnPanelOnClose
	/// <summary>
	/// Closing the question popup ends the timer audio; closing the PvP summary or opponent's-turn
	/// popup restores the main theme.
	/// </summary>
	protected void OnPanelOnClose(OktTriggerEvent pEvent)
	{
		if(pEvent.HasParam<UIOktPanel>(0))
		{
			UIOktPanel pPanel = pEvent.GetParam<UIOktPanel>(0);

			if(pPanel is GameplayQuestionPopup)
			{
				SetInHurry(null);
			}
			else if(pPanel is SummaryPvpPopup)
			{
				// Play BGM when the game end screen goes out of the view.
				QuizUtility.PlayBGM("theme-main1");
			}
			else if(pPanel is OpponentsTurnPopup)
			{
				QuizUtility.PlayBGM("theme-main1");
			}

			// Every other popup plays the close sound; summary, walk and question popups are
			// excluded.
			if(pPanel is UIPopup)
			{
				if(pPanel is SummaryBasePopup || pPanel is PlayerWalkPopup || pPanel is GameplayQuestionPopup)
				{
					// Do nothing, these have special handling.
				}
				else
				{
					OktAudioList.Play("item_cut_02");
				}
			}
		}
	}
	#endregion

	#region OnPanelOnWake
	protected void OnPanelOnWake(OktTriggerEvent pEvent)
	{
		if(pEvent.HasParam<UIOktPanel>(0))
		{
			UIOktPanel pPanel = pEvent.GetParam<UIOktPanel>(0);
			if(pPanel is MissionMapWindow)
			{
				QuizUtility.PlayBGM("theme-main1");
			}
			else if(pPanel is StageSelectWindow)
			{
				QuizUtility.PlayBGM("theme-main1");
			}
			else if(pPanel is LevelUpPopup || pPanel is RewardPopup)
			{
				// Only when effects are enabled: music fades out over 0.5 s and the victory sound
				// plays. The resume is scheduled 0.5 s before that clip ends, so a 3 s clip
				// resumes the music at 2.5 s.
				if(ClbSound.IsSoundGroupEnabled(SOUND_GROUP.Sfx))
				{
					float fFadeDuration = 0.5f;

					MusicPlayer.Pause(fFadeDuration);

					OktAudioList.Play("victory-sound1");

					float fDuration = OktAudioList.GetInstance().GetAudioLength("victory-sound1");

					Scheduler.Execute(()=>{
						MusicPlayer.Resume(fFadeDuration);
					}, fDuration - fFadeDuration);
				}
			}
			else if(pPanel is PreMissionPopup)
			{
				OktAudioList.Play("cards-enter");
			}
			else if(pPanel is SummaryPvpPopup)
			{
				ChallengeData pChallengeData = MultiplayerManager.GetInstance().GetActiveChallenge();
				// In the REMATCH state, the result comes from GetLastChallenge instead of the
				// active challenge.
				if(pChallengeData != null && pChallengeData.GetState() == CHALLENGE_STATE.REMATCH)
				{
					pChallengeData = MultiplayerManager.GetInstance().GetActiveChallenge().GetLastChallenge();
				}

				if(pChallengeData != null)
				{
					// A draw is silent; otherwise victory or defeat depends on whether the winner
					// id equals the local player's id.
					if(pChallengeData.IsDraw())
					{
						// Do nothing.
					}
					else
					{
						string sAudio = string.Empty;
						if(pChallengeData.GetWinnerId() == PlayerDataManager.GetData().GetId())
						{
							sAudio = "victory-sound1";
						}
						else
						{
							sAudio = "defeat-sound1";
						}

						OktAudioList.Play(sAudio);
					}
				}
			}
			else if(pEvent.HasParam<SummaryPopup>(0))
			{
				SummaryPopup pPopup = pEvent.GetParam<SummaryPopup>(0);
				float fDuration = 0;
				if(ClbSound.IsSoundGroupEnabled(SOUND_GROUP.Sfx))
				{
					if(pPopup.GetViewMode() == SummaryBasePopup.MODE.Defeat)
					{
						fDuration = OktAudioList.GetInstance().GetAudioLength("defeat-sound1");
					}
					else if(pPopup.GetViewMode() == SummaryBasePopup.MODE.Victory)
					{
						float fDuration1 = OktAudioList.GetInstance().GetAudioLength("victory-sound1");
						float fDuration2 = OktAudioList.GetInstance().GetAudioLength("victory-sound2");

						fDuration = Mathf.Max(fDuration1, fDuration2);
					}
				}

				Scheduler.Execute(()=>{
					QuizUtility.PlayBGM("theme-main1");
				}, fDuration - 0.5f);
			}
		}
	}
	#endregion

	#region OnPanelAfterWake
	protected void OnPanelAfterWake(OktTriggerEvent pEvent)
	{
		// The home window's theme is started through the scheduler rather than directly.
		if(pEvent.HasParam<HomeWindow>(0))
		{
			Scheduler.Execute(()=>{
				QuizUtility.PlayBGM("theme-main1");
			});
		}
	}
	#endregion

	#region OnGameRestart
	protected void OnGameRestart(OktTriggerEvent pEvent)
	{
		// Destroying the object runs OnDestroy, which cancels the triggers.
		DestroyImmediate(this.gameObject);
	}
	#endregion

	#region OnMinigameStart
	protected void OnMinigameStart(OktTriggerEvent pEvent)
	{
		OktAudioList.Play("crowd-cheers-ambience");

		QuizUtility.PlayBGM("theme-minigames1");
	}
	#endregion

	#region OnMinigameCountDown
	protected void OnMinigameCountDown(OktTriggerEvent pEvent)
	{
		int iCountDown = pEvent.GetParam<int>(0);

		string sAudio = "countdown-beep";

		// Counts above zero beep; zero or below plays the start sound.
		if(iCountDown <= 0)
		{
			sAudio = "countdown-go";
		}

		OktAudioList.Play(sAudio);
	}
	#endregion

	#region OnMinigamePlayerStep
	protected void OnMinigamePlayerStep(OktTriggerEvent pEvent)
	{
		string sAudio = UtilityScript.GetRandomValue<string>(new string[] { "footstep-01", "footstep-02" });

		OktAudioList.Play(sAudio);
	}
	#endregion

	#region OnMinigamePlayerCollide
	protected void OnMinigamePlayerCollide(OktTriggerEvent pEvent)
	{
		OktAudioList.Play("hurdle-collision");
	}
	#endregion

	#region OnMinigameJavelinLaunch
	protected void OnMinigameJavelinLaunch(OktTriggerEvent pEvent)
	{
		OktAudioList.Play("throw");
	}
	#endregion

	#region OnMinigameJavelinLand
	protected void OnMinigameJavelinLand(OktTriggerEvent pEvent)
	{
		OktAudioList.Play("ground-impact");
	}
	#endregion

	#region OnMinigamePlayerActionStart
	protected void OnMinigamePlayerActionStart(OktTriggerEvent pEvent)
	{
		OktAudioList.Play("crowd-cheers");
	}
	#endregion

	#region OnMinigamePlayerActionFinish
	protected void OnMinigamePlayerActionFinish(OktTriggerEvent pEvent)
	{
		OktAudioList.Play("crowd-cheers");
	}
	#endregion

	#region OnMinigameFinish
	protected void OnMinigameFinish(OktTriggerEvent pEvent)
	{
		// Fades out the ambience started in OnMinigameStart.
		OktAudioList.Stop("crowd-cheers-ambience", 0.3f);
	}
	#endregion
}
