/*
 * Runs whole game starts through PlayerHost and TestEngine, each test holding a server in a using
 * block so it is disposed when the test ends, then booting devices and stepping frames with
 * RunUntil until a window or popup appears. Server state is read back through ServerPlayers, and
 * device state through the PlayerData.dat SQLite file in the folder StartDevice returns.
 * m_vStarted and m_vFailed are filled by handlers on the static node events, and each handler is
 * taken off again so it does not outlive its test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Net.Http;
using System.Reflection;
using Solmevio.CoroutineTrees;
using UnityEngine;
using Xunit;

/// <summary>
/// The whole start, from the host's set-up of the first scene, against the game server
/// stand-in: the preload tree, a new account on the server and in SQLite, HomeWindow; then a second
/// start on the same device logs in to that account.
/// </summary>
public class StartTests
{
	/// <summary>
	/// The exact order in which NodeStart reports nodes on a first start that ends with a guest
	/// account. Assert.Equal compares the whole sequence, so an extra, missing or reordered node
	/// fails the test.
	/// </summary>
	private static readonly string[] FIRST_START =
	{
		"PreloadTree", "LoadSplashScreenNode", "ShowLoadingScreenNode", "InitGameWebService", "ConnectionCheckerNode", "SelectServerNodeBranch",
		"SelectServerNode", "TestServerNodeBranch", "TestServerNode", "DownloadGameSettingsNode", "LoadLokakiNode",
		"OktDirectInitializationNode", "AttemptLoginNode", "Account", "CreateAccountNode", "DownloadOthersNode",
		"NodeInitialRequests", "InitSettingsNode", "FinishLoadingNode"
	};

	/// <summary>
	/// xUnit builds a new instance for each test, so both lists start empty in every test.
	/// </summary>
	private readonly List<string> m_vStarted = new List<string>();
	private readonly List<string> m_vFailed = new List<string>();

	[Fact]
	public void TheGameStartsToHomeWithANewAccountAndASecondStartLogsInToIt()
	{
		using (var pServer = TestEngine.StartServer())
		{
			// NodeStart and NodeFailure are static, so the handlers are attached before
			// StartDevice to catch the very first node.
			Action<BaseCoroutineNode, CoroutineTreeContext> dStart = (n, c) => m_vStarted.Add(n.Name);
			Action<BaseCoroutineNode, CoroutineTreeContext, string> dFail = (n, c, s) => m_vFailed.Add(n.Name + ": " + s);
			BaseCoroutineNode.NodeStart += dStart;
			BaseCoroutineNode.NodeFailure += dFail;
			try
			{
				// The returned device folder is kept so the second start can boot the same device.
				string sData = TestEngine.StartDevice(pServer);
				Assert.True(PlayerHost.Host.RunUntil(() => UIWindowManager.IsOpen<LoginWindow>(), 60));
				// The guest tap is sent only once LoginWindow is open; Execute returns the echoed
				// command text.
				Assert.Equal("tapped LoginWindow.OnClickGuest", PlayerHost.Host.Execute("tap LoginWindow.OnClickGuest"));
				Assert.True(PlayerHost.Host.RunUntil(() => UIWindowManager.GetCurrentWindow() is HomeWindow, 60));
				Assert.Equal(FIRST_START, m_vStarted);
				Assert.Empty(m_vFailed);
				Assert.Equal(ScenePreload.LOADING_STATES.READY, ScenePreload.GetInstance().GetState());
				Assert.StartsWith("window HomeWindow (current)", PlayerHost.Host.Screen());

				// The id the server gave must be positive and must show up as a quoted string in
				// the server's RequestPlayerData reply.
				long iId = PlayerDataManager.GetData().GetId();
				Assert.True(iId > 0);
				Assert.Contains("\"id\":\"" + iId + "\"", ServerPlayers(pServer, iId));
				var pDb = new SQLiteDB();
				pDb.Open(Path.Combine(sData, "PlayerData.dat"));
				var pQuery = new SQLiteQuery(pDb, "select id from player");
				// Step returns true for the one row and false after it, so the player table holds
				// exactly one row, and it carries the same id.
				Assert.True(pQuery.Step());
				Assert.Equal(iId.ToString(), pQuery.ToDictionary()["id"]);
				Assert.False(pQuery.Step());
				pQuery.Release();
				pDb.Close();

				// Only the started list is cleared; m_vFailed keeps collecting, so the later
				// Assert.Empty covers both starts.
				m_vStarted.Clear();
				TestEngine.StartDevice(pServer, sData);
				Assert.True(PlayerHost.Host.RunUntil(() => UIWindowManager.GetCurrentWindow() is HomeWindow, 60));
				// A start without CreateAccountNode that reaches HomeWindow with no guest tap has
				// logged in to the saved account.
				Assert.DoesNotContain("CreateAccountNode", m_vStarted);
				Assert.Contains("FinishLoadingNode", m_vStarted);
				Assert.Empty(m_vFailed);
				Assert.Equal(iId, PlayerDataManager.GetData().GetId());
			}
			finally
			{
				// Runs even when an assertion throws, so the static events drop this instance's
				// handlers.
				BaseCoroutineNode.NodeStart -= dStart;
				BaseCoroutineNode.NodeFailure -= dFail;
			}
		}
	}

	[Fact]
	public void AFirstStartWithNoServerSaysSoAndItsButtonStartsAgainOnceTheServerIsThere()
	{
		// NewServer returns a server that is not listening yet, so the first start cannot reach
		// it.
		using (var pServer = TestEngine.NewServer())
		{
			TestEngine.StartDevice(pServer);
			Assert.True(PlayerHost.Host.RunUntil(() => PlayerHost.Host.Screen().Contains("popup GenericPopup"), 30));
			Assert.Contains("m_labelDescription: No internet connection. Check your connection and try again.", PlayerHost.Host.Screen());

			// The server is started before OK is pressed, so the retry the button triggers finds
			// it.
			pServer.Start();
			Assert.Equal("pressed GenericPopup OK", PlayerHost.Host.Execute("press GenericPopup OK"));
			Assert.True(PlayerHost.Host.RunUntil(() => UIWindowManager.IsOpen<LoginWindow>(), 60));
		}
	}

	[Fact]
	public void BackFromTheBackgroundTheGameRechecksItsConnectionAndAfterTheRestartTimeRestartsToHome()
	{
		// The settings' RestartTime drops from 60 to 2, so a short pause is enough to cross it.
		using (var pServer = TestEngine.StartServer(("<RestartTime>60<", "<RestartTime>2<")))
		{
			TestEngine.StartDevice(pServer);
			Assert.True(PlayerHost.Host.RunUntil(() => UIWindowManager.IsOpen<LoginWindow>(), 60));
			PlayerHost.Host.Execute("tap LoginWindow.OnClickGuest");
			Assert.True(PlayerHost.Host.RunUntil(() => UIWindowManager.GetCurrentWindow() is HomeWindow, 60));
			// Kept to tell a resumed session, which keeps this ScenePreload, from a restart, which
			// makes a new one.
			ScenePreload pPreload = ScenePreload.GetInstance();

			// A pause shorter than the restart time shows the loading frame while the connection
			// is rechecked, then returns to HomeWindow with the same ScenePreload.
			PlayerHost.Host.Execute("pause 1");
			Assert.Contains("frame LoadingScreenFrame", PlayerHost.Host.Screen());
			PlayerHost.Host.Execute("wait 3");
			Assert.StartsWith("window HomeWindow (current)", PlayerHost.Host.Screen());
			Assert.Same(pPreload, ScenePreload.GetInstance());

			// A pause of 2.5 exceeds the restart time of 2, so LoadingScreenWindow opens and a new
			// ScenePreload runs the start again.
			PlayerHost.Host.Execute("pause 2.5");
			Assert.True(PlayerHost.Host.RunUntil(() => UIWindowManager.IsOpen<LoadingScreenWindow>(), 5));
			Assert.True(PlayerHost.Host.RunUntil(() => UIWindowManager.GetCurrentWindow() is HomeWindow, 60));
			Assert.NotSame(pPreload, ScenePreload.GetInstance());
		}
	}

	[Fact]
	public void ThreeDevicesOnOneServerEachKeepTheIdTheServerGaveThem()
	{
		using (var pServer = TestEngine.StartServer())
		{
			var vIds = new HashSet<string>();
			for (int i = 0; i < 3; i++)
			{
				// No folder is passed, so each pass boots a new device with an empty folder.
				string sData = TestEngine.StartDevice(pServer);
				Assert.True(PlayerHost.Host.RunUntil(() => UIWindowManager.IsOpen<LoginWindow>(), 60));
				PlayerHost.Host.Execute("tap LoginWindow.OnClickGuest");
				Assert.True(PlayerHost.Host.RunUntil(() => UIWindowManager.GetCurrentWindow() is HomeWindow, 60));
				// The device's player row is the server's player of that id.
				var pDb = new SQLiteDB();
				pDb.Open(Path.Combine(sData, "PlayerData.dat"));
				var pQuery = new SQLiteQuery(pDb, "select id, name from player");
				Assert.True(pQuery.Step());
				var vRow = pQuery.ToDictionary();
				Assert.Equal(PlayerDataManager.GetData().GetId().ToString(), vRow["id"]);
				// The name in the device's row must match the server's player of that id.
				Assert.Contains("\"name\":\"" + vRow["name"] + "\"", ServerPlayers(pServer, long.Parse(vRow["id"])));
				// HashSet.Add returns false on a duplicate, so the three ids must all differ.
				Assert.True(vIds.Add(vRow["id"]));
				pQuery.Release();
				pDb.Close();
			}
		}
	}

	[Fact]
	public void ANewAccountAfterTheDevicesRowIsMadeInvalidHasTheServersIdAndLeavesTheOtherPlayer()
	{
		using (var pServer = TestEngine.StartServer())
		{
			HubJobsTests.Boot(pServer);
			// The name of the first booted player, which the test expects the server to keep under
			// id 1.
			string sOther = "\"name\":\"" + PlayerDataManager.GetData().Name + "\"";
			string sData = HubJobsTests.Boot(pServer);
			// The row no longer fits its hash: the next start makes a new account.
			var pDb = new SQLiteDB();
			pDb.Open(Path.Combine(sData, "PlayerData.dat"));
			var pQuery = new SQLiteQuery(pDb, "update player set coins=coins+1");
			pQuery.Step();
			pQuery.Release();
			pDb.Close();
			// The same folder is booted with the altered row, and the guest tap makes the new
			// account.
			TestEngine.StartDevice(pServer, sData);
			Assert.True(PlayerHost.Host.RunUntil(() => UIWindowManager.IsOpen<LoginWindow>(), 60));
			PlayerHost.Host.Execute("tap LoginWindow.OnClickGuest");
			Assert.True(PlayerHost.Host.RunUntil(() => UIWindowManager.GetCurrentWindow() is HomeWindow, 60));

			// Booting the folder again loads the account the device now holds.
			HubJobsTests.Boot(pServer, sData);
			long iId = PlayerDataManager.GetData().GetId();
			Assert.Contains("\"name\":\"" + PlayerDataManager.GetData().Name + "\"", ServerPlayers(pServer, iId));
			// The player with id 1 still has the first device's name, so the new account did not
			// take over that id.
			Assert.Contains(sOther, ServerPlayers(pServer, 1));
		}
	}

	[Fact]
	public void AStartWhoseServerListRequestFailsOnceSelectsTheServerFromTheRetry()
	{
		using (var pServer = TestEngine.StartServer())
		{
			string sData = TestEngine.StartDevice(pServer);
			Assert.True(PlayerHost.Host.RunUntil(() => UIWindowManager.IsOpen<LoginWindow>(), 60));
			PlayerHost.Host.Execute("tap LoginWindow.OnClickGuest");
			Assert.True(PlayerHost.Host.RunUntil(() => UIWindowManager.GetCurrentWindow() is HomeWindow, 60));

			// The server is back in the second before the retry, which selects it.
			pServer.Stop();
			TestEngine.StartDevice(pServer, sData);
			// Reads the node's private attempt counter through reflection.
			var fAttempts = typeof(SelectServerNode).GetField("m_iSelectServerAttempts", BindingFlags.Instance | BindingFlags.NonPublic);
			// Waits until the node exists and its counter reads 2 while the server is still
			// stopped; the server is started only then.
			Assert.True(PlayerHost.Host.RunUntil(() => GameObject.Find("SelectServerNode") is GameObject p && (int)fAttempts.GetValue(p.GetComponent<SelectServerNode>()) == 2, 30));
			pServer.Start();
			// Attached after the server is back, so failures of the earlier attempts are not
			// counted.
			Action<BaseCoroutineNode, CoroutineTreeContext, string> dFail = (n, c, s) => m_vFailed.Add(n.Name + ": " + s);
			BaseCoroutineNode.NodeFailure += dFail;
			bool bHome = PlayerHost.Host.RunUntil(() => UIWindowManager.GetCurrentWindow() is HomeWindow, 60);
			// Removed before asserting, so a failed assertion leaves no handler on the static
			// event.
			BaseCoroutineNode.NodeFailure -= dFail;
			Assert.True(bHome);
			Assert.Empty(m_vFailed);
			// Exactly one server was selected from the retried list.
			Assert.Single(GameWebService.GetInstance().Servers);
		}
	}

	[Fact]
	public void TheSettingsDownloadIsCompleteOnlyAtItsEndAndAFileThatFailsStopsTheFirstStart()
	{
		// Puts ERROR_NO_DATA in place of the newline after </MapStyle> in every settings XML file,
		// so serving those files fails.
		using (var pServer = TestEngine.StartServer(("</MapStyle>\n", "</MapStyle>ERROR_NO_DATA")))
		{
			TestEngine.StartDevice(pServer);
			var vComplete = new List<bool>();
			// Registered after StartDevice, which clears the trigger manager's event table; on
			// each downloaded file it records whether the download reports itself complete.
			Solmevio.Trigger.OktTriggerManager.AddEvent(TriggerManager.EVENT.OnGameSettingFileDownloaded.ToString(),
				p => vComplete.Add(GameDataDownloader.GetInstance().IsDownloadComplete()));
			Assert.True(PlayerHost.Host.RunUntil(() => PlayerHost.Host.Screen().Contains("popup GenericPopup"), 60));
			Assert.Contains("m_labelDescription: No internet connection. Check your connection and try again.", PlayerHost.Host.Screen());
			Assert.False(UIWindowManager.IsOpen<LoginWindow>());
			// At least one file event fired, and none of them saw the download as complete, since
			// the failing file stops it before its end.
			Assert.NotEmpty(vComplete);
			Assert.DoesNotContain(true, vComplete);
		}
	}

	/// <summary>
	/// A plain GET of RequestPlayerData for a one-id list; .Result blocks until the body arrives,
	/// and the raw text is returned for Contains checks.
	/// </summary>
	private static string ServerPlayers(GameServer.Server pServer, long iId)
	{
		using (var pClient = new HttpClient())
		{
			return pClient.GetStringAsync(pServer.BaseUrl + "/RequestPlayerData?id_list=[" + iId + "]").Result;
		}
	}
}
