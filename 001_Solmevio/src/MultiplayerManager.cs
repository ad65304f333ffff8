/*
 * Runs two-player challenges: it keeps the challenge list fetched from the web service, the active
 * challenge, and a view-state machine that moves the screens through opponent choice, theme
 * choice, quiz and results. UI callbacks and web responses both end in FinishStage, which picks
 * the next view from the current view and the challenge state, then fires
 * TriggerOnChallengeStateChanged. OnChallengeTurnFinish advances the challenge state and posts a
 * new-challenge or results request, and the response handlers refresh the list and call
 * FinishStage again. StartChallenge must run first, because most stage methods read the active
 * challenge without a null check.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Solmevio.Web;
using Solmevio.Localization;
using Solmevio.JSON;
using Solmevio.Patterns;

using Persistency = Solmevio.Persistency;


public class MultiplayerManager : SingletonClass<MultiplayerManager>, IoC.IInitialize
{
	/// <summary>
	/// Challenges from the last list response; LoadChallenges rebuilds it and notification counting
	/// reads it.
	/// </summary>
	private List<ChallengeData> m_pChallengeList;
	/// <summary>
	/// Current screen of the challenge flow; it starts at the default NONE, and only FinishStage,
	/// CancelStage, StartChallenge and ResetStages change it.
	/// </summary>
	private CHALLENGE_VIEW_STATE m_eViewState;
	private List<ThemeData> m_lThemeList;
    /// <summary>
    /// Built on the first ReloadThemes call and then kept, so later reloads draw from the same
    /// filtered pool.
    /// </summary>
    private ClbRandom<Theme> m_pRandomThemeList = null;
	/// <summary>
	/// The current active challenge
	/// </summary>
	private ChallengeData m_pCurrentChallenge;
	/// <summary>
	/// Cached variable to check if any challenge is awaiting player action
	/// </summary>
	private int m_iNotifications = 0;
	/// <summary>
	/// Refresh callbacks combined with += in RefreshData; they are invoked once when the response
	/// arrives, then cleared.
	/// </summary>
	protected Action m_delOnFinishRefresh = null;
	/// <summary>
	/// Random-opponent callback; SelectRandomOpponent replaces it rather than combining, and the
	/// response handler clears it after one call.
	/// </summary>
	protected Action m_delOnFinishSelectRandom = null;

	/// <summary>
	/// Ids of challenges the player has seen; GetNotificationsCount marks matching challenges as
	/// notified so they stop counting.
	/// </summary>
	public List<long> m_lChallengeNotified = null;

    [IoC.Inject] public PlayerDataManager m_pPlayerDataManager {private get; set;}
    [IoC.Inject] public ModelFactoryUtility m_pModelFactoryUtility {private get; set;}

    /// <summary>
    /// Subscribes the handlers that fetch challenges after preload, end a turn on pause, and reset
    /// the flow when single player is chosen.
    /// </summary>
    public MultiplayerManager()
    {
	    m_pChallengeList = new List<ChallengeData>();
        m_lThemeList = new List<ThemeData>();
		m_lChallengeNotified = new List<long>();
        TriggerManager.OnPreLoadFinish += OnPreLoadFinish;
        TriggerManager.OnApplicationPause += OnApplicationPause;
        TriggerManager.OnButtonClicked += OnButtonClicked;
    }


    #region IMPLEMENTING IoC.IInitialize
    public void OnInject()
    {
    }

	public void OnPreLoadFinish(TriggerManager.EVENT eEvent, params object[] parameters)
	{
		RefreshData();
	}

	/// <summary>
	/// Pausing on a results screen completes the turn, which may send the pending server request,
	/// and then restarts the game.
	/// </summary>
	public void OnApplicationPause(TriggerManager.EVENT eEvent, params object[] parameters)
	{
		if (GetCurrentViewState()==CHALLENGE_VIEW_STATE.MY_RESULTS || GetCurrentViewState()==CHALLENGE_VIEW_STATE.CHALLENGE_RESULTS)
		{
			OnChallengeTurnFinish();
            SingletonComponent<GameManager>.GetInstance().Restart();
		}
    }

    /// <summary>
    /// Resets the stages when the single player button is clicked
    /// </summary>
    protected void OnButtonClicked(TriggerManager.EVENT eEvent, params object[] parameters)
    {
        // The button id is expected in the second parameter and compared by its string form with
        // the enum name.
        if(parameters.Length > 1 && parameters[1].ToString() == TRACKED_BUTTONS.SINGLE_PLAYER.ToString())
        {
            ResetStages();
        }
    }

	/// <summary>
	/// Both logging hooks have empty bodies, so the stage messages passed to them produce no
	/// output.
	/// </summary>
	public void LogWarning(string sMsg)
	{
	}

	public void Log(string sMsg)
	{
	}
	#endregion


	#region THEMES    

    /// <summary>
    /// Filters out every theme whose name starts with "MG_" once, then draws three themes from the
    /// pool into the shared theme list and returns that same list object.
    /// </summary>
    public List<ThemeData> ReloadThemes()
    {
        if( m_pRandomThemeList == null )
        {
            List<Theme> pThemes = m_pModelFactoryUtility.GetAvailableThemes();

            // Walks backwards so that RemoveAt does not shift an unchecked element into the index
            // just visited.
            for(int i = pThemes.Count - 1; i >= 0; i--)
            {
                if(pThemes[i].name.StartsWith("MG_"))
                {
                    pThemes.RemoveAt(i);
                }
            }
            m_pRandomThemeList = new ClbRandom<Theme>(pThemes);
        }

        // Clears in place, so a list returned by an earlier GetThemes call now holds the new draw.
        m_lThemeList.Clear();

        Theme[] pRandomizedThemeList = m_pRandomThemeList.Next(3, true);
        for (int i = 0; i < pRandomizedThemeList.Length; i++)
        {
            m_lThemeList.Add(new ThemeData(pRandomizedThemeList[i]));
        }
        return m_lThemeList;
    }

	#endregion


	#region NOTIFICATIONS
	/// <summary>
	/// Only records the ids; the challenges themselves are flagged as notified on the next
	/// GetNotificationsCount call, which matches them against this list.
	/// </summary>
	public void ClearNotifications()
	{
		foreach (ChallengeData pChallenge in m_pChallengeList)
		{
			if (pChallenge.IsMyTurn() && ! pChallenge.IsNotified())
			{
				m_lChallengeNotified.Add(pChallenge.GetChallengeId());
			}
		}
		m_iNotifications = 0;
	}

	#endregion


	#region GETTERS
	public ChallengeData GetActiveChallenge()
	{
		return m_pCurrentChallenge;
	}

	public CHALLENGE_VIEW_STATE GetCurrentViewState()
	{
		return m_eViewState;
	}

	public List<ThemeData> GetThemes()
	{
        // Draws themes only when none exist; later calls return the same set until ReloadThemes is
        // called again.
        if (m_lThemeList.Count == 0)
        {
            return ReloadThemes();
        }
		return m_lThemeList;
	}

	/// <summary>
	/// Recounts on each call. Example: three challenges waiting on the player, one of whose ids is
	/// in m_lChallengeNotified, gives 2.
	/// </summary>
	public int GetNotificationsCount()
	{
		m_iNotifications = 0;
		foreach (ChallengeData pChallenge in m_pChallengeList)
		{
			if (m_lChallengeNotified.Contains(pChallenge.GetChallengeId()))
			{
				pChallenge.SetNotified(true);
			}
			if (pChallenge.IsMyTurn() && ! pChallenge.IsNotified())
			{
				m_iNotifications++;
			}
		}
		return m_iNotifications;
	}

	public List<ChallengeData> GetChallengeList()
	{
		return m_pChallengeList;
	}
	#endregion


	#region RESUME CHALLENGES
	/// <summary>
	/// A fresh challenge seeded from the player's data; FinishStage then chooses the first screen
	/// from whatever state it reports.
	/// </summary>
	private void StartNewChallenge()
	{
		m_pCurrentChallenge = new ChallengeData(PlayerDataManager.GetData());
	}
    
	/// <summary>
	/// For FIRST_MATCH or REMATCH it rebuilds the theme and the question objects from the ids the
	/// challenge carries; challenges in other states are kept as received.
	/// </summary>
	private void ResumeChallenge(ChallengeData pChallenge)
	{
		m_pCurrentChallenge = pChallenge;

        if( m_pCurrentChallenge.GetState() == CHALLENGE_STATE.REMATCH
            || m_pCurrentChallenge.GetState() == CHALLENGE_STATE.FIRST_MATCH )
        {
            Theme pThemeData = m_pModelFactoryUtility.GetTheme(m_pCurrentChallenge.GetThemeId());
            ThemeData theme = new ThemeData(pThemeData);
            m_pCurrentChallenge.SetTheme(theme);

            long[] aQuestionId = m_pCurrentChallenge.GetQuestionsId();
            List<QuestionData> pQuestionList = new List<QuestionData>();
            
            // Reads the first NUMBER_OF_QUESTIONS_PER_MISSION ids, so the id array must hold at
            // least that many entries.
            for (int i = 0; i < Defs.NUMBER_OF_QUESTIONS_PER_MISSION; i++)
            {
                Question pQuestionData = m_pModelFactoryUtility.GetQuestion(aQuestionId[i]);
                QuestionData pQuestion = SingletonClass<SinglePlayerModeManager>.GetInstance().GetQuestionEngine().CreateQuestionData(pQuestionData);
                pQuestionList.Add(pQuestion);
            }

            m_pCurrentChallenge.SetQuestions(pQuestionList);
        }
	}
	#endregion


	#region FINITE STATE MACHINE METHODS
	/// <summary>
	/// Resetting the view to NONE makes FinishStage choose the entry screen from the challenge
	/// state: NONE to SELECT_OPPONENT, FIRST_MATCH to QUIZ, REMATCH to CHALLENGE_RESULTS,
	/// SETUP_REMATCH to SELECT_THEME; any other state leaves the view at NONE.
	/// </summary>
	public void StartChallenge(ChallengeData pChallenge = null)
	{
        m_eViewState = CHALLENGE_VIEW_STATE.NONE;
		SingletonClass<SinglePlayerModeManager>.GetInstance().SelectWorld(null);
		if (pChallenge == null)
		{
			StartNewChallenge();
		}
		else
		{
			ResumeChallenge(pChallenge);
		}
		FinishStage();
	}

	/// <summary>
	/// Decides the outcome by comparing the score sums of slot 0 and slot 1. Example: 40 against 35
	/// makes slot 0 the winner, and 30 against 30 is a draw. An already finished challenge is left
	/// unchanged.
	/// </summary>
	public void ProcessChallengeResults(ChallengeData pChallenge)
	{
		if (pChallenge.IsChallengedFinished())
		{
			LogWarning("Challenge already processed"); return;
		}
		int iChallengerScore = pChallenge.GetScoreSum(0), iChallengedScore = pChallenge.GetScoreSum(1);

		if (iChallengerScore == iChallengedScore)
		{
			pChallenge.SetDraw();
        }
		else if (iChallengerScore > iChallengedScore)
		{
			pChallenge.SetWinner(0);
		}
		else
		{
			pChallenge.SetWinner(1);
		}

		// The achievement is pushed only when the local player won and a GameCenter object exists.
		if (pChallenge.GetWinnerId() == PlayerDataManager.Data.GetId() && OktDirect.GameCenter != null)
		{
			OktDirect.GameCenter.PushAchievement("ACHIEVEMENT_ID_PLACEHOLDER", 1.0f);
		}
	}

	/// <summary>
	/// Drops the active challenge and view before telling listeners, so any listener sees a reset
	/// flow.
	/// </summary>
	private void OnMultiplayerInterrupted()
	{
		ResetStages();
		SingletonClass<TriggerManager>.GetInstance().TriggerOnMultiplayerInterrupted();
	}
	#endregion


	#region WEB CONTROLLER
	/// <summary>
	/// Rebuilds the list from the server entries and counts those that wait on the player.
	/// </summary>
	private void LoadChallenges(ArrayList pList, bool bClearFirst = true)
	{
		if (bClearFirst)
		{
			m_pChallengeList.Clear();
		}
		m_iNotifications = 0;

		foreach(Hashtable challenge in pList)
		{
			// Each entry is parsed in its own try, so one malformed entry is logged and skipped
			// while the rest still load.
			try
			{
                Challenge pChallenge = new Challenge();
				ChallengeData pChallengeData = new ChallengeData(challenge, PlayerDataManager.Data);
				if (pChallengeData.IsMyTurn())
				{
					m_iNotifications ++;
				}
				m_pChallengeList.Add(pChallengeData);
            }
			catch(Exception ex)
			{
                Debug.LogError("Exception: "+ex+" stack: "+ex.StackTrace);
			}
		}
	}

	/// <summary>
	/// Turns the "new_challenge" entry of a results response into the active challenge, rebuilding
	/// its theme and questions through ResumeChallenge.
	/// </summary>
	private void HandleChallengeResultResponse(OktWebRequestData pRequest, OktWebRequestResponse pResponse)
	{
		JsonObjectHelper m_pJSON = GameWebService.GetJsonObjectResult(pResponse);
		if (m_pJSON != null && m_pJSON.IsInitialized())
		{
			Hashtable pChallenge = m_pJSON.GetHastable("new_challenge");
			ChallengeData pChallengeData = new ChallengeData(pChallenge, PlayerDataManager.GetData());
			ResumeChallenge(pChallengeData);
		}
	}

	private void HandleChallengeListResponse(OktWebRequestData pRequest, OktWebRequestResponse pResponse)
	{
		JsonObjectHelper m_pJSON = GameWebService.GetJsonObjectResult(pResponse);
		if (m_pJSON != null && m_pJSON.IsInitialized())
		{
			// A missing "notifications" key gives -1.
			m_iNotifications = m_pJSON.GetInt("notifications", -1);
			ArrayList pChallenges = m_pJSON.ToArray("challenges");
			LoadChallenges(pChallenges);
		}
	}

	/// <summary>
	/// Waiting callers are released on success and failure alike; the data-received event fires
	/// only on success.
	/// </summary>
	private void OnRequestMPDataResponse(OktWebRequestData pRequest, OktWebRequestResponse pResponse)
	{
		// There is nothing else to do here even if it fails, since the online system is optional
		if (pResponse.Passed())
		{
			HandleChallengeListResponse(pRequest, pResponse);
			if (m_delOnFinishRefresh != null)
			{
				m_delOnFinishRefresh();
				m_delOnFinishRefresh = null;
			}

			SingletonClass<TriggerManager>.GetInstance().TriggerOnChallengeDataReceived();
		}
		else
		{
			if (m_delOnFinishRefresh != null)
			{
				m_delOnFinishRefresh();
				m_delOnFinishRefresh = null;
			}
		}
	}

	/// <summary>
	/// The list is refreshed and the active challenge cleared before FinishStage, which therefore
	/// runs with no challenge; from MY_RESULTS it moves to FINISHING and reports UNDEFINED as the
	/// challenge state.
	/// </summary>
	public void OnProcessNewChallengeResponse(OktWebRequestData pRequest, OktWebRequestResponse pResponse)
	{
		if (pResponse.Passed())
		{
			HandleChallengeListResponse(pRequest, pResponse);
			m_pCurrentChallenge = null;
			FinishStage();
			Log("done!");
		}
		else
		{
			OnMultiplayerInterrupted();
		}
	}

	public void OnProcessChallengeResultResponse(OktWebRequestData pRequest, OktWebRequestResponse pResponse)
	{
		if (pResponse.Passed())
		{
			// Fired first, so listeners get the challenge that just finished before the response
			// replaces it with the new one.
			SingletonClass<TriggerManager>.GetInstance().TriggerOnChallengeFinish(GetActiveChallenge());
			HandleChallengeListResponse(pRequest, pResponse);
			HandleChallengeResultResponse(pRequest, pResponse);
			FinishStage();
			Log("done!");
		}
		else
		{
			OnMultiplayerInterrupted();
		}
	}

	/// <summary>
	/// Offline, the callback runs at once and no request is sent.
	/// </summary>
	public void RefreshData(Action delOnFinish = null)
	{
		if (SingletonComponent<GameManager>.GetInstance().IsOnline())
		{
			// A second refresh before the response adds its callback to the first one's, so every
			// caller is told.
			m_delOnFinishRefresh += delOnFinish;
			GameWebService.GetInstance().CallRequestMPData(OnRequestMPDataResponse);
		}
		else
		{
			if (delOnFinish != null) delOnFinish();
		}
	}
    
    /// <summary>
    /// Passes the opponent id and the caller's callback straight to the web service; no state here
    /// changes.
    /// </summary>
    public void VerifyPreChallenge(long iOpponentId, OktWebRequestCallback pCallback )
    {
        GameWebService.GetInstance().CallProcessPreChallengeVerification( iOpponentId, pCallback );
    }

    public void OnRequestRandomOpponenCancel()
    {
    }

    public void OnRequestRandomOpponenTryAgain()
    {
        SelectRandomOpponent();
    }

    /// <summary>
    /// On success, the opponent is built from "player_data" and set as the challenged player of the
    /// active challenge, and the flow moves on. The stored callback runs in both branches, after
    /// any popup is shown.
    /// </summary>
    public void OnRequestRandomOpponentResponse(OktWebRequestData pRequest, OktWebRequestResponse pResponse)
	{        
        // A passed response without valid JSON fails as a failed one does: no opponent, and the
        // view stays.
        JsonObjectHelper m_pJSON = pResponse.Passed() ? GameWebService.GetJsonObjectResult(pResponse) : null;
        if (m_pJSON != null && m_pJSON.IsInitialized())
        {
            Hashtable pOpponentInfo = m_pJSON.GetHastable("player_data");

            Player pPlayer = new Player();
            pPlayer.FromHashtable(pOpponentInfo);
            PlayerData pOpponent = new PlayerData(pPlayer);
            GetActiveChallenge().SetChallenged(pOpponent);
            FinishStage();
        }
        else
        {
            GenericPopup pGenericPopup = GenericPopup.Spawn();
		    if ( pGenericPopup != null )
		    {
			    pGenericPopup.ShowConfirm( string.Empty, Lokaki.GetText( ID.TEXT_RANDOM_TRY_AGAIN ), null ); 
		    }
        }
        
        if (m_delOnFinishSelectRandom != null) 
        {
            m_delOnFinishSelectRandom();
            m_delOnFinishSelectRandom = null;
        }
    }

	/// <summary>
	/// Replaces any pending callback, so if two requests overlap, the first response runs only the
	/// latest callback and the second finds none.
	/// </summary>
	public void SelectRandomOpponent(Action delOnFinish = null)
	{
        SingletonClass<TriggerManager>.GetInstance().TriggerOnMatchmakingStartedEvent("Random");
		m_delOnFinishSelectRandom = delOnFinish;
		GameWebService.GetInstance().CallRequestRandomOpponent(OnRequestRandomOpponentResponse);
	}

	/// <summary>
	/// Sets the theme, picks one question per mission slot from that theme, and moves on to the
	/// quiz screen.
	/// </summary>
	public void OnThemeSelected(ThemeData pTheme)
	{
		GetActiveChallenge().SetTheme(pTheme);

		List<QuestionData> aQuestions = new List<QuestionData>();
		for (int i = 0; i < Defs.NUMBER_OF_QUESTIONS_PER_MISSION; i++)
		{
			// Random.Range with int bounds excludes the upper bound, so each level is 1, 2, 3 or
			// 4.
			int iLevel = UnityEngine.Random.Range(1, 5);
			QuestionData pQuestion = SingletonClass<SinglePlayerModeManager>.GetInstance().GetThemeQuestion(pTheme.GetId(), iLevel);
			aQuestions.Add(pQuestion);
		}
        SingletonClass<TriggerManager>.GetInstance().TriggerOnThemeSelectedEvent("MultiPlayerMode", pTheme.GetName());
		GetActiveChallenge().SetQuestions(aQuestions);
		FinishStage();
	}

	/// <summary>
	/// The friend path sets the opponent directly and needs no server round trip, unlike
	/// SelectRandomOpponent.
	/// </summary>
	public void OnOpponentSelected(PlayerData pOpponent)
	{
        SingletonClass<TriggerManager>.GetInstance().TriggerOnMatchmakingStartedEvent("Friend");
        GetActiveChallenge().SetChallenged(pOpponent);
		FinishStage();
	}

	public void OnPartialResultClose()
	{
		FinishStage();
	}

	/// <summary>
	/// Ignored unless the quiz screen is active. Scores go into the player's own slot; for
	/// FIRST_MATCH, REMATCH and REMATCH_STARTED the result is computed before the next screen,
	/// while NONE and SETUP_REMATCH go to MY_RESULTS without it.
	/// </summary>
	public void OnQuizStateFinish(MissionData pData)
	{
		if (GetCurrentViewState() == CHALLENGE_VIEW_STATE.QUIZ)
		{
			GetActiveChallenge().SetScores(GetActiveChallenge().GetPlayerSlot(), pData.GetScores());
			if (GetActiveChallenge().GetState() == CHALLENGE_STATE.FIRST_MATCH ||
			    GetActiveChallenge().GetState() == CHALLENGE_STATE.REMATCH ||
			    GetActiveChallenge().GetState() == CHALLENGE_STATE.REMATCH_STARTED)
			{
				ProcessChallengeResults(GetActiveChallenge());
			}
			FinishStage();
		}
	}

	/// <summary>
	/// Each branch sets the next challenge state before posting, so the request carries the new
	/// state: NONE to FIRST_MATCH, then SETUP_REMATCH, then REMATCH, then REMATCH_STARTED, then
	/// back to SETUP_REMATCH for results. Other states do nothing.
	/// </summary>
	public void OnChallengeTurnFinish()
	{
		if (GetActiveChallenge().GetState() == CHALLENGE_STATE.NONE)
		{
			// we need to create a challenge and process it, since nothing else has beeen done so far
			GetActiveChallenge().SetState(CHALLENGE_STATE.FIRST_MATCH);
			GameWebService.GetInstance().CallProcessNewChallenge(GetActiveChallenge(), OnProcessNewChallengeResponse, true, true);
		}
		else if (GetActiveChallenge().GetState() == CHALLENGE_STATE.FIRST_MATCH)
		{
			// we have to process the results
			GetActiveChallenge().SetState(CHALLENGE_STATE.SETUP_REMATCH);
			GameWebService.GetInstance().CallProcessChallengeResults(GetActiveChallenge(), OnProcessChallengeResultResponse, true, true);
		}
		else if (GetActiveChallenge().GetState() == CHALLENGE_STATE.SETUP_REMATCH)
		{
			// after selecting the theme, the rematch is ready to be created in the server
			GetActiveChallenge().SetState(CHALLENGE_STATE.REMATCH);
			GameWebService.GetInstance().CallProcessNewChallenge(GetActiveChallenge(), OnProcessNewChallengeResponse, true, true);
		}
		else if (GetActiveChallenge().GetState() == CHALLENGE_STATE.REMATCH)
		{
			// after viewing the intermediate result, we are ready to play the game
			FinishStage();
			GetActiveChallenge().SetState(CHALLENGE_STATE.REMATCH_STARTED);
		}
		else if (GetActiveChallenge().GetState() == CHALLENGE_STATE.REMATCH_STARTED)
		{
			// The second match is complete, now we have to process as before
			GetActiveChallenge().SetState(CHALLENGE_STATE.SETUP_REMATCH);
			GameWebService.GetInstance().CallProcessChallengeResults(GetActiveChallenge(), OnProcessChallengeResultResponse, true, true);
		}
	}

    /// <summary>
    /// Clears the view and the active challenge but keeps the challenge list and themes.
    /// </summary>
    public void ResetStages()
    {
        m_eViewState = CHALLENGE_VIEW_STATE.NONE;
        m_pCurrentChallenge = null;
    }

	/// <summary>
	/// Steps one screen back. Leaving a results screen ends the turn the same way finishing it
	/// does, and leaving the quiz returns to theme choice or drops the challenge, depending on the
	/// challenge state.
	/// </summary>
	public CHALLENGE_VIEW_STATE CancelStage()
	{
		if (GetActiveChallenge() != null)
		{
			Log("Old Stage: "+m_eViewState+" STATE:"+GetActiveChallenge().GetState());
		}else{
			Log("Old Stage: "+m_eViewState);
		}
		switch(GetCurrentViewState())
		{
			case CHALLENGE_VIEW_STATE.SELECT_OPPONENT:   m_eViewState = CHALLENGE_VIEW_STATE.NONE; break;
			case CHALLENGE_VIEW_STATE.SELECT_THEME:      m_eViewState = CHALLENGE_VIEW_STATE.SELECT_OPPONENT; break;
			case CHALLENGE_VIEW_STATE.CHALLENGE_RESULTS: OnChallengeTurnFinish(); break;
            case CHALLENGE_VIEW_STATE.MY_RESULTS:        OnChallengeTurnFinish(); break;
			case CHALLENGE_VIEW_STATE.QUIZ:

				if (GetActiveChallenge() != null)
				{
					if (GetActiveChallenge().GetState() == CHALLENGE_STATE.NONE || GetActiveChallenge().GetState() == CHALLENGE_STATE.SETUP_REMATCH)
					{
						m_eViewState = CHALLENGE_VIEW_STATE.SELECT_THEME;
					}
					else if (GetActiveChallenge().GetState() == CHALLENGE_STATE.REMATCH)
					{
						ResetStages();
					}
					else if (GetActiveChallenge().GetState() == CHALLENGE_STATE.REMATCH_STARTED)
					{
						// Rolls the state back before the reset drops the reference, so the
						// object, if it is also held in the challenge list, can be replayed from
						// REMATCH.
						GetActiveChallenge().SetState(CHALLENGE_STATE.REMATCH);
						ResetStages();
					}
				}
				break;
		}
		// After a reset there is no challenge, so listeners receive UNDEFINED as the challenge
		// state.
		if (GetActiveChallenge() != null)
		{
			Log("New Stage: "+m_eViewState+" STATE:"+GetActiveChallenge().GetState());
			SingletonClass<TriggerManager>.GetInstance().TriggerOnChallengeStateChanged(GetActiveChallenge().GetState(), m_eViewState);
        }else{
			Log("New Stage: "+m_eViewState);
			SingletonClass<TriggerManager>.GetInstance().TriggerOnChallengeStateChanged(CHALLENGE_STATE.UNDEFINED, m_eViewState);
		}
		return m_eViewState;
	}

	/// <summary>
	/// Advances one screen forward from the current view and the challenge state, logs both, and
	/// notifies listeners; it returns the new view.
	/// </summary>
	private CHALLENGE_VIEW_STATE FinishStage()
	{
		if (GetActiveChallenge() != null)
		{
			Log("Old Stage: "+m_eViewState+" STATE:"+GetActiveChallenge().GetState());
		}else{
			Log("Old Stage: "+m_eViewState);
		}
		switch(GetCurrentViewState())
		{
            case CHALLENGE_VIEW_STATE.NONE:
                // The NONE branch reads the challenge state, so an active challenge must exist
                // here.
                if (GetActiveChallenge().GetState() == CHALLENGE_STATE.NONE)
                {
                    m_eViewState = CHALLENGE_VIEW_STATE.SELECT_OPPONENT;
                }
                else if (GetActiveChallenge().GetState() == CHALLENGE_STATE.FIRST_MATCH)
                {
                    m_eViewState = CHALLENGE_VIEW_STATE.QUIZ;
                }
                else if (GetActiveChallenge().GetState() == CHALLENGE_STATE.REMATCH)
                {
                    m_eViewState = CHALLENGE_VIEW_STATE.CHALLENGE_RESULTS;
                }
                else if (GetActiveChallenge().GetState() == CHALLENGE_STATE.SETUP_REMATCH)
                {
                    m_eViewState = CHALLENGE_VIEW_STATE.SELECT_THEME;
                }
                break;
			case CHALLENGE_VIEW_STATE.SELECT_OPPONENT:	m_eViewState = CHALLENGE_VIEW_STATE.SELECT_THEME; break;
			case CHALLENGE_VIEW_STATE.SELECT_THEME:		m_eViewState = CHALLENGE_VIEW_STATE.QUIZ; break;
			case CHALLENGE_VIEW_STATE.PARTIAL_RESULT:

                m_eViewState = CHALLENGE_VIEW_STATE.QUIZ;
                break;
			case CHALLENGE_VIEW_STATE.QUIZ:

				// New matches and rematch setups show only the player's own results; the other
				// playable states show the shared challenge results.
				if (GetActiveChallenge().GetState() == CHALLENGE_STATE.NONE || GetActiveChallenge().GetState() == CHALLENGE_STATE.SETUP_REMATCH)
				{
                    m_eViewState = CHALLENGE_VIEW_STATE.MY_RESULTS;
				}
				else if (GetActiveChallenge().GetState() == CHALLENGE_STATE.FIRST_MATCH ||
						GetActiveChallenge().GetState() == CHALLENGE_STATE.REMATCH ||
						GetActiveChallenge().GetState() == CHALLENGE_STATE.REMATCH_STARTED)
				{
					m_eViewState = CHALLENGE_VIEW_STATE.CHALLENGE_RESULTS;
				}
				break;
            case CHALLENGE_VIEW_STATE.MY_RESULTS:    
                m_eViewState = CHALLENGE_VIEW_STATE.FINISHING;
                break;
			case CHALLENGE_VIEW_STATE.CHALLENGE_RESULTS:

				// After results, SETUP_REMATCH and REMATCH_STARTED both lead to theme choice for
				// the next round, while REMATCH shows the partial result first.
				if (GetActiveChallenge().GetState() == CHALLENGE_STATE.SETUP_REMATCH)
				{
                    m_eViewState = CHALLENGE_VIEW_STATE.SELECT_THEME;
                }
				else if (GetActiveChallenge().GetState() == CHALLENGE_STATE.REMATCH)
				{
					m_eViewState = CHALLENGE_VIEW_STATE.PARTIAL_RESULT;
				}
				else if (GetActiveChallenge().GetState() == CHALLENGE_STATE.REMATCH_STARTED)
				{
                    m_eViewState = CHALLENGE_VIEW_STATE.SELECT_THEME;
				}
				break;
            // FINISHING leads back to NONE, closing the cycle so StartChallenge can begin again.
            case CHALLENGE_VIEW_STATE.FINISHING:
                m_eViewState = CHALLENGE_VIEW_STATE.NONE;
                break;
		}
		if (GetActiveChallenge() != null)
		{
			Log("New Stage: "+m_eViewState+" STATE:"+GetActiveChallenge().GetState());
			SingletonClass<TriggerManager>.GetInstance().TriggerOnChallengeStateChanged(GetActiveChallenge().GetState(), m_eViewState);
        }else{
			Log("New Stage: "+m_eViewState);
			SingletonClass<TriggerManager>.GetInstance().TriggerOnChallengeStateChanged(CHALLENGE_STATE.UNDEFINED, m_eViewState);
		}
		return m_eViewState;
	}
    #endregion
}
