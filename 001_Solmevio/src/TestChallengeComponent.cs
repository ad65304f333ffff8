/*
 * Draws a debug IMGUI front end for the multiplayer challenge flow and keeps its screen in step
 * with MultiplayerManager. Awake subscribes to two TriggerManager events. A challenge state change
 * runs UpdateFlow, which reads the manager's current view state and picks the VIEWS value that
 * OnGUI then renders. A finished mission is handed back to the manager. Update copies the
 * manager's view state and the active challenge's state into public fields each frame. The render
 * methods read challenge data from the manager and forward button clicks to it, so the manager's
 * view state drives which screen UpdateFlow picks.
 */
using System.Collections.Generic;
using Solmevio.Patterns;
using UnityEngine;

public class TestChallengeComponent : MonoBehaviour 
{
	// --------------------------------------------------------------------------------
	// PUBLIC ENUMS
	// --------------------------------------------------------------------------------
	public enum VIEWS
	{
		/// <summary>
		/// Starts at 1, so the later members take 2 through 7.
		/// </summary>
		Home = 1,
		SelectOpponent,
		SelectTheme,
		Quiz,
		MyResults,
		ChallengeResults,
		PartialResult
	};

	
    //----------------------------------------------------- MEMBERS
    private bool m_bEnabled = false;
	/// <summary>
	/// Set by UpdateFlow from the manager's view state, and reset to Home by Start and by the OK
	/// button in MyResults; OnGUI's switch renders whichever screen it names.
	/// </summary>
	public VIEWS m_eCurrentView = VIEWS.Home;
	/// <summary>
	/// Both are copied from the manager in Update every frame; the challenge state keeps its last
	/// value while there is no active challenge.
	/// </summary>
	public CHALLENGE_VIEW_STATE m_eCHALLENGE_VIEW_STATE = CHALLENGE_VIEW_STATE.NONE;
	public CHALLENGE_STATE m_eCHALLENGE_STATE = CHALLENGE_STATE.NONE;

	/// <summary>
	/// Refreshed from the manager's notification count each time Home is drawn.
	/// </summary>
	public int m_iNotifications = 0;
	/// <summary>
	/// Filled only by the LoadFriends callback; while it is null, SelectOpponent draws no friend
	/// buttons.
	/// </summary>
	List<PlayerData> m_lPlayerList;


	#region UNITY METHODS
	//----------------------------------------------------- UNITY METHODS
	void Awake()
	{
		// Subscribed here and removed in OnDestroy.
		TriggerManager.OnMissionFinish += OnMissionFinish;
		TriggerManager.OnChallengeStateChanged += OnChallengeStateChanged;
	}
	void OnDestroy()
	{
		// Removes the same handlers Awake added; otherwise the class-level events would keep a
		// reference to this destroyed component and keep calling it.
		TriggerManager.OnMissionFinish -= OnMissionFinish;
		TriggerManager.OnChallengeStateChanged -= OnChallengeStateChanged;
	}
	//-----------------------------------------------------
	void Start()
	{

		// Runs once from Unity and again whenever OnGUI's Enable button is pressed, so re-enabling
		// also refreshes the manager's data and returns to Home with no challenge state.
		MultiplayerManager.GetInstance().RefreshData();
		m_eCurrentView = VIEWS.Home;

		m_eCHALLENGE_STATE = CHALLENGE_STATE.NONE;

	}
	void Update()
	{
		m_eCHALLENGE_VIEW_STATE = Solmevio.Patterns.SingletonClass<MultiplayerManager>.GetInstance().GetCurrentViewState();
		// With no active challenge, GetState cannot be read, so the previous challenge state is
		// kept.
		if(MultiplayerManager.GetInstance().GetActiveChallenge() != null)
		{
		m_eCHALLENGE_STATE = Solmevio.Patterns.SingletonClass<MultiplayerManager>.GetInstance().GetActiveChallenge().GetState();
		}


	}
	#endregion

	#region EVENT HANDLERS

