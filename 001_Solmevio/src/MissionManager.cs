/*
 * Runs one quiz round from its start to its result. A static factory builds the question list and
 * calls Start, which clears energy and ad offers before InitQuestionPopup loads settings, easy
 * mode and per-round power-up counts and opens the question popup. Each call to GetUpdatedState
 * moves the STATE machine at most one step: opening animation, asset wait, reading time,
 * answering, a short pause, then the next question. Along the way DoAnswer, OnTimeEnd and the
 * power-ups update shared counters. Once the index passes the last question or the wrong limit is
 * hit, FinishMission scores the run, updates stored and world stars, and hands off to the daily
 * reward or the summary popup.
 */
using Solmevio;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using Solmevio.QATools;
using Solmevio.Patterns;
using Solmevio.Utils;
using Solmevio.Localization;

//----------------------------------------------------------
/// <summary>
/// Class Manager to mission.
/// </summary>
public class MissionManager
{
    /// <summary>
    /// Steps of the state machine in GetUpdatedState; after AnimateNext the cycle goes back to
    /// AnimateOpen for each remaining question, or ends in Dead.
    /// </summary>
    public enum STATE
    {
        None = 0,
        AnimateOpen,   // Playing the UI initial animation
        WaitAssets,    // Wait for the assets to has been downloaded
        Prepare,       // Prepare the question, showing it for player to read
        WaitAnswer,    // Waiting The answer and count score
        PrepareNext,   // Play a wait answer/eliminate animation
        AnimateNext,   // Animate question for next
        /// <summary>
        /// Terminal state, reached only from AnimateNext once IsGameEnded holds and the popup has
        /// been closed.
        /// </summary>
        Dead 
    }

    /// <summary>
    /// Static constant defs.
    /// </summary>
    public const string INPUT_LOCK_KEY = "MissionManager";


    /// <summary>
    /// Variable Members.
    /// </summary>
    protected MissionData                           m_pMissionData = null;
    /// <summary>
    /// Indexed by m_iCurrentQuestion; SkipQuestion may replace entries in place, and
    /// GetCurrentScore walks the whole list, so it has to exist by the time scoring runs.
    /// </summary>
    protected List<QuestionData>                    m_lQuestions = null; // All questions of this mission
    
    /// <summary>
    /// Remaining uses of each power-up in the current round, refilled by ResetAvailablePowerup and
    /// lowered by UsePowerup; Match-limited entries are written once per manager, so they carry
    /// across questions.
    /// </summary>
    protected readonly Dictionary<POWER_UP, int>    m_dPowerupsAvailable = new Dictionary<POWER_UP, int>();

    /// <summary>
    /// Seconds the question is shown before its answer timer starts; IsReady compares the stopwatch
    /// against it.
    /// </summary>
    protected float                                 m_fDefsPrepareReadDuration = 0.0f;
    /// <summary>
    /// If a correct answer comes within this many seconds of the timer start, GetCurrentScore gives
    /// the full maximum; 0 turns the rule off.
    /// </summary>
    protected float                                 m_fDefsDurationOffsetMax = 0.0f;
    /// <summary>
    /// If a correct answer leaves this many seconds or fewer on the timer, GetCurrentScore gives
    /// only the minimum; 0 turns the rule off.
    /// </summary>
    protected float                                 m_fDefsDurationOffsetMin = 0.0f;
    /// <summary>
    /// Score range for one correct answer; GetCurrentScore interpolates between the two by the
    /// fraction of time left.
    /// </summary>
    protected float                                 m_fDefsScoreMin = 0.0f;
    protected float                                 m_fDefsScoreMax = 0.0f;
    /// <summary>
    /// Seconds that UseBonusTime steps the question timer back.
    /// </summary>
    protected float                                 m_fDefsPowerupBonusTime = 0.0f;
    protected float                                 m_fDefsPowerupTipDuration = 0.0f;
    /// <summary>
    /// Count of wrong-answer indexes EliminateAnswer draws and passes to the popup per use.
    /// </summary>
    protected int                                   m_iDefsPowerupEliminateAmount = 0;
    /// <summary>
    /// Rank table that GetClearRank indexes by the number of correct answers.
    /// </summary>
    protected int[]                                 m_vDefsRank = null;
    /// <summary>
    /// Limit rule and amount per power-up, both filled by InitDefs for every POWER_UP value; they
    /// stay null until InitDefs finds settings, and ResetAvailablePowerup reads them.
    /// </summary>
    protected Dictionary<POWER_UP, POWER_UP_LIMIT_TYPE>     m_dPowerupsLimitType = null;
    protected Dictionary<POWER_UP, int>                     m_dPowerupsLimitAmount   = null;
    /// <summary>
    /// Seconds of question time after which easy mode eliminates answers on its own;
    /// GetUpdatedState ignores values of 0.1 or less.
    /// </summary>
    protected float                                 m_fEasyModeEliminateAfter = 0.0f;
  
    /// <summary>
    /// Reaches GetTotal() once the round has moved past its last question, which is what
    /// IsLastQuestion tests.
    /// </summary>
    protected int                                   m_iCurrentQuestion = 0;
    /// <summary>
    /// Time-outs count as wrong too, and this count alone decides IsWrongReached.
    /// </summary>
    protected int                                   m_iWrongAnswer        = 0;
    protected int                                   m_iCorrectAnswer         = 0;

    protected STATE                                 m_eState        = STATE.None;
    /// <summary>
    /// One stopwatch shared by two phases: it times the reading period from WaitAssets to
    /// WaitAnswer, then the pause in PrepareNext, and it is reset before each.
    /// </summary>
    protected Stopwatch                             m_pTimer        = null;
    /// <summary>
    /// Set while a running tutorial holds the question timer, so the timer is restarted exactly
    /// once when the tutorial is gone.
    /// </summary>
    protected bool                                  m_bWasPausedForTutorial = false;

    /// <summary>
    /// Per-question scores, rebuilt by every GetCurrentScore call; null until the first call.
    /// </summary>
    protected int[]                                 m_vScores       = null;
    
    protected bool                                  m_bEasyModeEnabled = false;
    /// <summary>
    /// The question easy mode last eliminated answers on; comparing with it keeps the automatic
    /// elimination to one per question.
    /// </summary>
    protected QuestionData                          m_pEasyModeEliminated = null;
    /// <summary>
    /// A non-null popup makes Start ignore further calls; AnimateNext clears it when the round
    /// ends.
    /// </summary>
    protected GameplayQuestionPopup                 m_pPopup           = null;
    /// <summary>
    /// The last tip popup opened by ShowTip, kept so CloseTip can close it.
    /// </summary>
    protected UIPopup                               m_pTipPopup        = null;

    //--------------------------------
    /// <summary>
    /// Constructor.
    /// </summary>
    public MissionManager()
    {
        // Created stopped; OnEndUIAnimation and the exit from WaitAnswer reset and start it.
        m_pTimer = new Stopwatch();
    }

    //--------------------------------
    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="lQuestions">The list of questions for this mission</param>
    public MissionManager(List<QuestionData> lQuestions):this()
    {
        // This overload sets no MissionData, so IsMultiplayer is false, FinishMission skips the
        // stored-star updates, and the run ends in the daily or single-player branch.
        m_lQuestions = lQuestions;
    }

    //--------------------------------
    /// <summary>
    /// Starts a mission
    /// </summary>
    public void Start()
    {
        if (m_pPopup == null)           // Avoid two or more quiz start up
        {
            // Energy is checked unless this is a multiplayer mission whose active challenge exists
            // and has left the NONE state.
            bool bCheckEnergy = true;

            // Check if there is a multiplayer mission running
            if (IsMultiplayer() && MultiplayerManager.GetInstance().GetActiveChallenge() != null && MultiplayerManager.GetInstance().GetActiveChallenge().GetState() != CHALLENGE_STATE.NONE)
            {
                bCheckEnergy = false;
            }

            // Multiplayer rounds open the popup directly, with no energy check or ad offer.
            if (IsMultiplayer())
            {
                InitQuestionPopup();
            }
            else
            {
                StartSinglePlayer(bCheckEnergy);
            }

        }
    }

