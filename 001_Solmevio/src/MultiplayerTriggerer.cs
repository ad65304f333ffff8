/*
 * Listens to TriggerManager's static multiplayer events while the singleton lives, and turns them
 * into window and popup changes and MultiplayerManager calls. Start subscribes and OnDestroy
 * unsubscribes, so the static events never hold a destroyed instance. Challenge view-state changes
 * are dispatched by state, popup-close events by popup type, and a mission finish is passed to
 * MultiplayerManager before the friend-window caches are cleared.
 */
using UnityEngine;
using System.Collections;
using Solmevio.Localization;

public class MultiplayerTriggerer : Solmevio.Patterns.SingletonComponent<MultiplayerTriggerer>
{
	protected void Start()
	{
		RegisterTrigger();
	}

	protected void OnDestroy()
	{
		CancelTrigger();
	}

	protected void RegisterTrigger()
	{
		TriggerManager.OnChallengeStateChanged	+= this.OnChallengeStateChanged;
		TriggerManager.OnPanelOnSleep			+= this.OnPanelOnSleep;

		TriggerManager.OnMissionFinish			+= this.OnMissionFinish;
		TriggerManager.OnGameRestart			+= this.OnGameRestart;
		TriggerManager.OnMultiplayerInterrupted += this.OnMultiplayerInterrupted;
	}

	protected void CancelTrigger()
	{
		TriggerManager.OnChallengeStateChanged	-= this.OnChallengeStateChanged;
		TriggerManager.OnPanelOnSleep			-= this.OnPanelOnSleep;

		TriggerManager.OnMissionFinish			-= this.OnMissionFinish;
		TriggerManager.OnGameRestart			-= this.OnGameRestart;
		TriggerManager.OnMultiplayerInterrupted -= this.OnMultiplayerInterrupted;
	}

	protected void OnChallengeStateChanged(TriggerManager.EVENT eEvent, params object[] parameters)
	{
		// Both leading parameters must have the expected types, or the event is ignored.
		if (parameters.Length >= 2 && parameters[0] is CHALLENGE_STATE && parameters[1] is CHALLENGE_VIEW_STATE) {
			CHALLENGE_VIEW_STATE eCHALLENGE_VIEW_STATE = (CHALLENGE_VIEW_STATE)parameters[1];

			switch (eCHALLENGE_VIEW_STATE) {
				case CHALLENGE_VIEW_STATE.CHALLENGE_RESULTS:
					ShowSummary();
				break;
				case CHALLENGE_VIEW_STATE.MY_RESULTS:
					ShowOpponentTurn();
				break;
				case CHALLENGE_VIEW_STATE.SELECT_OPPONENT:
					SelectOpponent();
				break;
				case CHALLENGE_VIEW_STATE.PARTIAL_RESULT:
					ShowPartialResult();
				break;
				case CHALLENGE_VIEW_STATE.QUIZ:
					// The quiz starts with whatever challenge MultiplayerManager reports as
					// active.
					MissionManager.StartChallengeMission(MultiplayerManager.GetInstance().GetActiveChallenge());
					break;
				case CHALLENGE_VIEW_STATE.SELECT_THEME:
					SelectTheme();
				break;
				case CHALLENGE_VIEW_STATE.FINISHING:
					FinishGame();
				break;
				default:
				break;
			}
		}
	}

	protected void OnMultiplayerInterrupted(TriggerManager.EVENT eEvent, params object[] parameters)
	{
		GenericPopup pPopup = GenericPopup.Spawn();
		// Closing the notice runs FinishGame, which returns to the pre-challenge window.
		pPopup.ShowConfirm(string.Empty, Lokaki.GetText(239), null);
		pPopup.SetOnCloseDelegate(FinishGame);
	}

	protected void OnMissionFinish(TriggerManager.EVENT eEvent, params object[] parameters)
	{
		if (parameters.Length > 0 && parameters[0] is MissionData) {
			MissionData pMissionData	= (MissionData)parameters[0];

			MultiplayerManager.GetInstance().OnQuizStateFinish(pMissionData);
		}

		// Runs whether or not mission data came with the event.
		ClearWindowCache();
	}

	protected void OnPanelOnSleep(TriggerManager.EVENT eEvent, params object[] parameters)
	{
		if (parameters != null && parameters.Length > 0)
		{
			// Closing a summary popup or an opponent's-turn popup both end the challenge turn.
			bool bIspopup = parameters[0] is SummaryPvpPopup;
			if(bIspopup)
			{
				MultiplayerManager.GetInstance().OnChallengeTurnFinish();
			}
			else if(parameters[0] is OpponentsTurnPopup)
			{
				OpponentsTurnPopup pPopup = (OpponentsTurnPopup)parameters[0];
				MultiplayerManager.GetInstance().OnChallengeTurnFinish();

			}
			else if(parameters[0] is PartialResultPopup)
			{
				MultiplayerManager.GetInstance().OnPartialResultClose();
			}
			else if(parameters[0] is NoEnergyPopup)
			{
				MultiplayerManager.GetInstance().CancelStage();
			}
		}
	}