	protected void OnChallengeStateChanged(TriggerManager.EVENT eEvent, params object[] parameters)
	{
	
		// Acts only when exactly two arguments arrive with these types; anything else is ignored.
		// The screen is then chosen by UpdateFlow from the manager's own current view state, not
		// from these values.
		if (parameters.Length == 2 && parameters[0] is CHALLENGE_STATE && parameters[1] is CHALLENGE_VIEW_STATE)
		{
			CHALLENGE_STATE eOldState = (CHALLENGE_STATE)parameters[0];
			CHALLENGE_VIEW_STATE eNewState = (CHALLENGE_VIEW_STATE)parameters[1];
		
			UpdateFlow();

		}
	}

	/// <summary>
	///   Mission finished event handler.
	/// </summary>
	protected void OnMissionFinish(TriggerManager.EVENT eEvent, params object[] parameters)
	{
		// Only a MissionData in the first argument is forwarded; other payloads are dropped.
		if (parameters.Length > 0 && parameters[0] is MissionData)
		{
			MissionData pMission = (MissionData)parameters[0];
			Solmevio.Patterns.SingletonClass<MultiplayerManager>.GetInstance().OnQuizStateFinish(pMission);
		}
	}
	#endregion


	public void PlayerDataRequestResponse(List<PlayerData> lPlayers)
	{
		// Replaces the list wholesale, so each new friends request overwrites the previous result.
		m_lPlayerList = lPlayers;
	}




    #region VIEW RENDER METHODS



	/// <summary>
	/// Maps the manager's view state to a screen. FINISHING and NONE both go to Home, and a state
	/// with no branch leaves the current view unchanged. Two branches also start work:
	/// SELECT_OPPONENT requests the friends list, and QUIZ starts the active challenge's mission.
	/// Both run again every time a state change event arrives while in that state.
	/// </summary>
	private void UpdateFlow()
	{

	

		if (Solmevio.Patterns.SingletonClass<MultiplayerManager>.GetInstance().GetCurrentViewState() == CHALLENGE_VIEW_STATE.SELECT_OPPONENT)
		{
			m_eCurrentView = VIEWS.SelectOpponent;
			

			Solmevio.Patterns.SingletonClass<GameDataStorageManager>.GetInstance().LoadFriends(PlayerDataRequestResponse);
		}
		else if (Solmevio.Patterns.SingletonClass<MultiplayerManager>.GetInstance().GetCurrentViewState() == CHALLENGE_VIEW_STATE.SELECT_THEME)
		{
			m_eCurrentView = VIEWS.SelectTheme;
		}
		else if (Solmevio.Patterns.SingletonClass<MultiplayerManager>.GetInstance().GetCurrentViewState() == CHALLENGE_VIEW_STATE.QUIZ)
		{
			m_eCurrentView = VIEWS.Quiz;
			// OnGUI has no Quiz case; the quiz runs as a mission whose end comes back through
			// OnMissionFinish.
			MissionManager.StartChallengeMission(Solmevio.Patterns.SingletonClass<MultiplayerManager>.GetInstance().GetActiveChallenge());
		}
		else if (Solmevio.Patterns.SingletonClass<MultiplayerManager>.GetInstance().GetCurrentViewState() == CHALLENGE_VIEW_STATE.MY_RESULTS)
		{
			m_eCurrentView =  VIEWS.MyResults; 
		}
		else if (Solmevio.Patterns.SingletonClass<MultiplayerManager>.GetInstance().GetCurrentViewState() == CHALLENGE_VIEW_STATE.CHALLENGE_RESULTS)
		{
			m_eCurrentView = VIEWS.ChallengeResults;
		}
		else if (Solmevio.Patterns.SingletonClass<MultiplayerManager>.GetInstance().GetCurrentViewState() == CHALLENGE_VIEW_STATE.FINISHING)
		{
			m_eCurrentView = VIEWS.Home;
		}
		else if (Solmevio.Patterns.SingletonClass<MultiplayerManager>.GetInstance().GetCurrentViewState() == CHALLENGE_VIEW_STATE.PARTIAL_RESULT)
		{
			m_eCurrentView = VIEWS.PartialResult;
		}
		else if (Solmevio.Patterns.SingletonClass<MultiplayerManager>.GetInstance().GetCurrentViewState() == CHALLENGE_VIEW_STATE.NONE)
		{
			m_eCurrentView = VIEWS.Home;
			

		}
	}


