using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Solmevio.CoroutineTrees;
using Solmevio.Patterns;
using Solmevio.Trigger;
using Solmevio.Localization;
using Solmevio.AdSystem;
using Solmevio.Utils;
using Config = Solmevio.AdSystem.Config;

public class MinigameManager
{
	public enum MinigameState
	{
		INITIALIZING = 0,
		RUNNING = 1,
		FINISHED = 2,
		FAILED = 3
	}

	protected static MinigameManager m_pInstance = null;
	protected static MissionData m_pCurrentMissionData = null;

	protected int m_iOldStars = 0;
	protected int m_iOldScore = 0;
	protected MissionData m_pOldMissionData = null;

	protected MinigameState m_eCurrentMinigameState = MinigameState.INITIALIZING;
	protected System.Type m_pReturnWindow = null;

	protected UnityEngine.CameraClearFlags m_ePreviousCameraFlags;

	/// <summary>
	/// Tenta iniciar um minigame com o missionData passado como parametro.
	/// </summary>
	/// <param name="pMissionData"></param>
	public static void StartMinigame(MissionData pMissionData, bool bIgnoreEnergy = false)
	{
		m_pCurrentMissionData = pMissionData;

		bool ExecuteMission = true;

#if !UNITY_EDITOR
		if(!bIgnoreEnergy && PlayerDataManager.GetData() != null && !PlayerDataManager.GetData().HasEnergy())
		{
			ExecuteMission = false;

			bool bNoAdErrorShown = true;

			if(OktDirect.AdSystem != null)
			{
				bNoAdErrorShown = false;

				GenericPopup popup = GenericPopup.Spawn();
				popup.Hide();
				popup.ReadyYesCancel(
					Lokaki.GetText(282),
					Lokaki.GetText(284),
					delConfirm:()=>{
						OktDirect.AdSystem.ShowRewardAd("No_More_Lives", (string sServiceName, OktAdSystem.AdResult completed, Config.RewardInfo reward) =>
						{
							if (completed == OktAdSystem.AdResult.SUCCESS)
							{
								StartMinigame(m_pCurrentMissionData, true);
							}
						});},
					delCancel:()=>{
						TriggerManager.GetInstance().TriggerOnRewardedAdOffer("No_More_Lives");

						UIPopupManager.OpenPopup<NoEnergyPopup>();
					});

				popup.Queue(-5);
			}

			if (bNoAdErrorShown)
				UIPopupManager.OpenPopup<NoEnergyPopup>();
		}
#endif

		if(ExecuteMission && pMissionData != null)
		{
			m_pInstance = new MinigameManager();
			
			m_pInstance.m_pOldMissionData = pMissionData;
			m_pInstance.m_pOldMissionData.SetScores(new int[] { pMissionData.GetScore() });
			m_pInstance.m_iOldStars = pMissionData.GetStars();
			m_pInstance.m_iOldScore = pMissionData.GetScore();

			if(m_pInstance.m_pOldMissionData.GetSelectedThemeList().Count == 0 || !m_pInstance.m_pOldMissionData.GetSelectedThemeList().TrueForAll((ThemeData theme) => { return theme.IsMinigame(); }))
			{
				Debug.Log("No theme was selected! Can't initialize a minigame without a theme.");
				return;
			}
			
			Dictionary<string, object> dParams = new Dictionary<string, object>();
			dParams.Add("MinigameName", m_pInstance.m_pOldMissionData.GetSelectedThemeList()[0].GetName());

			OktCoroutineTrees corutine = GameObject.FindObjectOfType<OktCoroutineTrees>();
			if (corutine == null)
			{
				Debug.LogError("[MinigameManager] Failed to start the minigame. Reason: No OktInitialization Exists!!!!");
				return;
			}

			if (UIWindowManager.GetCurrentWindow() != null)
				m_pInstance.m_pReturnWindow = UIWindowManager.GetCurrentWindow().GetType();
			else
				m_pInstance.m_pReturnWindow = null;

			OktTriggerManager.AddEvent((TriggerManager.EVENT.OnMinigameStart).ToString(), OnMinigameStart, 1);

			//Will execute the minigame logic for the selected theme type
			corutine.ExecuteTree("MG_BaseTree", "MG_BaseTree", m_pInstance.OnMinigameInitializationSuccessfull, m_pInstance.OnMinigameInitializationFailed, dParams);
			m_pInstance.m_eCurrentMinigameState = MinigameState.INITIALIZING;
		}
		else
		{
			Debug.LogError("[MinigameManager] Mission is null!");
		}
	}

