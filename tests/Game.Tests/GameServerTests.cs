/*
 * Runs the game's web service against an in-process game server on port 18821 that serves the
 * shipped GameSettings folder; xUnit builds a new instance per test, so each test starts and stops
 * its own server. StartSyncedDevice gives each test a fresh account that SyncAccount has reported
 * as LocalDataUpdated. One test saves added coins, clears them locally and reads them back from
 * the server; the other posts a mission score from one device and finds it in the rank loaded by a
 * second.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Solmevio.Patterns;
using Xunit;

/// <summary>
/// The game's own GameWebService against the game server stand-in, started here.
/// Each persistent folder is a device of its own.
/// </summary>
public class GameServerTests : IDisposable
{
	private readonly GameServer.Server m_pServer = new GameServer.Server(18821, Path.Combine(AppContext.BaseDirectory, "Resources", "GameSettings"));

	public GameServerTests()
	{
		m_pServer.Start();
	}

	public void Dispose()
	{
		m_pServer.Stop();
	}

	/// <summary>
	/// A new device with a new account, synced as the login does.
	/// </summary>
	private PlayerData StartSyncedDevice()
	{
		PlayerData pPlayer = TestGame.StartPlayer();
		TestGame.StartWebService(m_pServer.BaseUrl);
		string sMessage = null;
		PlayerDataManager.GetInstance().SyncAccount(pResponse => sMessage = pResponse.m_sMessage);
		Assert.True(TestGame.RunUntil(() => sMessage != null));
		Assert.Equal(WS_MESSAGES.LocalDataUpdated.ToString(), sMessage);
		Assert.True(pPlayer.IsSynched());
		return pPlayer;
	}

	[Fact]
	public void AnAccountCreatedAndSyncedIsReadBackFromTheServer()
	{
		PlayerData pPlayer = StartSyncedDevice();
		PlayerDataManager pManager = PlayerDataManager.GetInstance();
		int iCoins = pPlayer.GetCoin() + 100;
		pManager.AddCoin(100);
		pManager.SavePlayerProgress();
		UnityStandIn.Engine.Run(1f);

		// With the local coins zeroed, the expected count can only come back from the server's
		// copy.
		pPlayer.SetCoin(0);
		string sMessage = null;
		pManager.RequestServerData(pResponse => sMessage = pResponse.m_sMessage);

		Assert.True(TestGame.RunUntil(() => sMessage != null));
		Assert.Equal(WS_MESSAGES.LocalDataUpdated.ToString(), sMessage);
		Assert.Equal(iCoins, PlayerDataManager.Data.GetCoin());
	}

	[Fact]
	public void AMissionScorePostedIsSeenInTheMissionRankOfAnotherPlayer()
	{
		long iPoster = StartSyncedDevice().GetId();
		GameWebService.GetInstance().CallProcessMissionRankUpdate(2, 730);
		UnityStandIn.Engine.Run(1f);

		PlayerData pReader = StartSyncedDevice();
		SingletonComponent<ScenePreload>.GetInstance().SetOnlineStatus(true);
		List<PlayerData> vRank = null;
		GameDataStorageManager.GetInstance().LoadMissionRank(vList => vRank = vList, 2);

		Assert.True(TestGame.RunUntil(() => vRank != null));
		// The second device has its own account, so the single rank entry matched is the poster's
		// score and not the reader's.
		Assert.NotEqual(iPoster, pReader.GetId());
		Assert.Equal(730, Assert.Single(vRank, p => p.GetId() == iPoster).GetScore());
	}
}