    /// <summary>
    /// Decides how a single-player round may begin: without energy it offers a reward ad or the
    /// no-energy popup, otherwise it may offer an optional ad first; a daily question skips both
    /// the energy check and the offer.
    /// </summary>
    void StartSinglePlayer(bool bCheckEnergy)
    {
        GenericPopup popup;

        // All three must hold for the no-energy path; a daily question always takes the second
        // branch.
        if (PlayerDataManager.GetData().HasEnergy() == false && bCheckEnergy == true && PlayerDataManager.Instance.DailyQuestion == false)
        {
            // If the "No_More_Lives" event cannot be shown, the player only gets the no-energy
            // popup and no round starts.
            if (OktDirect.AdSystem.CanShowEvent("No_More_Lives", 1f))
            {
                popup = GenericPopup.Spawn();
                // The popup is spawned, hidden and then queued, so it shows through the popup
                // queue rather than at once.
                popup.Hide();
                popup.ReadyYesCancel(Lokaki.GetText("str_question_time_title"),
                    Lokaki.GetText("str_watch_ad_to_get_energy_description"),
                    sConfirm: null, sCancel: null,
                    delConfirm: () =>
                    {
                        // The round starts only once the ad has been watched to its end.
                        OktDirect.AdSystem.ShowRewardAd("No_More_Lives", (sServiceName, completed, reward) =>
                        {
                            if (completed == Solmevio.AdSystem.OktAdSystem.AdResult.SUCCESS)
                            {
                                InitQuestionPopup();
                            }
                        });
                    },
                    delCancel: () =>
                    {
                        // Declining reports the refused offer and falls back to the no-energy
                        // popup, so no round starts.
                        TriggerManager.Instance.TriggerOnRewardedAdOffer("No_More_Lives", false);
                        UIPopupManager.OpenPopup<NoEnergyPopup>();
                    });
                popup.Queue(-5);
            }
            else
            {
                UIPopupManager.OpenPopup<NoEnergyPopup>();
            }
        }
        else
        {
            // With energy a "Pre_Question" ad may be offered; the daily question never sees it.
            if (OktDirect.AdSystem.CanShowEvent("Pre_Question", 0.35f) && PlayerDataManager.Instance.DailyQuestion == false)
            {
                Action aYes, aCancel;
                aYes = () => {
                    // The callback starts the round whatever the ad result, with bQueue true so
                    // the popup is queued rather than opened.
                    OktDirect.AdSystem.ShowRewardAd("Pre_Question", (sServiceName, completed, reward) => { 
                        InitQuestionPopup(true);
                    });
                };
                aCancel = () => {
                    // Declining reports the refused offer and opens the round at once.
                    TriggerManager.Instance.TriggerOnRewardedAdOffer("Pre_Question", false);
                    InitQuestionPopup();
                };
                popup = GenericPopup.SpawnYesCancel(Lokaki.GetText("str_question_time_title"),Lokaki.GetText("str_question_time_description"), null,null,aYes,aCancel);
            }
            else
            {
                // With no offer the round opens directly.
                InitQuestionPopup();
            }
        }
    }

    //--------------------------------
    /// <summary>
    /// Initializes the defines for this mission
    /// </summary>
    protected void InitDefs()
    {
        // Loads the round's tuning from game settings; if settings are missing every field keeps
        // its previous value, so on a fresh manager the floats stay 0 and the limit dictionaries
        // stay null.
        GameSettingsData pData = GameManager.GetSettings();

        if (pData == null)
        {
            return;
        }

        m_fDefsPrepareReadDuration  = pData.GetQuestionPrepareDuration();
        m_fDefsDurationOffsetMax    = pData.GetQuestionScoreDurationOffsetMax();
        m_fDefsDurationOffsetMin    = pData.GetQuestionScoreDurationOffsetMin();
        m_fDefsScoreMin = pData.GetQuestionScoreCorrectMin();
        m_fDefsScoreMax = pData.GetQuestionScoreCorrectMax();
        m_vDefsRank     = pData.GetQuestionScoreRank();

        m_fDefsPowerupBonusTime     = pData.GetPowerupBonusTime();
        m_fDefsPowerupTipDuration   = pData.GetPowerupTipDuration();
        m_iDefsPowerupEliminateAmount = pData.GetPowerupEliminateAmount();

        // One entry is written per POWER_UP value, so ResetAvailablePowerup finds a key for any
        // enum value it looks up.
        POWER_UP[] vType = UtilityScript.GetEnumValues<POWER_UP>();
        m_dPowerupsLimitType    = new Dictionary<POWER_UP, POWER_UP_LIMIT_TYPE>(vType.Length);
        m_dPowerupsLimitAmount  = new Dictionary<POWER_UP, int>(vType.Length);
        for (int i = 0; i < vType.Length; i++)
        {
            POWER_UP eType = vType[i];

            m_dPowerupsLimitType[eType] = pData.GetPowerupLimitType(eType); 
            m_dPowerupsLimitAmount[eType] = pData.GetPowerupLimitAmount(eType);
        }

        m_fEasyModeEliminateAfter = pData.GetEasyModeEliminateAfter();
    }

    //--------------------------------
    /// <summary>
    /// Initializes the easy mode mission settings
    /// </summary>
    protected void InitEasyMode()
    {
        bool bEasyModeEnabled = false;

        // Checks if MP
        if (IsMultiplayer() == true)
        {
            bEasyModeEnabled = false;
        }
        // Check if Daily question
        else if (PlayerDataManager.Instance.DailyQuestion == true)
        {
            bEasyModeEnabled = false;
        }
        else
        {

            // Checks if the player is in tutorial, he shouldn't have easymode at all.
            // Short circuit evaluation assures that players who didn't see cards tutorial yet won't be affected.
            if (PlayerDataManager.GetData().GetTutorialData().IsCompleted(TUTORIAL_TYPE.PowerUpEliminate)
                && Solmevio.PlayerSegmentSystem.PlayerSegmentSystem.HasTag("EasyMode"))
            {
                bEasyModeEnabled = true;
            }
        }

        // Computed once per InitQuestionPopup and read by the WaitAnswer step of GetUpdatedState.
        m_bEasyModeEnabled = bEasyModeEnabled;
    }
    //--------------------------------
    /// <summary>
    /// Gets the state.
    /// </summary>
    /// <returns></returns>
    public STATE GetState()
    {
        return m_eState;
    }
    
