/*
 * A manual test harness for the web service and player data calls. Start initializes the service
 * with this component's own secret and server, then pings it. OnGUI draws buttons that run account
 * and world-unlock calls, and SyncAccountCallback only logs the sync results.
 */
using System.Collections.Generic;
using UnityEngine;
using Solmevio.Web;
using Solmevio.Patterns;
using Solmevio.Web.WebUtils;
using Solmevio.JSON;

public class TestWSComponent : MonoBehaviour {

	public string m_sSecret = "YOUR_SECRET_HERE";
	/// <summary>The test server that Start adds.</summary>
	public string m_sServerUrl = "http://quizservices.example/olympic-quiz-server/www/api/1.0.0/app/index.php";

	// Use this for initialization
	void Start () {

		ServiceLocator.InjectDependency();

		// Initialization
		Dictionary<string, string> lDefaultParams = new Dictionary<string, string>();

		// Unlike GetCi in InitGameWebService, the ci parameter here is just the game version
		// number.
		string sClientInfo = Defs.GAME_VERSION_NUMBER.ToString();
		lDefaultParams.Add("ci", sClientInfo);
		OktWebServerConfig pWebConfig = new OktWebServerConfig(m_sSecret, 5f, 1.0f, lDefaultParams, true, "md5", false, 30f);

		GameWebService.GetInstance().Init(pWebConfig);
		GameWebService.GetInstance().AddServer(new OktServerConfig(m_sServerUrl, string.Empty, m_sServerUrl + "/"));
		// END: Initialization

	
		// Server Service Calls
		GameWebService.GetInstance().TestServer((OktWebRequestCallback)null);
		// END: Server Service Calls

	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	
	// TEST GUIS -----------------------------------------------------------------------------
	
	private void OnGUI()
	{
		int iCount = 0;
		
		int iPositionX = 0;
		int iWidth = 220;
		int iHeight = 30;
		
		// Player Save Test
		if(GUI.Button(new Rect(iPositionX, iCount++ * 50 + 20, iWidth, iHeight), "Create and Sync Account Test"))
		{
			PlayerData pdata = SingletonClass<PlayerDataManager>.GetInstance().CreateAccount();
			SingletonClass<PlayerDataManager>.GetInstance().SyncAccount(SyncAccountCallback);
		}

		if(GUI.Button(new Rect(iPositionX, iCount++ * 50 + 20, iWidth, iHeight), "Sync Account Test"))
		{
			// The sync runs only when a local save is found; otherwise a warning is logged.
			bool bHasLocalData = SingletonClass<PlayerDataManager>.GetInstance().ProcessLogin();

			if(bHasLocalData)
			{
				PlayerData pData = PlayerDataManager.Data;
				SingletonClass<PlayerDataManager>.GetInstance().SyncAccount(SyncAccountCallback);
			}
			else
			{
				Debug.LogWarning("NO local save found");
			}
		}




		if(GUI.Button(new Rect(iPositionX, iCount++ * 50 + 20, iWidth, iHeight), "UnlockWorld Test"))
		{
			SingletonClass<PlayerDataManager>.GetInstance().Logout();
			SingletonClass<PlayerDataManager>.GetInstance().ProcessLogin();
			List<WorldData> mWorldData = SingletonClass<SinglePlayerModeManager>.GetInstance().GetAvailableWorlds();
			// An empty world list makes mWorldData[0] throw ArgumentOutOfRangeException, and the
			// save below is then skipped.
			SingletonClass<PlayerDataManager>.GetInstance().UnlockWorld(mWorldData[0]);
			SingletonClass<PlayerDataManager>.GetInstance().SavePlayerProgress();
		}
	}

	public void SyncAccountCallback(GameDataSynchronizationManager.GameDataSynchronizationResponse pResponse)
	{
		Debug.Log("Success: " + pResponse.m_bSuccess + " msg: " + pResponse.m_sMessage);
	}
}