	/// <summary>
	/// Rows stack downward at y = iStay * 40 + 10, with iStay incremented after each row: row 1
	/// sits at y=50, row 2 at y=90. A button whose result is ignored serves as a heading.
	/// </summary>
	void SelectOpponent()
	{
		int iStay = 1;

		int iDefX = 35;
		int iDefWidth = 220;
		int iDefHeight = 30;
		int iBottomPadding = 10;
		int iShift = 40;

	
		GUI.Button(new Rect(iDefX, iStay++ * iShift + iBottomPadding, iDefWidth, iDefHeight), "SELECIONE O OPONENTE");

		if (GUI.Button(new Rect(iDefX, iStay++ * iShift + iBottomPadding, iDefWidth, iDefHeight), "Random Oppponent()"))
		{
			MultiplayerManager.GetInstance().SelectRandomOpponent();
		}
	

		if(m_lPlayerList !=  null)
		{
			foreach (PlayerData pPlayer in m_lPlayerList)
			{
				if (GUI.Button(new Rect(iDefX, iStay++ * iShift + iBottomPadding, iDefWidth, iDefHeight), "Desafiar " + pPlayer.GetName()))
				{
					MultiplayerManager.GetInstance().OnOpponentSelected(pPlayer);
				}
			}
		}
		// Leaves five blank rows before BACK. With two friends the list ends at iStay 5, so BACK
		// lands on row 10 at y=410.
		iStay+=5;
	
		if (GUI.Button(new Rect(iDefX, iStay++ * iShift + iBottomPadding, iDefWidth, iDefHeight), "BACK"))
		{
			MultiplayerManager.GetInstance().CancelStage();
		}
	
	}

	void MyResults()
	{
	
		int iStay = 1;
		
		int iDefX = 35;
		int iDefWidth = 220;
		int iDefHeight = 30;
		int iBottomPadding = 10;
		int iShift = 40;

		// Expects an active challenge, since the result is dereferenced directly.
		ChallengeData pData = MultiplayerManager.GetInstance().GetActiveChallenge();

		// One bar is drawn per question from the player's own slot, so the array must hold at
		// least NUMBER_OF_QUESTIONS_PER_MISSION scores.
		int[] score = pData.GetScores(pData.GetPlayerSlot());

		for(int i=0 ; i< Defs.NUMBER_OF_QUESTIONS_PER_MISSION ; i++)
		{
			// Scales the 220-pixel width by score/100 in integer math: a score of 45 gives
			// 220*45/100 = 99 pixels, and 0 gives a zero-width bar.
			int iWidth = iDefWidth * score[i] / 100;
			
			if (GUI.Button(new Rect(iDefX, iStay++ * iShift + iBottomPadding, iWidth, iDefHeight), "" + score[i]))
			{
			}
			
	
		}

		iStay++;
		if (GUI.Button(new Rect(iDefX, iStay++ * iShift + iBottomPadding, iDefWidth, iDefHeight), "OK"))
		{
			// After telling the manager the turn is over, the view goes to Home directly instead
			// of waiting for a state change event.
			MultiplayerManager.GetInstance().OnChallengeTurnFinish();
			m_eCurrentView = VIEWS.Home;
		}
	}


	void SelectTheme()
	{
		int iStay = 1;
		
		int iDefX = 35;
		int iDefWidth = 220;
		int iDefHeight = 30;
		int iBottomPadding = 10;
		int iShift = 40;
		
		
		GUI.Button(new Rect(iDefX, iStay++ * iShift + iBottomPadding, iDefWidth, iDefHeight), "SELECIONE O TEMA");
	

		// The themes are read from the manager on every OnGUI call, so the buttons follow whatever
		// list it holds at that moment.
		foreach (ThemeData pTheme in Solmevio.Patterns.SingletonClass<MultiplayerManager>.GetInstance().GetThemes())
		{
			
			if (GUI.Button(new Rect(iDefX, iStay++ * iShift + iBottomPadding, iDefWidth, iDefHeight), "Theme " + pTheme.GetName()))
			{
				MultiplayerManager.GetInstance().OnThemeSelected(pTheme);
			}
			
		}

		if (GUI.Button(new Rect(iDefX, iStay++ * iShift + iBottomPadding, iDefWidth, iDefHeight), "NOVO TEMA"))
		{
			MultiplayerManager.GetInstance().ReloadThemes();
		}

		iStay+=5;
		
		if (GUI.Button(new Rect(iDefX, iStay++ * iShift + iBottomPadding, iDefWidth, iDefHeight), "BACK"))
		{
			MultiplayerManager.GetInstance().CancelStage();
		}
		
	}