    //--------------------------------
    /// <summary>
    /// Gets the updated state.
    /// </summary>
    /// <returns></returns>
    public STATE GetUpdatedState()
    {
        // Returns the state after this call's step; nothing advances by itself, so the round only
        // moves as often as this is called.
        if (m_eState == STATE.AnimateOpen)
        {
            // The popup's open animation has to finish before the asset step starts.
            if (m_pPopup != null && !m_pPopup.IsAnimating())
            {
                SetState(STATE.WaitAssets);
            }
        }
        else if (m_eState == STATE.WaitAssets)
        {
            QuestionData pQuestion = GetCurrentQuestion();

            // When the download call returns true nothing advances here, so the state stays
            // WaitAssets for this call; only a failed download or a non-image question moves on.
            bool bAdvanceState = false;
            
            // Not done yet ?
            if (pQuestion != null && pQuestion.IsImageQuestion())
            {
                // Starts the downloading and proceeds to next state. Proceed on complete.
                if (m_pPopup.StartDownloadQuestion(pQuestion))
                {
                    // callback for completion
                }
                else
                {
                    // There was an error downloading, skip to next state
                    bAdvanceState = true;
                }

            }
            // Not an image question advance to next state
            else
            {
                bAdvanceState = true;
            }

            // State advance point
            if(bAdvanceState)
            {
                // Set some update states
                OnEndUIAnimation();
                // The stopwatch restarted just above now times the reading period checked by
                // IsReady, and input is locked so nothing can be tapped while the question is
                // read.
                SetState(STATE.Prepare);
                TriggerManager.Instance.TriggerOnQuestionStarted(GetCurrentQuestion());
                if (UIOktCamera.HasInstance())
                {
                    UIOktCamera.GetInstance().LockInput(INPUT_LOCK_KEY);
                }
            }

        }
        else if (m_eState == STATE.Prepare)
        {
            // When time to Prepare is reached, allow player to answer
            if (IsReady())
            {
                // Answering opens: input is unlocked under the same key that locked it.
                SetState(STATE.WaitAnswer);

                if (UIOktCamera.HasInstance())
                {
                    UIOktCamera.GetInstance().UnlockInput(INPUT_LOCK_KEY);
                }
            }
        }
        else if (m_eState == STATE.WaitAnswer)
        {
            if (IsFinished())
            {
                // Input is locked again for the pause between questions.
                if (UIOktCamera.HasInstance())
                {
                    UIOktCamera.GetInstance().LockInput(INPUT_LOCK_KEY);
                }

                // Only a time-out goes through OnTimeEnd; a chosen answer has already been counted
                // by DoAnswer.
                if (!GetCurrentQuestion().HasTime())
                {
                    OnTimeEnd();
                }

                SetState(STATE.PrepareNext);
                // Restarted to time the PrepareNext pause.
                m_pTimer.Reset();
                m_pTimer.Start();
            }
            else
            {
                // pause the timer if tutorial is on screen.
                if (Tutorial.IsRunning())
                {
                    // The question timer is held while a tutorial runs; the flag makes the resume
                    // happen once, with TimerStart(false), after it ends.
                    GetCurrentQuestion().TimerPause();
                    m_bWasPausedForTutorial = true;
                }
                else if (m_bWasPausedForTutorial)
                {
                    GetCurrentQuestion().TimerStart(false);
                    m_bWasPausedForTutorial = false;
                }

                // Easy mode acts only when the threshold is above 0.1; for example with 8 seconds
                // set, once more than 8 seconds of question time have passed and an Eliminate use
                // remains this round, wrong answers are removed automatically.
                if (m_bEasyModeEnabled && m_fEasyModeEliminateAfter > 0.1f)
                {
                    float fTimePast = GetCurrentQuestion().GetTimePast();
                    if (fTimePast > m_fEasyModeEliminateAfter)
                    {
                        POWER_UP eType = POWER_UP.Eliminate;
                        
                        if (this.MayUsePowerup(eType) && m_pEasyModeEliminated != GetCurrentQuestion())
                        {
                            // The eliminate here leaves the inventory, the per-round count and the
                            // used event to the player's own use; it runs once per question.
                            m_pEasyModeEliminated = GetCurrentQuestion();
                            this.EliminateAnswer();
                            // The popup refreshes its power-up display after the automatic
                            // elimination.
                            m_pPopup.UpdatePowerups();
                        }
                    }
                }
            }
        }
        else if (m_eState == STATE.PrepareNext)
        {
            // Elapsed.Seconds is the whole-second part of the span, compared with the 2 seconds
            // from GetPrepareNextDuration, so the move happens once two full seconds have ticked.
            float fElapsed = (float)m_pTimer.Elapsed.Seconds;
            if (fElapsed >= GetPrepareNextDuration())
            {
                // If the round is over, GoToNextQuestion already runs FinishMission here, before
                // AnimateNext closes the popup.
                GoToNextQuestion();
                SetState(STATE.AnimateNext);
            }
        }
        else if (m_eState == STATE.AnimateNext)
        {
            // Waits for the next-question animation started by AnimateSetData to finish.
            if (m_pPopup != null && !m_pPopup.IsAnimating())
            {
                if (IsGameEnded())
                {
                    // Clearing the popup lets Start accept a new round, and the input lock from
                    // WaitAnswer is released.
                    m_pPopup.Close();
                    m_pPopup = null;

                    // Allow user to use the buttons again
                    if (UIOktCamera.HasInstance())
                    {
                        UIOktCamera.GetInstance().UnlockInput(INPUT_LOCK_KEY);
                    }

                    SetState(STATE.Dead);
                }
                else
                {
                    // With questions left the cycle returns to AnimateOpen, which leads to the
                    // asset wait for the new question.
                    SetState(STATE.AnimateOpen);
                }
            }
        }

        return GetState();
    }

    //--------------------------------
    /// <summary>
    /// Sets the state.
    /// </summary>
    /// <param name="eState">The state.</param>
    protected void SetState(STATE eState)
    {
        m_eState = eState;
    }

    //--------------------------------
    /// <summary>
    /// Inits the question popup.
    /// </summary>
    protected void InitQuestionPopup(bool bQueue = false)
    {
        // Fires with m_pMissionData, which is null for rounds built from a plain question list.
        TriggerManager.Instance.TriggerOnMissionStartedEvent(m_pMissionData);

        m_pPopup = UIPopupManager.GetPopup<GameplayQuestionPopup>(false);
        // Set even if no popup was found; GetUpdatedState then stays in AnimateOpen, since that
        // step needs a non-null popup.
        SetState(STATE.AnimateOpen);

        // Order matters: ResetAvailablePowerup reads the limit dictionaries that InitDefs builds.
        InitDefs();
        InitEasyMode();
        this.ResetAvailablePowerup();

        // Opens the question popup
        if (m_pPopup != null)
        {
            // A queued start hands this manager to the popup and queues it; a direct start opens
            // it with the manager.
            if (bQueue == false)
            {
                m_pPopup.Open(this);
            }
            else
            {
                m_pPopup.SetMissionManager(this);
                m_pPopup.Queue(0);
            }
        }
    }

    //--------------------------------
    /// <summary>
    /// Called on end ui animation.
    /// </summary>
    protected void OnEndUIAnimation()
    {
        // Starts the reading period measured by GetPrepareReadElapsed.
        m_pTimer.Reset();
        m_pTimer.Start();
    }

    //--------------------------------
    /// <summary>
    /// Determines if the question is ready for the player to answer
    /// </summary>
    /// <returns>If he is ready</returns>
    public bool IsReady()
    {
        // Once reading time is over, the question timer is started and stepped by the overshoot,
        // so a late call costs the player that time: with a 3-second reading period and a call at
        // 3.25 seconds, the timer starts 0.25 seconds in.
        float fElapsed = this.GetPrepareReadElapsed();
        if (fElapsed >= this.GetPrepareReadDuration())
        {
            QuestionData pQuestion = GetCurrentQuestion();

            // The guard lets only the first ready call start and step the timer; later calls just
            // return true.
            if (!pQuestion.IsTimerStarted() && !pQuestion.HasSelectedAnswer())
            {
                pQuestion.TimerStart();
                pQuestion.TimerStep(fElapsed - this.GetPrepareReadDuration());
            }

            return true;
        }

        return false;
    }

    //--------------------------------
    /// <summary>
    /// Determines if the timer or the answer selected reaches 0 or not
    /// </summary>
    /// <returns>If the question is finished</returns>
    public bool IsFinished()
    {
        // With no current question this never reports finished.
        QuestionData pQuestion = this.GetCurrentQuestion();

        if (pQuestion != null)
        {
            if (!pQuestion.HasTime() || pQuestion.HasSelectedAnswer())
            {
                return true;
            }
        }

        return false;
    }

