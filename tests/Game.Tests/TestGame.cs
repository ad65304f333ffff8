using System;
using System.Collections.Generic;
using System.Diagnostics;
using Solmevio.Web;
using UnityEngine;
using UnityStandIn;

/// <summary>
/// Brings the game's data side up as the loading scene does (shared by the tests of issues 10-14):
/// a fresh engine and device, the data singletons cleared, GameManager, the injected services and
/// a new local account; and a GameWebService set up as InitGameWebService does.
/// </summary>
public static class TestGame
{
	public static PlayerData StartPlayer()
	{
		TestEngine.Start();
		ServiceLocator.ClearInstance();
		PlayerDataManager.ClearInstance();
		// No player (nor its Facebook user) is left from an earlier test.
		PlayerDataManager.Data = null;
		GameDataStorageManager.ClearInstance();
		SinglePlayerModeManager.ClearInstance();
		new GameObject("GameManager").AddComponent<GameManager>();
		ServiceLocator.InjectDependency();
		return PlayerDataManager.GetInstance().CreateAccount();
	}

	public static GameWebService StartWebService(string sServerUrl)
	{
		GameWebService pService = new GameObject("GameWebService").AddComponent<GameWebService>();
		Dictionary<string, string> vDefaults = new Dictionary<string, string> { { "ci", "1.4.13" } };
		pService.Init(new OktWebServerConfig("test-secret", 5f, 1f, vDefaults, true, "md5", false, 30f));
		pService.AddServer(new OktServerConfig(sServerUrl, "%SERVER_URL%/%ACTION%", sServerUrl));
		return pService;
	}

	/// <summary>
	/// Runs frames until bDone holds (false after 10 s of wall time).
	/// </summary>
	public static bool RunUntil(Func<bool> bDone)
	{
		Stopwatch pClock = Stopwatch.StartNew();
		while (!bDone() && pClock.Elapsed.TotalSeconds < 10)
		{
			Engine.Step();
		}
		return bDone();
	}
}