	protected void OnGameRestart(TriggerManager.EVENT eEvent, params object[] parameters)
	{
		// Destroying the object runs OnDestroy, which removes all five handlers.
		DestroyImmediate(gameObject);
	}

	protected void ShowSummary()
	{
		ChallengeData pChallengeData = MultiplayerManager.GetInstance().GetActiveChallenge();
		// A rematch shows the result of the challenge before it.
		if (pChallengeData.GetState() == CHALLENGE_STATE.REMATCH) {
			pChallengeData = MultiplayerManager.GetInstance().GetActiveChallenge().GetLastChallenge();
		}

		// A draw is shown with the opponent's-turn popup instead of the summary.
		if(pChallengeData.IsDraw())
		{
			OpponentsTurnPopup pPopup = UIPopupManager.GetPopup<OpponentsTurnPopup>();
			if(pPopup != null)
			{
				pPopup.SetChallengeData(pChallengeData);
				pPopup.Queue();
			}

		}
		else
		{
			SummaryPvpPopup pPopup = UIPopupManager.GetPopup<SummaryPvpPopup>();
			if(pPopup != null)
			{
				pPopup.SetChallengeData(pChallengeData);
				pPopup.Queue();
			}
		}
	}

	protected void ShowOpponentTurn()
	{
		OpponentsTurnPopup pPopup = UIPopupManager.GetPopup<OpponentsTurnPopup>();
		if (pPopup != null) {
			ChallengeData pChallengeData = MultiplayerManager.GetInstance().GetActiveChallenge();

			pPopup.SetChallengeData(pChallengeData);
			pPopup.Queue();
		}
	}

	protected void SelectOpponent()
	{
		object pCurrentWindow = UIWindowManager.GetCurrentWindow();
		if(pCurrentWindow is SelectThemeWindow)
		{
			// From the theme window, opponent selection goes back rather than opening a new
			// window.
			UIWindowManager.GoBack();
		}
		else
		{
			if (QuizUtility.HasFacebook()) {
				UIWindowManager.OpenWindow<ChallengeFriendWindow>();
			}
			else
			{
				// Input stays locked under this key until the random-opponent callback unlocks it
				// with the same key.
				UIOktCamera.GetInstance().LockInput("SelectOpponent");
				MultiplayerManager.GetInstance().SelectRandomOpponent(()=>
				{
					UIOktCamera.GetInstance().UnlockInput("SelectOpponent", true);
				});
			}
		}
	}

	protected void ShowPartialResult()
	{
		PartialResultPopup pPopup = UIPopupManager.GetPopup<PartialResultPopup>();
		if(pPopup != null){
			ChallengeData pLastChallengeData	= MultiplayerManager.GetInstance().GetActiveChallenge().GetLastChallenge();
			ThemeData pThemeData				= MultiplayerManager.GetInstance().GetActiveChallenge().GetTheme();

			pPopup.SetChallengeData(pLastChallengeData);
			pPopup.SetThemeData(pThemeData);
			pPopup.Queue();
		}
	}

	protected void SelectTheme()
	{
		object pCurrentWindow = UIWindowManager.GetCurrentWindow();
		if(pCurrentWindow is ChallengeFriendWindow){
			ChallengeFriendWindow pChallengeFriendWindow = UIWindowManager.GetWindow<ChallengeFriendWindow>();
			// The random-opponent loading indicator is hidden before the theme window opens over
			// the friend window.
			pChallengeFriendWindow.SetRandomLoadingVisible(false);
		}
		UIWindowManager.OpenWindow<SelectThemeWindow>();
	}

	protected void FinishGame()
	{
		UIWindowManager.OpenWindow<PreChallengeFriendWindow>();
	}

	public void ClearWindowCache()
	{
		PreChallengeFriendWindow pPreChallengeFriendWindow	= UIWindowManager.GetWindow<PreChallengeFriendWindow>(true);
		ChallengeFriendWindow pChallengeFriendWindow		= UIWindowManager.GetWindow<ChallengeFriendWindow>(true);

		// Each window is cleared only when the lookup returns it.
		if(pPreChallengeFriendWindow != null)
		{
			pPreChallengeFriendWindow.ClearCache();
		}

		if(pChallengeFriendWindow != null)
		{
			pChallengeFriendWindow.ClearCache();
		}
	}
}