    //--------------------------------
    /// <summary>
    /// Callback for time ends
    /// </summary>
    protected void OnTimeEnd()
    {
        // When the "Time_Over" event can be shown, the question popup is closed and a yes/cancel
        // popup is queued; either choice records the wrong answer, highlights the correct one,
        // fires the answered event and reopens the question popup.
        if(OktDirect.AdSystem.ValidateOktAdSystem() && OktDirect.AdSystem.CanShowEvent("Time_Over", 1f))
        {
            GameplayQuestionPopup pPopup = UIPopupManager.GetPopup<GameplayQuestionPopup>(true);
            GenericPopup.SpawnForQueue(delegate(UIPopup popup)
            {
                GenericPopup pGenericPopup = (GenericPopup)popup;
                pGenericPopup.ReadyYesCancel(Lokaki.GetText("str_question_time_title"),
                                                    Lokaki.GetText("str_question_time_description"),
                                                    sConfirm: null,sCancel: null,
                                                    delConfirm: () => {
                                                        OktDirect.AdSystem.ShowRewardAd("Time_Over",delegate(string sServiceName, global::Solmevio.AdSystem.OktAdSystem.AdResult pResult, global::Solmevio.AdSystem.Config.RewardInfo pReward) {
                                                            // On confirm this runs in the ad callback whatever
                                                            // its result.
                                                            m_iWrongAnswer++;
                                                            this.MarkCorrectAnswer();
                                                            TriggerManager.Instance.TriggerOnQuestionAnswered(GetCurrentQuestion());
                                                            pPopup.Open(this);
                                                        });
                                                    },delCancel:() => {
                                                        m_iWrongAnswer++;
                                                        MarkCorrectAnswer();
                                                        TriggerManager.Instance.TriggerOnQuestionAnswered(GetCurrentQuestion());
                                                        // The cancel path also reports the refused ad offer.
                                                        TriggerManager.Instance.TriggerOnRewardedAdOffer("Time_Over", false);
                                                        pPopup.Open(this);
                                                    });
                pGenericPopup.Open();
            });
            pPopup.Close();
        }
        else
        {
            // Without an ad offer the time-out is recorded at once, with the same three steps.
            m_iWrongAnswer++;
            this.MarkCorrectAnswer();
            TriggerManager.Instance.TriggerOnQuestionAnswered(GetCurrentQuestion());
        }
    }

    //--------------------------------
    /// <summary>
    /// Gets the prepare read elapsed.
    /// </summary>
    /// <returns></returns>
    public float GetPrepareReadElapsed()
    {
        // TotalSeconds keeps the fraction, so the reading period can end between whole seconds.
        return (float)m_pTimer.Elapsed.TotalSeconds;
    }

    //--------------------------------
    /// <summary>
    /// Gets the prepare read duration.
    /// </summary>
    /// <returns></returns>
    public float GetPrepareReadDuration()
    {
        return m_fDefsPrepareReadDuration;
    }

    //--------------------------------
    /// <summary>
    /// Gets the prepare next duration.
    /// </summary>
    /// <returns></returns>
    protected float GetPrepareNextDuration()
    {
        // Fixed 2-second pause between an answer and the next question.
        float fDuration = 2;

        return fDuration;
    }

    //--------------------------------
    /// <summary>
    /// Return the current question.
    /// </summary>
    /// <returns>The current question</returns>
    public QuestionData GetCurrentQuestion()
    {
        // Null when there is no list or the index is out of range, including after the round has
        // moved past its last question.
        if (m_lQuestions != null)
        {
            if (m_iCurrentQuestion < 0 || m_iCurrentQuestion >= m_lQuestions.Count)
            {
                return null;
            }

            return m_lQuestions[m_iCurrentQuestion];
        }

        return null;
    }

    //--------------------------------
    /// <summary>
    /// Gets the index of the current question.
    /// </summary>
    /// <returns></returns>
    public int GetCurrentQuestionIndex()
    {
        return m_iCurrentQuestion;
    }

    //--------------------------------
    /// <summary>
    /// Answers the specified question with the iSelectedIndex Answer
    /// </summary>
    /// <param name="iSelectedIndex">The iSelected index.</param>
    public void DoAnswer(int iSelectedIndex)
    {
        QuestionData pQuestion = GetCurrentQuestion();
        // Only the first answer to a question is taken; later taps are ignored.
        if (pQuestion != null && !pQuestion.HasSelectedAnswer())
        {
            Answer pAnswer = pQuestion.GetAnswer(iSelectedIndex);

            // An index with no answer leaves the question unanswered and fires no event, yet the
            // popup still gets the correctness check below.
            if (pAnswer != null)
            {
                pQuestion.SetSelectedAnswer(pAnswer);
                
                TriggerManager.Instance.TriggerOnQuestionAnswered(pQuestion);
            }

            if (m_pPopup != null)
            {
                // The counters only move here when a popup is set; a wrong pick also lights up the
                // correct answer through MarkCorrectAnswer.
                bool bIsCorrect = GetCurrentQuestion().IsSelectedAnswerCorrect();

                if (bIsCorrect)
                {
                    m_pPopup.SetAnswerState(iSelectedIndex, GameplayQuestionPopup.BUTTON_STATE.Correct, true);
                    m_iCorrectAnswer++;
                }
                else
                {
                    m_pPopup.SetAnswerState(iSelectedIndex, GameplayQuestionPopup.BUTTON_STATE.Wrong, true);

                    m_iWrongAnswer++;
                    MarkCorrectAnswer();
                }
            }
        }
    }

    //--------------------------------
    /// <summary>
    /// Sets the popup to Mark Correct answer
    /// </summary>
    protected void MarkCorrectAnswer()
    {
        // Highlights the first answer IsCorrect accepts; m_pPopup is used directly, so a popup has
        // to be set whenever a current question exists.
        QuestionData pQuestion = GetCurrentQuestion();
        if (pQuestion == null)
        {
            return;
        }

        int iAnswers = pQuestion.GetAnswersCount();
        for (int i = 0; i < iAnswers; i++)
        {
            Answer pAnswer = pQuestion.GetAnswer(i);

            if (pQuestion.IsCorrect(pAnswer))
            {
                // Found
                m_pPopup.SetAnswerState(i, GameplayQuestionPopup.BUTTON_STATE.Correct);
                break;
            }
        }

        return;
    }

    //--------------------------------
    /// <summary>
    /// Goes to next question.
    /// </summary>
    public void GoToNextQuestion()
    {
        // Reset powerups
        this.ResetAvailablePowerup();

        // Go to next
        m_iCurrentQuestion++;

        // The index moves before the end test, so IsGameEnded sees the new value: with 5
        // questions, leaving index 4 makes the index 5 and IsLastQuestion true.
        if (IsGameEnded())
        {
            FinishMission();
        }
        else
        {
            if (m_pPopup != null)
            {
                // Otherwise the popup animates in the next question's data, which AnimateNext
                // waits on.
                m_pPopup.AnimateSetData();
            }
        }

    }

    //--------------------------------
    /// <summary>
    /// When the game has ended return true here.
    /// </summary>
    /// <returns></returns>
    public bool IsGameEnded()
    {
        // The round ends when all questions are passed or the wrong limit is reached.
        return IsLastQuestion() || IsWrongReached();
    }

    //--------------------------------
    /// <summary>
    /// Determines if is the last question.
    /// </summary>
    /// <returns></returns>
    public bool IsLastQuestion()
    {
        // True only after the index moves past the final question, not while that question is on
        // screen.
        return m_iCurrentQuestion >= GetTotal();
    }
    