	void PartialResult()
	{
		int iStay = 1;
		
		int iDefX = 35;
		int iDefWidth = 220;
		int iDefHeight = 30;
		int iBottomPadding = 10;
		int iShift = 40;
		
		
		GUI.Button(new Rect(iDefX, iStay++ * iShift + iBottomPadding, iDefWidth, iDefHeight), "RESULTADO PARCIAL");


		// GetLastChallenge may return null; then the score row is left out and the rows below move
		// up. The active challenge itself is dereferenced without a check.
		ChallengeData pData = MultiplayerManager.GetInstance().GetActiveChallenge().GetLastChallenge();

		if (pData != null)
		{
			int iMyScore = pData.GetMyScoreBoardPoint();
			int iOppScore = pData.GetOpponentScoreBoardPoint();
			
			GUI.Button(new Rect(iDefX, iStay++ * iShift + iBottomPadding, iDefWidth, iDefHeight), "" + iMyScore + " vs " + iOppScore );
		}

		// The next theme's name comes from the active challenge, which must have a theme set.
		GUI.Button(new Rect(iDefX, iStay++ * iShift + iBottomPadding, iDefWidth, iDefHeight), "Próximo tema:" + Solmevio.Patterns.SingletonClass<MultiplayerManager>.GetInstance().GetActiveChallenge().GetTheme().GetName() );

		if (GUI.Button(new Rect(iDefX, iStay++ * iShift + iBottomPadding, iDefWidth, iDefHeight), "JOGAR"))
		{
			MultiplayerManager.GetInstance().OnPartialResultClose();
		}
		
	}
	
	//-----------------------------------------------------
	void Home()
	{
		int iStay = 1;
		
		int iDefX = 35;
		int iDefWidth = 220;
		int iDefHeight = 30;
		int iBottomPadding = 10;
		int iShift = 40;
		

		// The same count labels both the first and second rows.
		int iNotif = MultiplayerManager.GetInstance().GetNotificationsCount();
		m_iNotifications = iNotif;
		
		GUI.Button(new Rect(iDefX, iStay++ * iShift + iBottomPadding, iDefWidth, iDefHeight), "Notifications("+ iNotif +")");

		// Calls StartChallenge with no argument, unlike the overload below, which takes an
		// existing challenge.
		if (GUI.Button(new Rect(iDefX, iStay++ * iShift + iBottomPadding, iDefWidth, iDefHeight), "NOVO JOGO ("+ iNotif +")"))
		{
			//
			// Trigger to put challengestate to select opponent.
			MultiplayerManager.GetInstance().StartChallenge();
		}


		GUI.Label(new Rect(iDefX, iStay++ * iShift + iBottomPadding, iDefWidth, iDefHeight), "SUA VEZ");
		// The list is walked twice, first for challenges where IsMyTurn is true and then for the
		// rest. Each challenge therefore appears under exactly one heading, and iStay carries over
		// so the second group stacks below the first.
		foreach(ChallengeData pData in MultiplayerManager.GetInstance().GetChallengeList())
		{
			if (pData.IsMyTurn())
			{
				if (GUI.Button(new Rect(iDefX, iStay++ * iShift + iBottomPadding, iDefWidth, iDefHeight), "Resume Challenge against " + pData.GetOpponent().GetName()+""))
				{
					MultiplayerManager.GetInstance().StartChallenge(pData);
				}
			}
		}


		GUI.Label(new Rect(iDefX, iStay++ * iShift + iBottomPadding, iDefWidth, iDefHeight), "VEZ do OPPONENT");
		foreach(ChallengeData pData in MultiplayerManager.GetInstance().GetChallengeList())
		{
			if (!pData.IsMyTurn())
			{
				if (GUI.Button(new Rect(iDefX, iStay++ * iShift + iBottomPadding, iDefWidth, iDefHeight), "Waiting " + pData.GetOpponent().GetName()+""))
				{
					// Clicking a waiting challenge only logs the opponent's id.
					Debug.Log(pData.GetOpponent().GetId());
				}
			}
		}


		

	}


