/*
 * Tests the web layer against Listener, a loopback HttpListener whose background loop records each
 * request's path and decoded form and answers with the current Reply. Each test builds a local
 * player with TestGame.StartPlayer and a service with TestGame.StartWebService, makes a call, then
 * steps frames with RunUntil until the callback, the request queue or the pending actions change.
 * Every test listens on its own port.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using Solmevio.Patterns;
using Solmevio.Web;
using Xunit;

/// <summary>
/// The game's web layer against a tiny loopback HTTP listener.
/// </summary>
public class WebTests
{
	/// <summary>
	/// Answers every request with Reply and keeps the path and the form of each.
	/// </summary>
	private sealed class Listener : IDisposable
	{
		private readonly HttpListener m_pListener = new HttpListener();
		/// <summary>
		/// A concurrent queue because Serve adds to it on a pool thread while the test thread reads
		/// it.
		/// </summary>
		public readonly ConcurrentQueue<(string sPath, NameValueCollection vForm)> m_vRequests = new ConcurrentQueue<(string, NameValueCollection)>();
		/// <summary>
		/// Volatile and read afresh for each request, so a reply the test sets between calls is
		/// used for the next request.
		/// </summary>
		public volatile string Reply = "{\"passed\":1,\"time\":0,\"result\":{}}";
		public readonly string Url;

		public Listener(int iPort)
		{
			Url = "http://127.0.0.1:" + iPort;
			// HttpListener prefixes must end with a slash.
			m_pListener.Prefixes.Add(Url + "/");
			m_pListener.Start();
			// The loop runs in the background so the constructor returns at once; it ends once the
			// listener is closed.
			Task.Run(Serve);
		}

		private async Task Serve()
		{
			while (m_pListener.IsListening)
			{
				HttpListenerContext pContext;
				// GetContextAsync throws once the listener is closed, and returning ends the loop.
				try { pContext = await m_pListener.GetContextAsync(); } catch (Exception) { return; }
				string sBody = new StreamReader(pContext.Request.InputStream).ReadToEnd();
				// The path excludes any query, and the body is parsed as a URL-encoded form.
				m_vRequests.Enqueue((pContext.Request.Url.AbsolutePath, HttpUtility.ParseQueryString(sBody)));
				byte[] vReply = Encoding.UTF8.GetBytes(Reply);
				pContext.Response.OutputStream.Write(vReply, 0, vReply.Length);
				// Closing the response sends it to the client.
				pContext.Response.Close();
			}
		}

		public void Dispose()
		{
			// Closing stops the listener and ends Serve through the exception at GetContextAsync.
			m_pListener.Close();
		}
	}

	[Fact]
	public void ACallReachesServerActWithItsParametersAndCiAndTheCallbackGetsTheResult()
	{
		PlayerData pPlayer = TestGame.StartPlayer();
		using Listener pServer = new Listener(18811);
		pServer.Reply = "{\"passed\":1,\"time\":0,\"result\":{\"mission_id\":7,\"list\":[]}}";
		OktWebRequestResponse pResponse = null;

		TestGame.StartWebService(pServer.Url).CallRequestMissionRank(7, false, (pData, pReply) => pResponse = pReply);

		Assert.True(TestGame.RunUntil(() => pResponse != null));
		// Assert.Single returns the only request, so exactly one was sent.
		var pRequest = Assert.Single(pServer.m_vRequests);
		Assert.Equal("/RequestMissionRank", pRequest.sPath);
		// The form holds the player id, the mission id 7, the flag as bool.ToString gives it, and
		// ci from the service defaults.
		Assert.Equal(new[] { pPlayer.GetId().ToString(), "7", "False", "1.4.13" },
			new[] { "player_id", "mission_id", "friends_only", "ci" }.Select(s => pRequest.vForm[s]));
		Assert.True(pResponse.Passed());
		Assert.Equal(7, GameWebService.GetJsonObjectResult(pResponse).GetLong("mission_id"));
	}

	[Fact]
	public void AReplyThatDidNotPassReachesTheErrorPath()
	{
		TestGame.StartPlayer();
		using Listener pServer = new Listener(18812);
		// A reply that did not pass, with a string instead of an object as its result.
		pServer.Reply = "{\"passed\":0,\"result\":\"ACTION_NOT_COMPLETED\",\"data\":false}";
		OktWebRequestResponse pResponse = null;

		TestGame.StartWebService(pServer.Url).CallRequestGifts((pData, pReply) => pResponse = pReply);

		Assert.True(TestGame.RunUntil(() => pResponse != null));
		Assert.False(pResponse.Passed());
		Assert.Null(GameWebService.GetJsonObjectResult(pResponse));
	}

	[Fact]
	public void ACallMadeOfflineIsQueuedAndSentBySyncPendingActionsUntilTheServerPassesIt()
	{
		PlayerData pPlayer = TestGame.StartPlayer();
		using Listener pServer = new Listener(18813);
		GameWebService pService = TestGame.StartWebService(pServer.Url);
		ModelFactoryUtility pModels = SingletonClass<ServiceLocator>.GetInstance().GetModelFactoryUtility();
		GameDataSynchronizationManager pSync = PlayerDataManager.GetInstance().GetDataSyncManager();

		pService.SetOffline();
		// Offline, the call returns null and is saved as one pending action of category WsCall;
		// half a second of frames sends nothing.
		Assert.Null(pService.CallProcessMissionRankUpdate(3, 420));
		Pendingaction pQueued = Assert.Single(pModels.GetPendingActions(pPlayer.GetId()));
		Assert.Equal("WsCall", pQueued.category);
		UnityStandIn.Engine.Run(0.5f);
		Assert.Empty(pServer.m_vRequests);

		// Back online: the queued call is sent; a reply that did not pass keeps it queued.
		pService.SetOnline();
		pServer.Reply = "{\"passed\":0,\"result\":\"ACTION_NOT_COMPLETED\"}";
		// The queued call goes out once, and the reply that did not pass leaves it queued.
		pSync.SyncPendingActions();
		Assert.True(TestGame.RunUntil(() => pServer.m_vRequests.Count == 1));
		UnityStandIn.Engine.Run(0.5f);
		Assert.Single(pModels.GetPendingActions(pPlayer.GetId()));

		pServer.Reply = "{\"passed\":1,\"time\":0,\"result\":{}}";
		pSync.SyncPendingActions();
		// With a passing reply the queue empties; Last picks the second of the two requests sent.
		Assert.True(TestGame.RunUntil(() => pModels.GetPendingActions(pPlayer.GetId()).Count == 0));
		var pSent = pServer.m_vRequests.Last();
		Assert.Equal("/ProcessMissionRankUpdate", pSent.sPath);
		Assert.Equal(new[] { "3", "420", "1.4.13" }, new[] { "mission_id", "score", "ci" }.Select(s => pSent.vForm[s]));
	}

	[Fact]
	public void AnUnsynchedPlayerGivenAnotherAccountMovesItsSavesToThatIdAndUploadsThem()
	{
		PlayerData pPlayer = TestGame.StartPlayer();
		using Listener pServer = new Listener(18814);
		TestGame.StartWebService(pServer.Url);
		ModelFactoryUtility pModels = SingletonClass<ServiceLocator>.GetInstance().GetModelFactoryUtility();
		// Any id other than the local one works; with an old id of 5 the new one is 105.
		long iOldId = pPlayer.GetId(), iNewId = iOldId + 100;
		SingletonClass<GameDataStorageManager>.GetInstance().SaveMissionProgress(new Missionsave { player_id = iOldId, mission_id = 3, stars = 2, score = 420 });

		Player pServerPlayer = new Player();
		pServerPlayer.id = iNewId;
		bool bAnswered = false;
		TriggerManager.TriggerEventHandler dAnswered = (e, p) => bAnswered = true;
		TriggerManager.OnSyncPlayerProgressWithServerResponse += dAnswered;
		PlayerDataManager.GetInstance().GetDataSyncManager().SyncAccount(new PlayerSaveData(pServerPlayer, new System.Collections.Hashtable()));

		Missionsave pMoved = Assert.Single(pModels.GetPlayerMissionSaveList(iNewId));
		// The sid joins the new id and the mission id as text: 105 and 3 give "1053".
		Assert.Equal(iNewId + "3", pMoved.sid);
		Assert.Empty(pModels.GetPlayerMissionSaveList(iOldId));
		bool bUploaded = TestGame.RunUntil(() => bAnswered);
		// Removed before asserting, so a failed wait leaves no handler on the static event.
		TriggerManager.OnSyncPlayerProgressWithServerResponse -= dAnswered;
		Assert.True(bUploaded);
		var pUpload = pServer.m_vRequests.First(r => r.sPath == "/ProcessSavePlayerProgress");
		// The upload carries the saved score and the server's new id.
		Assert.Contains("\"score\":\"420\"", pUpload.vForm["progress_data_json"]);
		Assert.Contains("\"id\":\"" + iNewId + "\"", pUpload.vForm["player_json"]);
	}
}