    //--------------------------------
    /// <summary>
    /// Determines if is reached the number of Wrongs allowed per mission.
    /// </summary>
    /// <returns></returns>
    public bool IsWrongReached()
    {
        int iAllowedMax;
        // Multiplayer allows as many wrong answers as there are questions, so only a fully wrong
        // run reaches the limit; single player stops at 3, time-outs included.
        if (this.IsMultiplayer() == true)
        {
            // Each player has a full line
            iAllowedMax = this.GetTotal();
        }
        else
        {
            iAllowedMax = 3;
        }

        if (GetWrongCount() >= iAllowedMax)
        {
            return true;
        }

        return false;
    }

    //--------------------------------
    /// <summary>
    /// Return the Wrong amount answered
    /// </summary>
    /// <returns></returns>
    public int GetWrongCount()
    {
        return m_iWrongAnswer;
    }

    //--------------------------------
    /// <summary>
    /// Return the correct amount answered
    /// </summary>
    /// <returns></returns>
    public int GetCorrectCount()
    {
        return m_iCorrectAnswer;
    }
    

    //--------------------------------
    /// <summary>
    /// Finishes the mission.
    /// </summary>
    public void FinishMission()
    {
        // Stays 0 when there is no mission data, so any starred result then counts as a first
        // victory.
        int iCurrentStars = 0;
        if (m_pMissionData != null)
        {
            iCurrentStars = m_pMissionData.GetStars();
        }

        // Recomputes score and rank, which also writes the per-question scores into
        // m_pMissionData.
        MissionData pMissionDataResult = GetMissionDataResult();
        bool bIsBeatingTheBestTime = false;
        bool bFirstVictory = false;

        // A first victory means the stored mission had no stars before this run (0, or -1 when
        // never played) and the result earns at least one.
        if (iCurrentStars <= 0 && pMissionDataResult.GetStars() > 0)
        {
            bFirstVictory = true;
        }


        // Stored data is overwritten only by a better result: more stars, or equal stars with a
        // higher score.
        if (m_pMissionData != null)
        {
            if (pMissionDataResult.GetStars() > m_pMissionData.GetStars())
            {
                // Sets the new star count
                m_pMissionData.SetStars(pMissionDataResult.GetStars());
                m_pMissionData.SetScore(pMissionDataResult.GetScore());
                bIsBeatingTheBestTime = true;
            }
            else if (pMissionDataResult.GetStars() == m_pMissionData.GetStars() && pMissionDataResult.GetScore() > m_pMissionData.GetScore())
            {
                // Same stars, but a better score
                m_pMissionData.SetScore(pMissionDataResult.GetScore());
                bIsBeatingTheBestTime = true;
            }
        }

        // Compute star for world, only if the mission has beaten the old best
        if (bIsBeatingTheBestTime)
        {
            WorldData pSelectedWorldData = SinglePlayerModeManager.GetInstance().GetSelectedWorld();
            int iNewStars = 0;
            if (pSelectedWorldData != null)
            {
                // Only stars above the stored best go to the world: stored 1 and result 3 give 2
                // new stars, and Mathf.Max turns a negative stored count into 0.
                iNewStars = pMissionDataResult.GetStars() - Mathf.Max(0, iCurrentStars);

                int iCurrentWorldStar = pSelectedWorldData.GetStars() + iNewStars;
                pSelectedWorldData.SetStars(iCurrentWorldStar);

                TriggerManager.Instance.TriggerOnWorldStarChanged(pSelectedWorldData, iNewStars);
            }

            // Add experience for the new stars
            if (iNewStars > 0)
            {
                // For example 2 new stars with a multiplier of 50 add 100 experience.
                int iExperienceAcumulator = iNewStars * GameManager.GetSettings().GetExperienceStarMultiplier();
                PlayerDataManager.Instance.AddExperience(iExperienceAcumulator);
            }
        }
        
        // Trigger finish mission event
        TriggerManager.Instance.TriggerOnMissionFinishEvent(pMissionDataResult);

        // Check if it is a multiplayer challenge mission
        if (IsMultiplayer())
        {
        }
        // Check if it is a daily question
        else if (PlayerDataManager.Instance.DailyQuestion)
        {
            // The daily question is used up whatever the result; a reward needs a correct answer.
            PlayerDataManager.Instance.ConsumeDailyQuestion();

            // If the question was answered correctly add a reward to the player
            if (GetCorrectCount() > 0)
            {
                // Integer Random.Range excludes the upper bound, so the roll is 1 to 3, or 2 to 3
                // with full energy, which keeps the energy reward from a player whose energy is
                // full.
                int rand = UnityEngine.Random.Range(PlayerDataManager.Data.IsEnergyFull()?2:1, 4);

                GiftData reward = null;

                switch (rand)
                {
                    case 1:
                        reward = new GiftData(ITEM_TYPE.Energy,ITEM_TYPE.Energy.ToString(),1);
                        break;
                    
                    case 2:
                        // One unit of a random POWER_UP value.
                        POWER_UP random = UtilityScript.GetRandomValue<POWER_UP>(UtilityScript.GetEnumValues<POWER_UP>());
                        reward = new GiftData(ITEM_TYPE.PowerUp, random.ToString(), 1);
                        break;
                    
                    case 3:
                    // The default shares the coin reward, so any other roll also pays coins.
                    default:
                        reward = new GiftData(ITEM_TYPE.Coin, ITEM_TYPE.Coin.ToString(), 100);
                        break;
                }

                // Add reward
                PlayerDataManager.Instance.GiveReward(reward);

                // Notify player
                RewardPopup flyingRewardPopup = UIPopupManager.GetPopup<RewardPopup>(false);
                flyingRewardPopup.AddReward(reward);
                flyingRewardPopup.Queue();

            }

            // Clearing the flag puts later Start calls back on the normal energy and ad checks;
            // the home window's daily entry is then disabled and progress saved.
            PlayerDataManager.Instance.DailyQuestion = false;
            if(UIWindowManager.GetCurrentWindow() is HomeWindow)
            {
                ((HomeWindow)UIWindowManager.GetCurrentWindow()).DisableDailyQuestion();
            }

            PlayerDataManager.Instance.SavePlayerProgress();
        }
        else
        {

            // Singleplayer
            SummaryPopup pPopup = UIPopupManager.GetPopup<SummaryPopup>(false);
            // The reused popup shows the first win text only on the result that pays it.
            pPopup.SetDescriptionVictory("");
            // Check if the player is victorious
            if (IsWrongReached())
            {
                // Defeat depends only on the wrong limit; finishing every question under it is a
                // victory even with some wrong answers.
                TriggerManager.Instance.TriggerOnMissionFailEvent(pMissionDataResult);

                pPopup.SetViewMode(SummaryPopup.MODE.Defeat);
            }
            else
            {
                TriggerManager.Instance.TriggerOnMissionCompleteEvent(pMissionDataResult, bIsBeatingTheBestTime, bFirstVictory);
                pPopup.SetViewMode(SummaryPopup.MODE.Victory);
                
                // The first-win text appears only on a first victory whose mission carries a
                // reward.
                if (bFirstVictory && pMissionDataResult.GetRewardQuantity() > 0)
                {
                    pPopup.SetDescriptionVictory(Lokaki.GetText("str_summary_popup_first_victory"));
                }
            }
            
            if (pPopup != null)
            {
                // GetMissionDataResult runs again here and recomputes the same score for the
                // summary.
                pPopup.SetPlayerData(PlayerDataManager.GetData());
                pPopup.SetMissionData(GetMissionDataResult());
                pPopup.Queue(0);
            }
        }
    }