	void ChallengeResults()
	{
		
		int iStay = 1;
		
		int iDefX = 35;
		int iDefWidth = 220;
		int iDefHeight = 30;
		int iBottomPadding = 10;
		int iShift = 40;

		GUI.Button(new Rect(iDefX, iStay++ * iShift + iBottomPadding, iDefWidth, iDefHeight), "RESULTADO FINAL");

		ChallengeData pData = MultiplayerManager.GetInstance().GetActiveChallenge();

		// In REMATCH the scores come from the previous challenge returned by GetLastChallenge,
		// which is then used without a null check.
		if (pData.GetState() == CHALLENGE_STATE.REMATCH)
		{
			pData = MultiplayerManager.GetInstance().GetActiveChallenge().GetLastChallenge();
		}

		int[] myscore = pData.GetScores(pData.GetPlayerSlot());
		// The opponent's slot is looked up by the opponent's id, and the player's own slot by the
		// parameterless overload.
		int[] oppScore = pData.GetScores(pData.GetPlayerSlot(pData.GetOpponent().GetId()));

		for(int i=0 ; i< Defs.NUMBER_OF_QUESTIONS_PER_MISSION ; i++)
		{
			// Each question takes two rows, own score then opponent's. The opponent row omits the
			// 10-pixel padding, so for i=0 the bars sit at y=90 and y=120.
			int iWidth = iDefWidth * myscore[i] / 100;

			GUI.Button(new Rect(iDefX, iStay++ * iShift + iBottomPadding, iWidth, iDefHeight), "EU: " + myscore[i]);

			iWidth = iDefWidth * oppScore[i] / 100;
			
			GUI.Button(new Rect(iDefX, iStay++ * iShift, iWidth, iDefHeight), "ELE: " + oppScore[i]);

		}

		iStay++;
		if (GUI.Button(new Rect(iDefX, iStay++ * iShift + iBottomPadding, iDefWidth, iDefHeight), "OK"))
		{
			// Unlike MyResults, the view is not reset here; it changes only when a state change
			// event runs UpdateFlow.
			MultiplayerManager.GetInstance().OnChallengeTurnFinish();
		}
	}


    //-----------------------------------------------------
    protected void OnGUI()
	{

		//
		// Common buttons.
		int iStay = 0;
		
		int iDefX = 35;
		int iDefWidth = 220;
		int iDefHeight = 30;
		int iBottomPadding = 10;
		int iShift = 40;
		
		// While disabled, only the Enable button is drawn, at y=10.
		if (!m_bEnabled)
		{
			if (GUI.Button(new Rect(iDefX, iStay++ * iShift + iBottomPadding, iDefWidth, iDefHeight), "Enable"))
			{
				m_bEnabled = true;
				Start();
			}
		}
		else
		{

			//
			// Disable
			if (GUI.Button(new Rect(iDefX, iStay++ * iShift + iBottomPadding, iDefWidth, iDefHeight), "DISABLE (Sim. HOME)"))
			{
				//
				// Trigger Home to enable leaving game.
				MultiplayerManager.GetInstance().ResetStages();
				
				// The current view is left as it is; re-enabling goes through Start, which sets it
				// back to Home.
				m_bEnabled = false;
			}

			if (GUI.Button(new Rect(iDefX, iStay++ * iShift + iBottomPadding, iDefWidth, iDefHeight), "BACK"))
			{
				MultiplayerManager.GetInstance().CancelStage();
			}





			// Quiz has no case, so during a quiz only DISABLE and BACK are drawn.
			switch(m_eCurrentView)
			{
			case VIEWS.Home:
				Home ();
				break;
			case VIEWS.SelectOpponent:
				SelectOpponent ();
				break;
			case VIEWS.SelectTheme:
				SelectTheme ();
				break;
			case VIEWS.MyResults:
				MyResults ();
				break;
			case VIEWS.ChallengeResults:
				ChallengeResults ();
				break;

			case VIEWS.PartialResult:
				PartialResult();
				break;
			}
		}
		
	}
    #endregion //VIEW RENDER METHODS
}