	/// <summary>
	/// Finaliza o Minigame passado como parametro.
	/// </summary>
	/// <param name="iNewScore"></param>
	/// <param name="iNewStars"></param>
	public static void FinishMinigame(int iNewScore, int iNewStars)
	{
		MinigameState eCurrentMinigameState = m_pInstance.m_eCurrentMinigameState;
		if (eCurrentMinigameState != MinigameState.RUNNING)
		{
			Debug.Log("Failed to finish the Minigame. Reason: the current minigame is not running! It is [" + eCurrentMinigameState.ToString() + "]");
			return;
		}

		/// Return Camera to Previous State
		UIOktCamera cam = UIOktCamera.GetInstance();
		if(cam != null)
		{
			cam.cachedCamera.clearFlags = m_pInstance.m_ePreviousCameraFlags;
		}

		if (m_pInstance.m_pReturnWindow == null)
		{
			UIWindowManager.CloseAllWindows();
			return;
		}

		int iSafetyCounter = 893;
		while (UIWindowManager.GetCurrentWindow().GetType() != m_pInstance.m_pReturnWindow)
		{
			UIWindowManager.GoBack();
			if (--iSafetyCounter < 3)
			{
				Debug.LogError("endless loop when finish minigame.");
				break;
			}
		}

		HeaderFrame header = UIFrameManager.OpenFrame<HeaderFrame>();

		bool bChanged = false;
		bool bFirstWin = false;

		// A first win: no stars before (0, or -1 when never played).
		if (m_pInstance.m_iOldStars <= 0 && iNewStars > 0)
			bFirstWin = true;

		MissionData NewMissionData = new MissionData(m_pInstance.m_pOldMissionData, iNewStars, iNewScore, 1);

		int iNewlyEarnedStars = 0;
		if (iNewStars > m_pInstance.m_iOldStars || iNewScore > m_pInstance.m_iOldScore)
		{
			bChanged = true;
		}

		if (iNewStars > m_pInstance.m_iOldStars)
			m_pInstance.m_pOldMissionData.SetStars(iNewStars);

		if (iNewStars > 0 && iNewScore > m_pInstance.m_iOldScore) // Mission succeeded
			m_pInstance.m_pOldMissionData.SetScore(iNewScore);

		if (bChanged)
		{
			WorldData pSelectedWorld = SinglePlayerModeManager.GetInstance().GetSelectedWorld();
			if (pSelectedWorld != null)
			{
				iNewlyEarnedStars = iNewStars - Mathf.Max(0, m_pInstance.m_iOldStars);
				int iNewWorldStars = pSelectedWorld.GetStars() + iNewlyEarnedStars;
				pSelectedWorld.SetStars(iNewWorldStars);
				
				TriggerManager.GetInstance().TriggerOnWorldStarChanged(pSelectedWorld, iNewlyEarnedStars);
			}
			if(iNewlyEarnedStars > 0)
			{
				int iNewXP = iNewlyEarnedStars * GameManager.GetSettings().GetExperienceStarMultiplier();
				PlayerDataManager.GetInstance().AddExperience(iNewXP);
			}
		}
	
		//Send trigger regardless of victory or not
		TriggerManager.GetInstance().TriggerOnMissionFinishEvent(NewMissionData);
		Scheduler.Execute(m_pInstance.ShowSummaryPopup(NewMissionData, iNewScore, iNewStars, bFirstWin, bChanged));
	}

	protected IEnumerator ShowSummaryPopup(MissionData pNewMissionData, int iNewScore, int iNewStars, bool bFirstWin, bool bChanged)
	{
		while (UIWindowManager.GetCurrentWindow().GetType() != typeof(MissionMapWindow) || UIWindowManager.GetCurrentWindow().IsAnimating())
		{
			yield return null;//Wait until its time to show victory popup.
		}
		while (UIFrameManager.IsOpen<LoadingScreenFrame>() || UIFrameManager.GetFrame<LoadingScreenFrame>(false).IsAnimating())
		{
			yield return null;//Wait until its time to show victory popup.
		}

		yield return null;
		yield return null;

		SummaryPopup popup = UIPopupManager.GetPopup<SummaryPopup>(false);
		// The reused popup shows the first win text only on the result that pays it.
		if (popup != null)
			popup.SetDescriptionVictory("");
		
		if(iNewStars == 0)
		{
			if (popup != null)
				popup.SetViewMode(SummaryBasePopup.MODE.Defeat);
			TriggerManager.GetInstance().TriggerOnMissionFailEvent(pNewMissionData);
		}
		else
		{
			if (popup != null)
				popup.SetViewMode(SummaryBasePopup.MODE.Victory);

			TriggerManager.GetInstance().TriggerOnMissionCompleteEvent(pNewMissionData, bChanged, bFirstWin);

			if (popup != null && bFirstWin && pNewMissionData.GetRewardQuantity() > 0)
				popup.SetDescriptionVictory(Lokaki.GetText(211));
		}

		if(popup != null)
		{
			popup.SetPlayerData(PlayerDataManager.GetData());

			popup.SetMinigameResult(BaseMinigameController.m_sResult);

			popup.SetMissionData(pNewMissionData);
			popup.Queue();
		}
	}

	protected void OnMinigameInitializationSuccessfull()
	{
		m_pInstance.m_eCurrentMinigameState = MinigameManager.MinigameState.RUNNING;
	}

	protected void OnMinigameInitializationFailed()
	{
		m_pInstance.m_eCurrentMinigameState = MinigameManager.MinigameState.FAILED;
	}

	protected static void OnMinigameStart(OktTriggerEvent pEvent)
	{
		UIOktCamera cam = UIOktCamera.GetInstance();
		if (cam != null)
		{
			m_pInstance.m_ePreviousCameraFlags = cam.cachedCamera.clearFlags;
			cam.cachedCamera.clearFlags = UnityEngine.CameraClearFlags.Nothing;
		}
	}
}