    //--------------------------------
    /// <summary>
    /// Cheat to finish a mission with the specified amount of correct answers
    /// </summary>
    public void FinishMissionCheat(int iCorrectAmount)
    {
        // Rebuilds the counters and puts the index past the end, so IsGameEnded holds; with 5
        // questions and 3 requested, the first three get their correct answer and the other two a
        // wrong one, giving 3 correct and 2 wrong.
        m_iWrongAnswer = 0;
        m_iCorrectAnswer = 0;
        m_iCurrentQuestion = GetTotal();

        for (int i = 0; i < m_lQuestions.Count; i++)
        {
            QuestionData pQuestion = m_lQuestions[i];
            if (i < iCorrectAmount)
            {
                pQuestion.SetSelectedAnswer(pQuestion.GetCorrectAnswer());
                m_iCorrectAnswer++;
            }
            else
            {
                // For the rest, the first answer IsCorrect rejects is selected.
                int iAnswerCount = pQuestion.GetAnswersCount();
                for (int j = 0; j < iAnswerCount; j++)
                {
                    Answer pAnswer = pQuestion.GetAnswer(j);
                    if (!pQuestion.IsCorrect(pAnswer))
                    {
                        pQuestion.SetSelectedAnswer(pAnswer);
                        m_iWrongAnswer++;
                        break;
                    }
                }
            }
            
        }
        
        // After FinishMission, AnimateNext makes the next GetUpdatedState call close the popup and
        // reach Dead once it stops animating.
        FinishMission();

        SetState(STATE.AnimateNext);
    }

    //--------------------------------
    /// <summary>
    /// Get the total amount of question on this mission.
    /// </summary>
    /// <returns></returns>
    public int GetTotal()
    {
        if (m_lQuestions != null)
        {
            return m_lQuestions.Count;
        }

        return 0;
    }

    //--------------------------------
    /// <summary>
    /// Gets the current score of this mission
    /// </summary>
    /// <returns></returns>
    public int GetCurrentScore()
    {
        // Recomputes every question's score from its stored answer and time, so it can run at any
        // point; each call allocates a new array and pushes it to m_pMissionData, and it reads
        // m_lQuestions.Count, so the list has to exist.
        m_vScores = new int[m_lQuestions.Count];
        int iTotalScore = 0;

        float fMinScore     = m_fDefsScoreMin;
        float fMaxScore     = m_fDefsScoreMax;
        float fOffsetMax    = m_fDefsDurationOffsetMax;
        float fOffsetMin    = m_fDefsDurationOffsetMin;
        for (int i = 0; i < m_lQuestions.Count; i++)
        {
            QuestionData pQuestion = m_lQuestions[i];
            if (pQuestion != null)
            {
                if (pQuestion.IsSelectedAnswerCorrect())
                {
                    float fLeft = pQuestion.GetTimeLeft();
                    float fDuration = pQuestion.GetTotalDuration();
                    // Capping time left at the duration keeps the fraction at 1 or below even
                    // after bonus time pushed the timer past the full duration.
                    fLeft = Mathf.Min(fLeft, fDuration);

                    float fPast = fDuration - fLeft;
                    // For example duration 10 and 7 seconds left give a past of 3 and a fraction
                    // of 0.7; with a 100 to 200 range and neither rule firing, the score is 170.
                    float fLerp = fLeft / fDuration;

                    // With a 4-second offset the 3-second answer above would score the full 200.
                    if (fOffsetMax > 0 && fPast < fOffsetMax)
                    {
                        fLerp = 1;
                    }

                    // Checked second, so when both rules match the minimum wins.
                    if (fOffsetMin > 0 && fLeft <= fOffsetMin)
                    {
                        fLerp = 0;
                    }

                    int iRoundedScored = Mathf.RoundToInt(Mathf.Lerp(fMinScore, fMaxScore, fLerp));

                    iTotalScore += iRoundedScored;
                    m_vScores[i] = iRoundedScored;
                }
                else
                {
                    // Wrong or unanswered questions score 0; null entries keep the array's default
                    // of 0.
                    m_vScores[i] = 0;
                }
            }
        }

        if (m_pMissionData != null)
        {
            m_pMissionData.SetScores(this.GetCurrentScoreAll());
        }

        return iTotalScore;
    }

    //--------------------------------
    /// <summary>
    /// Get the score of all questions.
    /// </summary>
    /// <returns></returns>
    public int[] GetCurrentScoreAll()
    {
        return m_vScores;
    }
    
    //--------------------------------
    /// <summary>
    /// Gets the clear rank considering the correct answer made.
    /// </summary>
    public int GetClearRank()
    {
        // Hitting the wrong limit or having no rank table gives 0; otherwise, with a three-entry
        // table, 0 or 1 correct read index 0, 2 correct read index 1, and 3 or more read the last
        // entry.
        int iRankResult = 0;
        if (IsWrongReached())
        {
            iRankResult = 0;
        }
        else if (m_vDefsRank == null || m_vDefsRank.Length == 0)
        {
            iRankResult = 0;
        }
        else
        {
            int iCorrectCount = GetCorrectCount();
            if (iCorrectCount < m_vDefsRank.Length)
            {
                iRankResult = m_vDefsRank[iCorrectCount > 0 ? iCorrectCount - 1 : 0];
            }
            else
            {
                iRankResult = m_vDefsRank[m_vDefsRank.Length - 1];
            }
        }

        return iRankResult;
    }
    
    //--------------------------------
    /// <summary>
    /// This give result of this mission.
    /// </summary>
    /// <returns></returns>
    public MissionData GetMissionDataResult()
    {
        // The score runs first, so m_vScores and the stored per-question scores are current when
        // the result is built.
        int iScore = this.GetCurrentScore();
        int iRank = this.GetClearRank();

        MissionData pMissionData = new MissionData(m_pMissionData, iRank, iScore, 1);
        return pMissionData;
    }

#region Powerups
    /// <summary>
    /// Determines whether this the specified power up is available.
    /// </summary>
    /// <returns><c>true</c> if this instance is available the specified power up; otherwise, <c>false</c>.</returns>
    /// <param name="ePowerUp">Power up.</param>
    public bool IsPowerupAvailable(POWER_UP ePowerUp)
    {
        // True for every power-up; round limits are in MayUsePowerup and stock in
        // GetPowerupAmount.
        return true;
    }

    /// <summary>
    /// Gets the power up amount.
    /// </summary>
    /// <returns>The power up amount.</returns>
    /// <param name="ePowerUp">Power up.</param>
    public int GetPowerupAmount(POWER_UP ePowerUp)
    {
        // Inventory stock, separate from the per-round count in m_dPowerupsAvailable; 0 when there
        // is no inventory.
        int iAmount = 0;
        if (PlayerDataManager.Instance.GetInventory() != null)
        {
            iAmount = PlayerDataManager.Instance.GetInventory().GetPowerupAvailable(ePowerUp);
        }

        return iAmount;
    }

    //--------------------------------
    /// <summary>
    /// Get if there is a powerup available for use
    /// </summary>
    /// <param name="ePowerUp">The Type of the powerup searched</param>
    /// <returns>
    /// If it has some available to use
    /// </returns>
    public bool MayUsePowerup(POWER_UP ePowerUp)
    {
        // The indexer needs ResetAvailablePowerup to have written this key; a count of 0 or below
        // gives false.
        if (m_dPowerupsAvailable[ePowerUp] > 0)
        {
            return true;
        }

        return false;
    }

    //--------------------------------
    /// <summary>
    /// Uses a powerup. Consumes and use it.
    /// </summary>
    /// <param name="ePowerUp">The type of the powerup</param>
    /// <param name="bIgnoreConsume">Ignores consumption of the powerup</param>
    public bool UsePowerup(POWER_UP ePowerUp, bool bIgnoreConsume = false)
    {
        // Only a successful action charges the inventory (unless bIgnoreConsume), lowers the round
        // count and fires the used event; an unlisted type yields false and changes nothing.
        bool bResult = false;
        if (ePowerUp == POWER_UP.BonusTime)
        {
            bResult = this.UseBonusTime();
        }
        else if (ePowerUp == POWER_UP.Skip)
        {
            bResult = this.SkipQuestion();
        }
        else if (ePowerUp == POWER_UP.Eliminate)
        {
            bResult = this.EliminateAnswer();
        }
        else if (ePowerUp == POWER_UP.Tip)
        {
            bResult = this.ShowTip();
        }

        if (bResult)
        {
            if (!bIgnoreConsume)
            {
                PlayerDataManager.GetInstance().ConsumePowerUp(ePowerUp);
            }

            // A free use (the tutorial's) counts against the round too.
            m_dPowerupsAvailable[ePowerUp]--;

            TriggerManager.Instance.TriggerOnPowerupUsed(ePowerUp, m_pMissionData);
        }


        return bResult;
    }

    //--------------------------------
    /// <summary>
    /// Powerup to increase the time for the player to answer.
    /// </summary>
    public bool UseBonusTime()
    {
        // Works only while the player can answer; the negative step gives back
        // m_fDefsPowerupBonusTime seconds.
        if (GetState() == STATE.WaitAnswer)
        {
            float fDecreaseAmount = m_fDefsPowerupBonusTime;

            QuestionData pQuestion = this.GetCurrentQuestion();
            pQuestion.TimerStep(-fDecreaseAmount);

            return true;
        }

        return false;
    }

    //--------------------------------
    /// <summary>
    /// Powerup to skip a question (change to a new one)
    /// </summary>
    public bool SkipQuestion()
    {
        // Swaps the current question for another of its theme, at the mission's difficulty, or 1
        // without mission data.
        if (SinglePlayerModeManager.GetInstance() != null)
        {
            long iTheme = this.GetCurrentQuestion().GetThemeId();

            QuestionData pNewQuestion;

            if (m_pMissionData != null)
            {
                pNewQuestion = SinglePlayerModeManager.GetInstance().GetThemeQuestion(iTheme, m_pMissionData.GetDifficult());
            }
            else
            {
                pNewQuestion = SinglePlayerModeManager.GetInstance().GetThemeQuestion(iTheme, 1);
            }


            // Redraws while the new id is already in the list; after six redraws the last draw is
            // kept without another check.
            bool bisDuplicated = true;

            int iLoopCount = 0;
            while (bisDuplicated)
            {
                bisDuplicated = false;
                foreach (QuestionData pQuestion in m_lQuestions)
                {
                    if (pQuestion.GetQuestionId() == pNewQuestion.GetQuestionId())
                    {
                        bisDuplicated = true;
                        break;
                    }
                }

                if (bisDuplicated)
                {
                    if (m_pMissionData != null)
                    {
                        pNewQuestion = SinglePlayerModeManager.GetInstance().GetThemeQuestion(iTheme, m_pMissionData.GetDifficult());
                    }
                    else
                    {
                        pNewQuestion = SinglePlayerModeManager.GetInstance().GetThemeQuestion(iTheme, 1);
                    }

                    iLoopCount++;
                    if (iLoopCount > 5)
                    {
                        break;
                    }
                }
            }

            // Lowering the index first makes the increment in GoToNextQuestion land on the same
            // slot, so the replacement gets reset power-ups and the next-question animation that
            // AnimateNext waits on.
            m_lQuestions[m_iCurrentQuestion] = pNewQuestion;
            m_iCurrentQuestion--;
            SetState(STATE.AnimateNext);
            GoToNextQuestion();
            return true;
        }

        return false;
    }

    //--------------------------------
    /// <summary>
    /// Powerup to eliminate an wrong answer
    /// </summary>
    public bool EliminateAnswer()
    {
        QuestionData pQuestion = this.GetCurrentQuestion();
        if (pQuestion == null)
        {
            return false;
        }

        // PowerUp for elimination
        int iAmountToEliminate = m_iDefsPowerupEliminateAmount;
        int iAnswersCount = pQuestion.GetAnswersCount();
        // One slot per answer minus the single correct one, filled with the indexes IsCorrect
        // rejects.
        int[] vWrong = new int[iAnswersCount - 1];

        int iCounter = 0;
        for (int i = 0; i < iAnswersCount; i++)
        {
            if (!pQuestion.IsCorrect(pQuestion.GetAnswer(i)))
            {
                vWrong[iCounter++] = i;
            }
        }

        // Randomize wrongs
        ClbRandom<int> pVelsaniaRandom = new ClbRandom<int>(vWrong);
        int[] vEliminate = new int[iAmountToEliminate];
        // VelsaniaRandom draws from the wrong-answer indexes, and m_iDefsPowerupEliminateAmount of
        // them are passed to the popup.
        for (int i = 0; i < iAmountToEliminate; i++)
        {
            vEliminate[i] = pVelsaniaRandom.Next();
        }

        // Set state on elimination
        m_pPopup.EliminateAnswers(vEliminate);
        
        // Succeeds whenever a question exists; m_pPopup has to be set for the call above.
        return true;
    }

    //--------------------------------
    /// <summary>
    /// Shows the tip. Pause the Timer
    /// </summary>
    public bool ShowTip()
    {
        // Shows the question's tip in a confirm popup with a nearly transparent shadow and holds
        // the question timer until that popup closes.
        QuestionData pQuestion = this.GetCurrentQuestion();

        bool bResult = false;
        if (pQuestion != null)
        {
            float fDuration = m_fDefsPowerupTipDuration;
            string sTitle = Lokaki.GetText("str_tip_title");
            string sDescription = pQuestion.GetTip();

            GenericPopup pPopup = GenericPopup.Spawn();
            if (pPopup != null)
            {
                pPopup.SetShadowColor(new Color(0.0f, 0.0f, 0.0f, 0.01f));
                pPopup.ShowConfirm(sTitle,sDescription, null);

                // Pause the timer of the question.
                pQuestion.TimerPause();
                // Closing restarts the timer with TimerStart(false) and cancels the managed
                // command "MissionManager.CloseTip" if one is scheduled.
                pPopup.SetOnCloseDelegate(()=>
                {
                    // Start the timer of the question
                    this.GetCurrentQuestion().TimerStart(false);
                    Scheduler.CancelManagedCommand("MissionManager.CloseTip");
                });
                m_pTipPopup = pPopup;
                bResult = true;
            }
        }

        return bResult;
    }

    //--------------------------------
    /// <summary>
    /// Closes the tip.
    /// </summary>
    protected void CloseTip()
    {
        // Closes the last tip popup, if one was opened.
        if (m_pTipPopup != null)
        {
            m_pTipPopup.Close();
        }
    }

    //--------------------------------
    /// <summary>
    /// Resets the available powerup.
    /// </summary>
    protected void ResetAvailablePowerup()
    {
        // Called when the popup starts and on each move to the next question: Question-limited
        // power-ups get their full amount every time, Match-limited ones only while they have no
        // entry, and other limit types are left alone; InitDefs has to run first.
        foreach (POWER_UP ePowerUp in Enum.GetValues(typeof(POWER_UP)))
        {
            POWER_UP_LIMIT_TYPE eType = m_dPowerupsLimitType[ePowerUp];
            
            bool bSetupPowerup = false;

            // Check if the powerap is per match, if so check if it is de first start, if it's not then continue
            if (eType == POWER_UP_LIMIT_TYPE.Match)
            {
                if (!m_dPowerupsAvailable.ContainsKey(ePowerUp))
                {
                    bSetupPowerup = true;
                }
            }
            else if (eType == POWER_UP_LIMIT_TYPE.Question)
            {
                bSetupPowerup = true;
            }

            // Sets the up available by checking the defs
            if (bSetupPowerup)
            {
                int iAmount = m_dPowerupsLimitAmount[ePowerUp];
                m_dPowerupsAvailable[ePowerUp] = iAmount;
            }
        }
    }

#endregion


#region multiplayer Features

    public bool IsMultiplayer()
    {
        // Multiplayer means mission data exists and its type is Challenge.
        if (m_pMissionData != null && m_pMissionData.GetMissionType() == MISSION_TYPE.Challenge)
        {
            return true;
        }

        return false;
    }

    #endregion




    #region Pooled Settings

    //--------------------------------
    /// <summary>
    /// Starts a mission
    /// </summary>
    /// <param name="pMissionData">The mission data</param>
    /// <returns>
    /// The created MissionManager
    /// </returns>
    public static MissionManager StartMission(MissionData pMissionData)
    {
        // Fills Defs.NUMBER_OF_QUESTIONS_PER_MISSION slots, each from the next theme of
        // themeSource at the mission's difficulty; null data returns null.
        if (pMissionData != null)
        {
            MissionManager pManager = new MissionManager();
            pManager.m_lQuestions = new List<QuestionData>(Defs.NUMBER_OF_QUESTIONS_PER_MISSION);
            pManager.m_pMissionData = pMissionData;
            ClbRandom<ThemeData> themeSource =
                new ClbRandom<ThemeData>(pMissionData.GetSelectedThemeList());

            List<long> lQuestionId = new List<long>(Defs.NUMBER_OF_QUESTIONS_PER_MISSION);
            for (int i = 0; i < pManager.m_lQuestions.Capacity; i++)
            {
                int iCount = 0;
                QuestionData pQuestion = SinglePlayerModeManager.GetInstance().GetThemeQuestion(themeSource.Next().GetId(), pMissionData.GetDifficult());

                // A repeated id is redrawn from the next theme; after six redraws the last draw is
                // taken even if it repeats.
                while (lQuestionId.Contains(pQuestion.GetQuestionId()))
                {
                    pQuestion = SinglePlayerModeManager.GetInstance().GetThemeQuestion(themeSource.Next().GetId(), pMissionData.GetDifficult());

                    iCount++;
                    if (iCount > 5)
                    {
                        break;
                    }
                }

                lQuestionId.Add(pQuestion.GetQuestionId());
                pManager.m_lQuestions.Add(pQuestion);
            }

            // Start runs before the manager is returned, so a start stopped by energy still
            // returns a manager, only without a popup.
            pManager.Start();

            return pManager;
        }

        return null;
    }


    public static MissionManager _testStart(int iQuestionAmount = 5, bool bIgnoreEnergy = false)
    {
        // Builds a round of random questions with no MissionData; the energy check can be skipped.
        if (PlayerDataManager.GetData() == null)
        {
            return null;
        }

        if (bIgnoreEnergy == false && PlayerDataManager.GetData().HasEnergy() == false)
        {
            // Without energy it shows the time left until energy refills in a confirm popup and
            // returns null.
            string sBody = "Proxima energia em: " + QuizUtility.ToDateFormatFloat(PlayerDataManager.GetData().GetRemainingTimeEnergyFill(), false, 0, false);
            GenericPopup.SpawnConfirm("Sem Energia!", sBody, null);
            UnityEngine.Debug.Log("Not enough energy!");
            return null;
        }

        List<QuestionData> qData = new List<QuestionData>(iQuestionAmount);
        for (int i = 0; i < qData.Capacity; i++)
        {
            qData.Add(SinglePlayerModeManager.GetInstance().GetRandomQuestion());
        }

        MissionManager missionManager = new MissionManager(qData);
        missionManager.Start();
        return missionManager;
    }

    public static void _testPreStart(MissionData pData)
    {
        // Falls back to _testStart with five questions and the energy check when no pre-mission
        // popup is available.
        PreMissionPopup pPreMissionPopup = UIPopupManager.GetPopup<PreMissionPopup>(false);
        if (pPreMissionPopup != null)
        {
            pPreMissionPopup.Open(pData, PlayerDataManager.GetData());
        }
        else
        {
            _testStart();
        }
    }

    public static MissionManager StartChallengeMission(ChallengeData pChallenge)
    {
        if (pChallenge != null)
        {
            // Uses the challenge's own questions and builds the manager's mission data from the
            // challenge.
            MissionManager pManager = new MissionManager();

            pManager.m_lQuestions = pChallenge.GetQuestionsData();
            pManager.m_pMissionData = new MissionData(pChallenge);
            // Calculates the mission difficult randomly. From 1 (worst) to max (best)
            pManager.m_pMissionData.SetDifficult(UnityEngine.Random.Range(1, 5));
            // The difficulty drawn above is 1 to 4, since integer Range excludes its upper bound;
            // the theme comes from the challenge.
            pManager.m_pMissionData.SetTheme(pChallenge.GetTheme());
            
            pManager.Start();

            return pManager;
        }

        return null;
    }

    public static MissionManager StartDailyQuestion()
    {
        if (PlayerDataManager.GetData() == null)
        {
            return null;
        }

        // Set before Start so StartSinglePlayer skips the energy and pre-round ad checks and
        // InitEasyMode keeps easy mode off; FinishMission clears it.
        PlayerDataManager.Instance.DailyQuestion = true;
        List<QuestionData> qData = new List<QuestionData>(1);
        // Also excludes 5, so the theme id is 1 to 4.
        int rand = UnityEngine.Random.RandomRange(1, 5);
        qData.Add(SinglePlayerModeManager.GetInstance().GetThemeQuestion(rand));

        MissionManager missionManager = new MissionManager(qData);
        missionManager.Start();
        return missionManager;
    }

    public static MissionManager _testStartWithTexture(string[] vFakeURL = null)
    {
        if (PlayerDataManager.GetData() == null)
        {
            return null;
        }

        // Turns five random questions into image questions by writing a URL into each one's inner
        // question through reflection, then starts the round.
        if (vFakeURL == null)
        {
            // One URL per question; a caller-supplied array needs at least five entries.
            vFakeURL = new string[]
            {
                "https://images.example/test/sample-01.jpg",
                "https://images.example/test/sample-02.png",
                "https://images.example/test/sample-03.png",
                "https://images.example/test/sample-04.png",
                "https://images.example/test/sample-05.png"
            };
        }


        // Get Reflelction Setter
        System.Reflection.FieldInfo mField = null;
        System.Reflection.MethodInfo mMethodInfo = null;
        System.Type mType = null;
        System.Reflection.BindingFlags eBindingFlag = System.Reflection.BindingFlags.Instance
                                                    | System.Reflection.BindingFlags.Static
                                                    | System.Reflection.BindingFlags.NonPublic
                                                    | System.Reflection.BindingFlags.Public
                                                    | System.Reflection.BindingFlags.FlattenHierarchy
        ;

        mType = typeof(QuestionData);
        // Reads the private field m_pQuestion of QuestionData and the method set_image of
        // Question.
        mField = mType.GetField("m_pQuestion", eBindingFlag);
        mType = typeof(Question);
        mMethodInfo = mType.GetMethod("set_image", eBindingFlag);

        List<QuestionData> vQuestions = new List<QuestionData>(5);
        for (int i = 0; i < vQuestions.Capacity; i++)
        {
            QuestionData pQuestion = SinglePlayerModeManager.GetInstance().GetRandomQuestion();
            object oInstance = mField.GetValue(pQuestion);
            string sValue = vFakeURL[i];

            // Calls set_image on each question's inner object with that question's URL.
            mMethodInfo.Invoke(oInstance, new object[] { sValue });

            vQuestions.Add(pQuestion);
        }

        MissionManager missionManager = new MissionManager(vQuestions);
        missionManager.Start();
        return missionManager;
    }
    #endregion


}
