/*
 * Wraps a generic web-service base as the game's singleton client. It picks a server from a
 * downloaded or cached server list, probes it with a "#test" action and switches the game between
 * online and offline, raising a status-change trigger and optionally restarting when that status
 * flips. While the service is not ready, outgoing calls either fail at once or are queued as
 * pending actions for later sync. Incoming responses are checked against a signature recomputed
 * over their sorted characters. The many Call* methods each build a string parameter dictionary
 * and route it through the overridden CallWebServer.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using Solmevio.Patterns;
using Solmevio.Web;
using Solmevio.Crypto;
using Solmevio.Utils;
using Solmevio.JSON;
using Solmevio.Social.Facebook;
using Solmevio.Persistency;

using Solmevio.Utils.Extensions;

/// <summary>
/// The debugger shows the ready flag and the URL of the currently selected server for each
/// instance.
/// </summary>
[System.Diagnostics.DebuggerDisplay("Ready = {m_bReady}, Server = {m_pSelectedServer.sServerUrl}")]
public class GameWebService : OktWebServiceBase
{
	/// <summary>
	/// PlayerPrefs key under which SetSegment persists the segment; GetSegment reads it back only
	/// while the in-memory value is still "none".
	/// </summary>
	public const string PREFS_SEGMENT_KEY = "PlayerSegment";
	/// <summary>
	/// Handle of the running connection check, kept so CheckConnection can stop it before starting
	/// another; at most one check started here runs at a time.
	/// </summary>
	private IEnumerator m_pCheckConnectionRoutine = null;
	/// <summary>
	/// Consecutive failed server-list downloads. With m_iMaxRetries at 2 the sequence is 0→1
	/// (retry), 1→2 (retry), then 2&lt;2 is false, so a failing list is fetched three times before
	/// giving up. A successful download resets it to 0.
	/// </summary>
	private int m_iSelectServerAttempts = 0;
	/// <summary>
	/// "none" is the sentinel for "not set this session", which makes GetSegment fall back to
	/// PlayerPrefs.
	/// </summary>
	protected string m_sSegment = "none";
	private int m_iMaxRetries = 2;
	
	/// <summary>
	/// Indices of server-list entries already picked, so a new check prefers an untried server
	/// until every index has been used.
	/// </summary>
	private ArrayList m_lServerIndexTested = new ArrayList();
	
	/// <summary>
	/// Actions that CallWebServer fails immediately while not ready instead of queuing them for
	/// later sync; filled in Awake.
	/// </summary>
	private List<string> m_lListOfActionsNotAllowedOffline = new List<string>();

	#region	Utility
	/// <summary>
	/// The base singleton is cast to this subclass; an explicit cast of a different registered
	/// subclass throws InvalidCastException.
	/// </summary>
	public static GameWebService GetInstance()
	{
		return (GameWebService)SingletonComponent<OktWebServiceBase>.GetInstance();
	}

	/// <summary>
	/// Returns null when the response did not pass. Otherwise it parses the whole body and, if that
	/// parsed, rewraps only its "result" table. If the body did not parse, the uninitialized helper
	/// is returned, so callers must check both null and IsInitialized.
	/// </summary>
	public static JsonObjectHelper GetJsonObjectResult(OktWebRequestResponse pResponse)
	{
		JsonObjectHelper m_pResult = null;
		if(pResponse.Passed())
		{
			m_pResult = new JsonObjectHelper(pResponse.sResponse);
			if( m_pResult.IsInitialized() )
			{
				m_pResult = new JsonObjectHelper( m_pResult.GetHastable("result") );
			}
		}
		return m_pResult;
	}

	/// <summary>
	/// Like GetJsonObjectResult but returns the whole parsed body: null when not passed, otherwise
	/// a helper that may still be uninitialized.
	/// </summary>
	public static JsonObjectHelper GetJsonObjectResponse(OktWebRequestResponse pResponse)
	{
		JsonObjectHelper m_pResult = null;
		if (pResponse.Passed())
		{
			m_pResult = new JsonObjectHelper(pResponse.sResponse);
			if( m_pResult.IsInitialized() )
			{
				return m_pResult;
			}
		}
		return m_pResult;
	}

	/// <summary>
	/// Normalizes before signing: spaces and backslashes are removed, then the characters are
	/// sorted. For example {"a": 1} becomes {"a":1} and then ""1:a{} (sorted by char code). The
	/// signature therefore ignores key order, whitespace and backslash escapes, which matters
	/// because OnRequestResponseReceived re-encodes the JSON before comparing.
	/// </summary>
	public string GenerateResponseSigned(string sRaw)
	{
		sRaw = sRaw.Replace(" ", string.Empty);
		sRaw = sRaw.Replace("\\", string.Empty);
		char[] tC = sRaw.ToCharArray();
		Array.Sort(tC);
		sRaw = new string(tC);
		
		return GenerateSignature(sRaw);
	}
	
	/// <summary>
	/// Restarts the check rather than running two at once. The retry path inside _ReCheckConnection
	/// also re-enters here, replacing its own routine with a fresh one.
	/// </summary>
	public void CheckConnection(bool bShowLoading = true, bool bRestartIfNecessary = true)
	{
		if( m_pCheckConnectionRoutine != null )
		{
			StopCoroutine( m_pCheckConnectionRoutine );
		}
		m_pCheckConnectionRoutine = _ReCheckConnection(bShowLoading,bRestartIfNecessary);
		StartCoroutine( m_pCheckConnectionRoutine );
	}
	
	/// <summary>
	/// Runs in this order: reachability check, server-list load and random server pick, "#test"
	/// probe, then status-change handling. Only the last step touches game state.
	/// </summary>
	protected IEnumerator _ReCheckConnection(bool bShowLoading, bool bRestartIfNecessary)
	{
		// Starting at 1 means reachability is tested once. If it is NotReachable the count drops
		// to 0 after a 0.5 s wait and the loop ends; a count of 0 later marks the device offline
		// without probing any server.
		int iCheckCount = 1;
		bool bIsOnline = false;
		// Check if we are ofline
		if( bShowLoading )
		{
			// The "RecheckingConnection" id is the same one passed to CloseLoading further down,
			// and the 5 s timeout bounds the overlay if the routine is stopped before reaching
			// that point.
			Loading.ShowLoadingWithTimeout("RecheckingConnection",5f);
		}
		while(iCheckCount>0 && Application.internetReachability == NetworkReachability.NotReachable)
		{
			iCheckCount--;
			yield return new WaitForSeconds(0.5f);
		}

		// "[]" parses to an empty array, so if every download attempt fails no server is added and
		// the probe uses whatever the base already has selected.
		string m_sServerList = "[]";
		// The list is fetched only when SceneInitializer holds none; the file name ends in the
		// build's version name, so each version reads its own list.
		if ( SingletonComponent<SceneInitializer>.GetInstance().ServerList == string.Empty )
		{
			string sUrl = SingletonComponent<SceneInitializer>.GetInstance().m_sServerListUrl + "/server.list." + Defs.VERSION_NAME;
			WWW www = new WWW(sUrl);
			yield return www;
			if( www.error != null )
			{
				// Each retry waits 1 s and restarts the whole check through CheckConnection. This
				// routine then ends, so only the newest attempt continues.
				if(m_iSelectServerAttempts < m_iMaxRetries)
				{
					m_iSelectServerAttempts ++;
					yield return new WaitForSeconds(1);
					CheckConnection(bShowLoading, bRestartIfNecessary);
					yield break;
				}
				else
				{
					// Retries are exhausted: the routine waits one frame and carries on with the
					// "[]" default.
					yield return null;
				}
			}
			else
			{
				m_iSelectServerAttempts = 0;
				m_sServerList = www.text;
			}
		}
		else
		{
			m_sServerList = SingletonComponent<SceneInitializer>.GetInstance().ServerList;
		}
		JsonObjectHelper pObj = new JsonObjectHelper(m_sServerList);
		if ( pObj.IsInitialized() && pObj.ToArray().Count > 0 )
		{
			ArrayList lServers = pObj.ToArray();
			int inServerListIndex = 0;
			
			// With a single server the index stays 0 and no random draw happens.
			if (lServers.Count > 1)
			{	
				// Clearing once every index has been tried keeps the redraw loop below from
				// spinning forever. Example with 3 servers and {0,2} tested: draws repeat until 1
				// comes up; at the next check, with 3 recorded, the set is cleared first.
				if (m_lServerIndexTested.Count >= lServers.Count)
				{
					m_lServerIndexTested.Clear();
				}
				
				inServerListIndex = UnityEngine.Random.Range(0, lServers.Count);
			
				while (m_lServerIndexTested.Contains(inServerListIndex))
				{
					inServerListIndex = UnityEngine.Random.Range(0, lServers.Count);
				}
			}

			// The chosen index is recorded even in the single-server case, so the clear above
			// still triggers on the following check.
			m_lServerIndexTested.Add(inServerListIndex);
			
			string sSelectedServer = lServers[inServerListIndex].ToString();
			// The selected list entry is passed both as the first and third argument, together
			// with a template joining the server URL and action; AddServer registers the result
			// with the base.
			OktServerConfig pServerConfig = new OktServerConfig(sSelectedServer,"%SERVER_URL%/%ACTION%",sSelectedServer);
			AddServer(pServerConfig);
		}
		
		// The device reported no reachability, so no server probe is made and only the local flag
		// is cleared here.
		if ( iCheckCount <= 0 )
		{
			bIsOnline = false;
		}
		else
		{

			bIsOnline = true;
			// RefreshServer runs before building the probe URL so the "#test" address comes from
			// the current server selection; an empty URL counts as offline.
			GetInstance().RefreshServer(true);
			string sUrl = GetInstance().Server.GetUrl( "#test" );
			if ( sUrl != string.Empty )
			{
				WWW www = new WWW(sUrl);
				// Polls isDone each frame rather than yielding the WWW object itself.
				while( !www.isDone )
				{
					yield return null;
				}
				if ( www.error != null )
				{
					bIsOnline = false;
					SetOffline();
				}
				else
				{
					// ParseResponse decompresses the body and prefixes anything not starting with
					// "{" with "[ERROR] ". The server counts as online only if the JSON parses and
					// its "passed" field is true.
					string sResponse = ParseResponse( www );
					JsonObjectHelper pJsonObj = new JsonObjectHelper( sResponse );
					if ( pJsonObj.IsInitialized() && pJsonObj.GetBool("passed") )
					{
						SetOnline();
					}
					else
					{
						bIsOnline = false;
						SetOffline();
					}
				}
			
			}
			else
			{
				bIsOnline = false;
				SetOffline();
			}
		}

		// The overlay is closed only if this call asked for it and it is still shown, which may
		// not be the case once the 5 s timeout has hidden it.
		if ( bShowLoading && Loading.IsShowLoading() )
		{
			Loading.CloseLoading("RecheckingConnection");
		}
			
			
		// Everything below runs only when the probed status differs from GameManager's. The old
		// status is read first, so the trigger receives the old and new values in that order
		// before any restart.
		if ( GameManager.GetInstance().IsOnline() != bIsOnline )
		{
			bool bOldStatus = GameManager.GetInstance().IsOnline();
			
			if( ScenePreload.GetInstance()!=null )
			{
				ScenePreload.GetInstance().SetOnlineStatus( bIsOnline );
			}
			
			TriggerManager.GetInstance().TriggerOnConnectionStatusChanged( bOldStatus, bIsOnline);
			
			// A restart ends the routine immediately; with bRestartIfNecessary false only the
			// preload scene and the trigger are informed.
			if( bRestartIfNecessary )
			{
				GameManager.GetInstance().Restart();
				
				yield break;
			}
		}
		
		yield break;
	}

	/// <summary>
	/// Brackets are stripped and spaces become commas, then the final character is dropped. For
	/// example "[3 7 ]" becomes "3,7," and then "3,7", while "[3 7]" becomes "3,". An input that is
	/// empty after stripping leaves the segment unchanged, and a null input throws at the first
	/// Replace, outside the try.
	/// </summary>
	public void SetSegment(string sValue)
	{
		sValue = sValue.Replace ("]", string.Empty).Replace ("[", string.Empty).Replace (" ", ",");
				//remove last ","
		
		if (sValue.Length > 0) 
		{
			try
			{
				m_sSegment = sValue.Substring(0,sValue.Length-1);
				PlayerPrefs.SetString(PREFS_SEGMENT_KEY,m_sSegment);
			}
			catch (Exception e)
			{
				Debug.LogError("SetSegment Parsing ("+sValue+") Error: "+e);
			}
		}
	}

	/// <summary>
	/// When falling back, the stored value is returned without being copied into m_sSegment, so
	/// PlayerPrefs is read on every call until SetSegment runs.
	/// </summary>
	public string GetSegment()
	{
		if(m_sSegment == "none" && PlayerPrefs.HasKey(PREFS_SEGMENT_KEY))
		{
			return PlayerPrefs.GetString(PREFS_SEGMENT_KEY);
		}

		return m_sSegment;
	}



	/// <summary>
	/// Calls the callback with empty request data and a response whose strings are empty but whose
	/// code is Passed, without contacting any server.
	/// </summary>
	private void TriggerDummyResponse( OktWebRequestCallback pCallback)
	{
		if( pCallback != null )
		{
			pCallback(new OktWebRequestData(), new OktWebRequestResponse(string.Empty, string.Empty, OktWebRequestResponseCode.Passed));
		}
	}


	/// <summary>
	/// Builds &lt;server&gt;/RequestConfigPath/&lt;ci&gt;/&lt;segment&gt;/ from the configured "ci"
	/// default parameter. For example, with ci X and segment 3,7 the path ends in
	/// /RequestConfigPath/X/3,7/.
	/// </summary>
	public string GetDownloadSettingsUrl()
	{		
		string _ci = string.Empty;
		string customKeyStr = "ci";
		
		string url = string.Empty;
				
		// TryGetValue leaves _ci null when the key is missing, which is what the check below
		// detects; an empty string still passes and yields a double slash.
		m_pConfig.lDefaultParams.TryGetValue(customKeyStr, out _ci);
				
		if(_ci == null)
		{
			// throw exception
			throw new ServerNotWellConfiguredException("custom field ci must be passed to WebService Config");
		}

		url = m_pSelectedServer.GetServerUrl() + "/RequestConfigPath/" + _ci + "/" + GetSegment() + "/";	

		return url;
	}


	
	#endregion
	
	#region	Handlers

	/// <summary>
	/// On game restart the response cache is cleared, the selected server is reset and the
	/// Callbacks collection is emptied, so the next check starts from a clean selection.
	/// </summary>
	private void OnGameRestart(TriggerManager.EVENT eEvent, params object[] vParameters)
	{
		m_CacheManager.ClearCache();
		m_pSelectedServer.Reset();
		Callbacks.Clear();
	}
	
	#endregion
	
	#region Overrrides
	/// <summary>
	/// base.Awake runs first, then the restart handler is subscribed and the compression utility
	/// used by ParseResponse is set. Both ProcessNewChallenge and RequestRandomOpponent go on the
	/// offline block list and the cache ignore list.
	/// </summary>
	protected override void Awake ()
	{
		base.Awake ();
		
		TriggerManager.OnGameRestart += OnGameRestart;
		
		SetCompressionUtility(new StringCompressionUtility());
		
		
		m_lListOfActionsNotAllowedOffline.Add("RequestRandomOpponent");
		m_lListOfActionsNotAllowedOffline.Add("ProcessChallengeResults");
		m_lListOfActionsNotAllowedOffline.Add("ProcessNewChallenge");
			
		
		CacheManager.AddToIgnoreList("ProcessVerifyAccountSynchronization");
		CacheManager.AddToIgnoreList("ProcessSavePlayerProgress" );
		CacheManager.AddToIgnoreList("ProcessNewChallenge" );
		CacheManager.AddToIgnoreList("ProcessMissionRankUpdate" );  
		CacheManager.AddToIgnoreList("RequestRandomOpponent" );  
		
		
		// Registers a clear-cache mapping from ProcessMissionRankUpdate to RequestMissionRank on
		// the cache manager.
		CacheManager.ClearCacheTriggers.AddMapping("ProcessMissionRankUpdate","RequestMissionRank");
				
	}
	
	/// <summary>
	/// A request that will not be retried automatically, made while the service was ready, starts a
	/// silent connection check. That check can still flip the status and raise the trigger, but
	/// never restarts the game.
	/// </summary>
	protected override void OnRequestError(OktWebRequest pRequest)
	{
		if( !pRequest.CanAutoRetry() && IsReady() )
		{
			CheckConnection(false,false); // Don't show loading, don't restart
		}

		base.OnRequestError(pRequest);
	}
	
	/// <summary>
	/// Adjusts the result code only when the transport succeeded and the body parsed as JSON. A
	/// missing "passed" field reads as -1, so it goes on to the signature branch.
	/// </summary>
	protected override void OnRequestResponseReceived(OktWebRequest pRequest) {
		OktWebRequestResponse pRequestResponse = pRequest.RequestResponse;
		WWW www = pRequest.WWW;
		if ( www.error == null )
		{
			// Check if it's signed 
			
			JsonObjectHelper pJson = GetJsonObjectResponse(pRequestResponse);
			if ( pJson != null && pJson.IsInitialized() )
			{
				int iPassed = pJson.GetInt("passed",-1);
				// "passed" equal to 0 removes only the NotPassed flag from the result code and
				// skips the signature check.
				if ( iPassed == 0  )
				{
					// Set EC to NO ERROR only because it's not important!
					pRequestResponse.ResultCode = pRequestResponse.ResultCode.Remove(OktWebRequestResponseCode.NotPassed);
				}
				else if ( pJson.ContainsKey ( "sig" ) )
				{
					// The signature is recomputed over the body without its "sig" key. Because
					// re-encoding may reorder keys, GenerateResponseSigned sorts the characters so
					// both sides compare equal regardless of order.
					string sCurrentSig = pJson.GetString("sig");
					Hashtable tblJson = pJson.ToHashtable();
					tblJson.Remove("sig");
					string sRaw = JSON.MiniJSON.JsonEncode(tblJson);
					string sNewSig = GenerateResponseSigned( sRaw );
					if ( sCurrentSig != sNewSig )
					{
						Debug.LogWarning("Signed Response is invalid");
						
						// A response whose signature does not match is treated as failed
						pRequestResponse.ResultCode = OktWebRequestResponseCode.NotPassed;
					}
				}
			}
		}
		
		// Writes the possibly modified response back onto the request.
		pRequest.RequestResponse = pRequestResponse;
	}
	
	
	
	/// <summary>
	/// Requests pass straight to the base when the service is ready, and so does "#test" at any
	/// time. Otherwise blocked actions are reported as failures and everything else is queued for
	/// the data sync manager; both offline paths return null, so callers must handle a null
	/// request.
	/// </summary>
	public override OktWebRequest CallWebServer ( OktWebRequestData pData, params OktWebRequestCallback[] pCallbacks)
	{
		if( !IsReady() && pData.sAct != "#test" )
		{
			// Check if we are allowed to block when offline
			if(m_lListOfActionsNotAllowedOffline.Contains( pData.sAct ) )
			{
				// Call error and return
				OnRequestResponseDone(OktWebRequest.CreateFailureRequest(pData,pCallbacks));
				
				return null;
			}
			
			// The queued request gets the same default parameters and, if enabled, the same
			// signature as a live one, and the signature is stored alongside its JSON.
			OktWebRequest pRequest = new OktWebRequest(pData,pCallbacks);
			pRequest.AddParameters(m_pConfig.lDefaultParams);
			
			if( m_pConfig.bSignedRequestEnabled )
			{
				GenerateSignature(pRequest);
			}
			
			string sReqJson = pRequest.ToJson(); // Thats the JSON that the DataSyncManaager will understand
			SingletonClass<PlayerDataManager>.GetInstance().GetDataSyncManager().AddPendingAction(PEDING_ACTION_TYPE.WsCall,sReqJson,pRequest.RequestData.sSignature);
			
			return null;
		}
		
		return base.CallWebServer( pData, pCallbacks ); 
	}
	
	/// <summary>
	/// Shows the game's loading overlay for requests that ask for one.
	/// </summary>
	protected override void ShowLoadingScreen()
	{
		Loading.ShowLoading();
	}
	
	/// <summary>
	/// Closes the game's loading overlay for requests that ask for it.
	/// </summary>
	protected override void CloseLoadingScreen()
	{
		Loading.CloseLoading();
	}

	
	/// <summary>
	/// A transport error returns the raw error text unprefixed. A successful body that does not
	/// start with "{", including a top-level JSON array, returns prefixed with "[ERROR] ".
	/// </summary>
	protected override string ParseResponse(WWW www)
	{
		string sResult = string.Empty;
		if(www.error == null)
		{
			string sResponse = www.text;
			if (GetCompressionUtility().IsCompressed(sResponse))
			{
				sResponse = GetCompressionUtility().UnCompress(sResponse);
			}

			if ( sResponse.StartsWith("{") )
			{
				sResult = sResponse;
			}
			else
			{
				sResult = "[ERROR] " + sResponse;
			}
		}
		else
		{
			
			sResult = www.error;
		}
		
		return sResult;
	}
	
	
	#endregion
	
	#region Specific call for each action.
	
	public OktWebRequest CallProcessVerifyAccountSynchronization( PlayerData pPlayer, OktWebRequestCallback pCallback = null  )
	{
		Dictionary<string, string> params1 = new Dictionary<string, string>();
		params1.Add("player_json", pPlayer.ToJson());
		
		// The Call* methods share this pattern: the action name, a string parameter dictionary and
		// three flags. CallProcessNewChallenge passes its bShowLoading and bCloseLoading into the
		// first two flag positions.
		OktWebRequestData data = new OktWebRequestData("ProcessVerifyAccountSynchronization", params1,false,false,true);
		
		return CallWebServer(data, pCallback);
	}
	
	public OktWebRequest CallRequestPlayerProgress( PlayerData pPlayer, OktWebRequestCallback pCallback = null  )
	{
		Dictionary<string, string> params1 = new Dictionary<string, string>();
		params1.Add("player_json", pPlayer.ToJson());
		
		OktWebRequestData data = new OktWebRequestData("RequestPlayerProgress", params1,false,false,true);
		
		return CallWebServer(data,pCallback);
	}
	
	public OktWebRequest CallRequestSettingsChangedDates( OktWebRequestCallback pCallback = null  )
	{
		Dictionary<string, string> params1 = new Dictionary<string, string>();
		params1.Add("segment", GetSegment());
		
		OktWebRequestData data = new OktWebRequestData("RequestSettingsChangedDates", params1,false,false,true);
		
		return CallWebServer(data,pCallback);
	}
	
	public OktWebRequest CallRequestPlayerData( int[] vIds, OktWebRequestCallback pCallback = null  )
	{
		Dictionary<string, string> params1 = new Dictionary<string, string>();
		// The id array is sent as one JSON-encoded string parameter.
		params1.Add("id_list", JSON.MiniJSON.JsonEncode(vIds));
		
		OktWebRequestData data = new OktWebRequestData("RequestPlayerData", params1,false,false,true);
		
		return CallWebServer(data,pCallback);
	}	


	
	/// <summary>
	/// Without progress data, "[]" is sent. Otherwise each model's dictionary gets a "tablename"
	/// entry before conversion, so every encoded element names its table, and that entry is removed
	/// again afterwards. Dictionary.Add throws ArgumentException if a model already supplies that
	/// key.
	/// </summary>
	public OktWebRequest CallSavePlayerProgress ( 	PlayerData pPlayer, List<OktModelBase> pProgressData = null, OktWebRequestCallback pCallback = null )
	{
		Dictionary<string, string> params1 = new Dictionary<string, string>();
		params1.Add("player_json", pPlayer.ToJson());
				
		if(pProgressData == null)
		{
			// Send an empty array
			params1.Add("progress_data_json", "[]");
		}
		else
		{
			ArrayList lProgressData = new ArrayList();
			foreach( OktModelBase pModel in pProgressData )
			{
				Dictionary<string, string> tblModelData = pModel.ToDictonary();
				tblModelData.Add("tablename", pModel.GetTableName());
				lProgressData.Add(tblModelData.ToHashtable());
				tblModelData.Remove("tablename");
			}		
			
			params1.Add("progress_data_json", JSON.MiniJSON.JsonEncode (lProgressData));
		}
		
		OktWebRequestData data = new OktWebRequestData("ProcessSavePlayerProgress", params1,false,false,true);
		// The original list, or null, travels with the request as custom data.
		data.pCustomData = pProgressData;
		
		return CallWebServer(data,pCallback);
	}


	public OktWebRequest CallRequestMissionRank(long iMissionId, bool bFriendsOnly = true, OktWebRequestCallback pCallback = null )
	{
		Dictionary<string, string> params1 = new Dictionary<string, string>();
		params1.Add("player_id", PlayerDataManager.Data.GetId().ToString());
		params1.Add("mission_id", iMissionId.ToString());
		// bool.ToString produces "True" or "False", unlike the "0"/"1" strings other calls send
		// for flags.
		params1.Add("friends_only", bFriendsOnly.ToString());
		
		OktWebRequestData data = new OktWebRequestData("RequestMissionRank", params1,false,false,true);
		return CallWebServer(data,pCallback);
	}
	
	public OktWebRequest CallProcessMissionRankUpdate(long iMissionId, int iScore, OktWebRequestCallback pCallback = null)
	{
		Dictionary<string, string> params1 = new Dictionary<string, string>();
		params1.Add("player_id", PlayerDataManager.Data.GetId().ToString());
		params1.Add("mission_id", iMissionId.ToString());
		params1.Add("score", iScore.ToString());
		
		OktWebRequestData data = new OktWebRequestData("ProcessMissionRankUpdate", params1,false,false,true);
		return CallWebServer(data,pCallback);
	}

	public OktWebRequest CallRequestWorldFriends(long iWorldId, OktWebRequestCallback pCallback = null )
	{
		Dictionary<string, string> params1 = new Dictionary<string, string>();
		params1.Add("player_id", PlayerDataManager.Data.GetId().ToString());
		params1.Add("world_id", iWorldId.ToString());
		
		OktWebRequestData data = new OktWebRequestData("RequestWorldFriends", params1,false,false,true);
		return CallWebServer(data,pCallback);
	}

	public OktWebRequest CallRequestPlayerFriends( OktWebRequestCallback pCallback = null )
	{
		Dictionary<string, string> params1 = new Dictionary<string, string>();
		params1.Add("player_id", PlayerDataManager.Data.GetId().ToString());
		
		// Uses the longer constructor with all three flags false, plus extra arguments 1, true,
		// true and 5f.
		OktWebRequestData data = new OktWebRequestData("RequestPlayerFriends", params1,false,false, false, 1, true, true, 5f );
		return CallWebServer(data,pCallback);
	}	

	public OktWebRequest CallRequestMissionFriends(long iWorldId, long iMissionId = -1, OktWebRequestCallback pCallback = null )
	{
		Dictionary<string, string> params1 = new Dictionary<string, string>();
		params1.Add("player_id", PlayerDataManager.Data.GetId().ToString());
		params1.Add("world_id", iWorldId.ToString());
		// The default mission id -1 is sent as the string "-1".
		params1.Add("mission_id", iMissionId.ToString());
		
		OktWebRequestData data = new OktWebRequestData("RequestMissionFriends", params1,false,false,true);
		return CallWebServer(data,pCallback);
	}


	public OktWebRequest CallRequestMPData( OktWebRequestCallback pCallback = null )
	{
		Dictionary<string, string> params1 = new Dictionary<string, string>();
		params1.Add("player_id", PlayerDataManager.Data.GetId().ToString());

		OktWebRequestData data = new OktWebRequestData("RequestMPData", params1, false, false, false, 1, true, true, 6f);
		
		return CallWebServer(data, pCallback);
	}


	public OktWebRequest CallProcessPreChallengeVerification(long iOpponentId, OktWebRequestCallback pCallback = null)
	{
		Dictionary<string, string> params1 = new Dictionary<string, string>();
		params1.Add("player_id", PlayerDataManager.Data.GetId().ToString());
		params1.Add("opponent_id", iOpponentId.ToString());
		
		// Unlike most calls, the first two flags are true here.
		OktWebRequestData data = new OktWebRequestData("ProcessPreChallengeVerification", params1, true, true, false, 1, true, true, 5);
		
		return CallWebServer(data, pCallback);
	}
	
	
	public OktWebRequest CallProcessNewChallenge(ChallengeData pChallenge, OktWebRequestCallback pCallback = null, bool bShowLoading = false, bool bCloseLoading = false )
	{
		Dictionary<string, string> params1 = new Dictionary<string, string>();
		params1.Add("player_id", PlayerDataManager.Data.GetId().ToString());
		string sJson = pChallenge.ToJson();
		params1.Add("challenge_json", sJson);
		
		// The caller chooses both loading flags; this action is also on the offline block list, so
		// it fails immediately while not ready.
		OktWebRequestData data = new OktWebRequestData("ProcessNewChallenge", params1, bShowLoading, bCloseLoading, false, 1, true, true, 5f);
		
		return CallWebServer(data, pCallback);
	}
	
	
	public OktWebRequest CallProcessChallengeResults(ChallengeData pChallenge, OktWebRequestCallback pCallback = null, bool bShowLoading = false, bool bCloseLoading = false )
	{
		Dictionary<string, string> params1 = new Dictionary<string, string>();
		params1.Add("player_id", PlayerDataManager.Data.GetId().ToString());
		string sJson = pChallenge.ToJson();
		params1.Add("challenge_json", sJson);
		
		OktWebRequestData data = new OktWebRequestData("ProcessChallengeResults", params1, bShowLoading, bCloseLoading, true);
		
		return CallWebServer(data, pCallback);

	}
	
	public OktWebRequest CallRequestRandomOpponent( OktWebRequestCallback pCallback = null )
	{
		Dictionary<string, string> params1 = new Dictionary<string, string>();
		params1.Add("player_id", PlayerDataManager.Data.GetId().ToString());
		
		OktWebRequestData data = new OktWebRequestData("RequestRandomOpponent", params1,false,false,false, 1, true, true, 3 );
		return CallWebServer(data,pCallback);
	}
	
	public OktWebRequest CallRequestSeasonStartTime( OktWebRequestCallback pCallback = null )
	{
		// Passes no parameter dictionary, only the action name.
		OktWebRequestData data = new OktWebRequestData( "RequestCurrentSeasonStartTime", null, false, false, true, 1, true, true, 5f );
		return CallWebServer(data,pCallback);
	}
	
	
	/// <summary>
	/// Starts downloading the image of the question if it is an image question.
	/// </summary>
	/// <param name='pQuestion'>
	/// The question.
	/// </param>
	public bool RequestQuestionImage( QuestionData pQuestion, string baseUrl, Action<Texture> pCallback = null )
	{

		// Returns true only when a download was scheduled; the texture reaches the callback later,
		// from the scheduled coroutine.
		if ( pQuestion.IsImageQuestion() )
		{
			Scheduler.Execute( DownloadQuestionImage( pQuestion, baseUrl, pCallback ));
			return true;
		}
		return false;	
	}
	
	/// <summary>
	/// A 4x4 texture is created up front and LoadImageIntoTexture loads the downloaded image into
	/// it. The callback then receives that same texture object.
	/// </summary>
	protected IEnumerator DownloadQuestionImage( QuestionData pQuestion , string baseUrl, Action<Texture> pCallback = null)
	{
		Texture2D pQuestionImage = new Texture2D(4, 4);
		WWW www = new WWW( baseUrl + pQuestion.GetImagePath() );
		while (!www.isDone)
		{
			yield return www;
			www.LoadImageIntoTexture(pQuestionImage);
		}
		
		if( pCallback!= null )
		{
			pCallback( pQuestionImage );
		}
		
		yield break;
	}
	
	
	/// <summary>
	/// With bFindMe false, the player id is sent as "-1".
	/// </summary>
	public OktWebRequest RequestGlobalRank(int iOffSet, int iStep, bool bFindMe, OktWebRequestCallback pCallback =null )
	{
		Dictionary<string, string> params1 = new Dictionary<string, string>();
		if ( bFindMe )
		{
			params1.Add("player_id", PlayerDataManager.Data.GetId().ToString());
		}
		else
		{
			params1.Add("player_id", "-1");
		}
		
		params1.Add("step", iStep.ToString());
		params1.Add("offset", iOffSet.ToString());
		// The same action serves the friends ranking, which differs only by sending only_friends
		// as "1".
		params1.Add("only_friends", "0");
		
		OktWebRequestData data = new OktWebRequestData("RequestGlobalRankWithOffset", params1,false,false,false, 1, true, true, 7 );
		return CallWebServer(data,pCallback);
	}
	
	public OktWebRequest CallRequestFriendsRanking(int iOffSet, int iStep, OktWebRequestCallback pCallback =null )
	{
		Dictionary<string, string> params1 = new Dictionary<string, string>();
		params1.Add("player_id", PlayerDataManager.Data.GetId().ToString());
		params1.Add("step", iStep.ToString());
		params1.Add("offset", iOffSet.ToString());
		params1.Add("only_friends", "1");
		
		OktWebRequestData data = new OktWebRequestData("RequestGlobalRankWithOffset", params1,false,false,false, 1, true, true, 7 );
		return CallWebServer(data,pCallback);
	}
	
	public OktWebRequest CallProcessMprankUpdate(int iScore, bool bReplace, OktWebRequestCallback pCallback = null)
	{
		Dictionary<string, string> params1 = new Dictionary<string, string>();
		
		params1.Add("player_id", PlayerDataManager.Data.GetId().ToString());
		params1.Add("score", iScore.ToString());
		
		// The flag is sent as "1" or "0".
		if (bReplace)
			params1.Add("replace", "1");
		else
			params1.Add("replace", "0");

		OktWebRequestData data = new OktWebRequestData("ProcessMprankUpdate", params1,false,false,true);
		return CallWebServer(data,pCallback);
	}
	
	/// <summary>
	/// Sends the action "RequestPlayerMedals", while the method named RequestPlayerMedals below
	/// sends "GetPlayerMedals".
	/// </summary>
	public OktWebRequest CallRequestPlayerRanking(long iPlayerId, OktWebRequestCallback pCallback = null)
	{
		Dictionary<string, string> params1 = new Dictionary<string, string>();

		params1.Add("player_id", iPlayerId.ToString());
		
		OktWebRequestData data = new OktWebRequestData("RequestPlayerMedals", params1, false, false, false, 1, true, true, 7);
		return CallWebServer(data, pCallback);
	}
	
	public OktWebRequest RequestPlayerMedals(long iPlayerId, OktWebRequestCallback pCallback =null )
	{
		Dictionary<string, string> params1 = new Dictionary<string, string>();
		params1.Add("player_id", iPlayerId.ToString());
		
		OktWebRequestData data = new OktWebRequestData("GetPlayerMedals", params1,false,false,false, 1, true, true, 7 );
		return CallWebServer(data,pCallback);
	}
	
	
	#region countryranking
	
	public OktWebRequest CallRequestCountryRank(int iCountryId, OktWebRequestCallback pCallback = null)
	{
		Dictionary<string, string> params1 = new Dictionary<string, string>();

		params1.Add("country_id", iCountryId.ToString());
		
		OktWebRequestData data = new OktWebRequestData("RequestCountryRank", params1, false, false, false, 1, true, true, 7);
		return CallWebServer(data, pCallback);
	}
	public OktWebRequest CallRequestCountriesRanking(OktWebRequestCallback pCallback = null)
	{
		OktWebRequestData data = new OktWebRequestData("RequestCountriesRank", null, false, false, false, 1, true, true, 7);
		return CallWebServer(data, pCallback);
	}
	#endregion 
	
	
	/// <summary>
	/// Each friend is converted to a Hashtable and the list is sent as one JSON string; a null
	/// array throws on its Length.
	/// </summary>
	public OktWebRequest CallProcessFacebookFriends( FBUserData[] friends, OktWebRequestCallback pCallback = null)
	{
		ArrayList vFriendsData = new ArrayList();
		
		for(int i=0; i< friends.Length; i++)
		{
			vFriendsData.Add( friends[i].ToHashtable() );
		}
		
		Dictionary<string, string> params1 = new Dictionary<string, string>();
		params1.Add("player_id", PlayerDataManager.Data.GetId().ToString());
		params1.Add("friends_json", JSON.MiniJSON.JsonEncode(vFriendsData));
		
		OktWebRequestData data = new OktWebRequestData("ProcessFacebookFriends", params1,false,false,true);
		return CallWebServer(data,pCallback);
	}
	
	
	
	public OktWebRequest CallRequestGifts(OktWebRequestCallback pCallback = null)
	{
		Dictionary<string, string> params1 = new Dictionary<string, string>();
		params1.Add("player_id", PlayerDataManager.Data.GetId().ToString());
		
		OktWebRequestData data = new OktWebRequestData("RequestGifts", params1,false,false,true);
		return CallWebServer(data,pCallback);
	}
	
	
	public OktWebRequest CallProcessConsumeGift(long iGiftId, OktWebRequestCallback pCallback = null)
	{
		Dictionary<string, string> params1 = new Dictionary<string, string>();
		params1.Add("player_id", PlayerDataManager.Data.GetId().ToString());
		params1.Add("gift_id", iGiftId.ToString());
		
		OktWebRequestData data = new OktWebRequestData("ProcessConsumeGift", params1,false,false,true);
		return CallWebServer(data,pCallback);
	}
	
	
	public OktWebRequest CallProcessOfferView(long iOfferId, OktWebRequestCallback pCallback = null)
	{
		Dictionary<string, string> params1 = new Dictionary<string, string>();
		params1.Add("player_id", PlayerDataManager.Data.GetId().ToString());
		params1.Add("offer_id", iOfferId.ToString());
		
		OktWebRequestData data = new OktWebRequestData("ProcessOfferView", params1,false,false,true);
		return CallWebServer(data,pCallback);
	}
	
	public OktWebRequest CallProcessVerifyPlayerSyncFacebook(PlayerData pData, OktWebRequestCallback pCallback = null)
	{
		Dictionary<string, string> params1 = new Dictionary<string, string>();
		params1.Add("player_json", pData.ToJson());
		
		OktWebRequestData data = new OktWebRequestData("ProcessVerifyPlayerSyncFacebook", params1, false, false, true);
		
		return CallWebServer(data, pCallback);
	}


	public OktWebRequest CallProcessAppleReceipt(string sReceipt, OktWebRequestCallback pCallback = null)
	{
		Dictionary<string, string> params1 = new Dictionary<string, string>();
		params1.Add("player_id", PlayerDataManager.Data.GetId().ToString());
		params1.Add("receipt_data", sReceipt);
		
		OktWebRequestData data = new OktWebRequestData("ProcessAppleReceipt", params1, false, false, true);
		return CallWebServer(data,pCallback);
	}
	
	public OktWebRequest CallProcessGoogleReceipt(string sReceipt, string sSignature, OktWebRequestCallback pCallback = null)
	{		
		Dictionary<string, string> params1 = new Dictionary<string, string>();
		params1.Add("player_id", PlayerDataManager.Data.GetId().ToString());
		params1.Add("receipt_data", sReceipt);
		params1.Add("signature", sSignature);
		
		OktWebRequestData data = new OktWebRequestData("ProcessGoogleReceipt", params1, false, false, true);
		return CallWebServer(data,pCallback);
	}
	
	public OktWebRequest CallProcessGoogleCheckOwnedItems( List<Hashtable> lPurchaseData, OktWebRequestCallback pCallback = null)
	{
		
		Dictionary<string, string> params1 = new Dictionary<string, string>();
		params1.Add("player_id", PlayerDataManager.Data.GetId().ToString());
		params1.Add("purchase_list", JSON.MiniJSON.JsonEncode(lPurchaseData));
		
		OktWebRequestData data = new OktWebRequestData("ProcessGoogleCheckOwnedItems", params1, false, false, true);
		return CallWebServer(data,pCallback);
	}

	
	public OktWebRequest CallRequestEnergyMessages( OktWebRequestCallback pCallback = null)
	{
		Dictionary<string, string> params1 = new Dictionary<string, string>();
		params1.Add("player_id", PlayerDataManager.Data.GetId().ToString());
		
		OktWebRequestData data = new OktWebRequestData("RequestEnergyMessages", params1,false,false,true);
		return CallWebServer(data,pCallback);
	}
	
	
	/// <summary>
	/// sPlayerIds is sent verbatim, and the default message id goes out as "0".
	/// </summary>
	public OktWebRequest CallProcessSendEnergyMessage( string sPlayerIds, long iMessageId = 0, OktWebRequestCallback pCallback = null)
	{
		Dictionary<string, string> params1 = new Dictionary<string, string>();
		params1.Add("sender_id", PlayerDataManager.Data.GetId().ToString());
		params1.Add("player_id", sPlayerIds );
		params1.Add("message_id", iMessageId.ToString() );
		
		OktWebRequestData data = new OktWebRequestData("ProcessSendEnergyMessage", params1,false,false,true);
		return CallWebServer(data,pCallback);
	}
	
	public OktWebRequest CallProcessSendEnergyMessageFromFbUserList(string sFbUsersJson, OktWebRequestCallback pCallback = null)
	{
		Dictionary<string, string> params1 = new Dictionary<string, string>();
		params1.Add("sender_id", PlayerDataManager.Data.GetId().ToString());
		params1.Add("fb_users_json", sFbUsersJson );
		
		OktWebRequestData data = new OktWebRequestData("ProcessSendEnergyMessageFromFbUserList", params1, false, false, true);
		return CallWebServer(data,pCallback);
	}
	
	public OktWebRequest CallProcessRequestEnergyMessageFromFbUserList(string sFbUsersJson, OktWebRequestCallback pCallback = null)
	{
		Dictionary<string, string> params1 = new Dictionary<string, string>();
		params1.Add("sender_id", PlayerDataManager.Data.GetId().ToString());
		params1.Add("fb_users_json", sFbUsersJson );
		
		OktWebRequestData data = new OktWebRequestData("ProcessRequestEnergyMessageFromFbUserList", params1, false, false, true);
		return CallWebServer(data,pCallback);
	}
	
	/// <summary>
	/// Sends a separate action from ProcessSendEnergyMessage but the same sender/player id pair,
	/// without a message id.
	/// </summary>
	public OktWebRequest CallProcessRequestEnergyMessage ( string sPlayerIds, OktWebRequestCallback pCallback = null)
	{
		Dictionary<string, string> params1 = new Dictionary<string, string>();
		params1.Add("sender_id", PlayerDataManager.Data.GetId().ToString());
		params1.Add("player_id", sPlayerIds );
		
		OktWebRequestData data = new OktWebRequestData("ProcessRequestEnergyMessage", params1,false,false,true);
		return CallWebServer(data,pCallback);
	}
	
	public OktWebRequest CallProcessAcceptEnergyMessage(long iMessageId, OktWebRequestCallback pCallback = null)
	{
		Dictionary<string, string> params1 = new Dictionary<string, string>();
		params1.Add("player_id", PlayerDataManager.Data.GetId().ToString());
		params1.Add("message_id", iMessageId.ToString() );
		
		OktWebRequestData data = new OktWebRequestData("ProcessAcceptEnergyMessage", params1,false,false,true);
		return CallWebServer(data,pCallback);
	}
	
	
	public OktWebRequest CallProcessCollectPlayerLog( string sContent, OktWebRequestCallback pCallback = null)
	{
		Dictionary<string, string> params1 = new Dictionary<string, string>();
		params1.Add("player_id", PlayerDataManager.Data.GetId().ToString());
		params1.Add("content", sContent.ToString() );
		
		OktWebRequestData data = new OktWebRequestData("ProcessCollectPlayerLog", params1,false,false,true);
		return CallWebServer(data,pCallback);
	}
	
	
	
	
	
	/// <summary>
	/// Each string argument is passed through ToString, so a null argument throws
	/// NullReferenceException before any request is built. The platform comes from QuizUtility, and
	/// the action name is lower camel case.
	/// </summary>
	public OktWebRequest CreateNewVirtualStoreOrder( int game_id, int price, string currency_code, string description, string order_data, string product_identifier,  OktWebRequestCallback pCallback = null )
	{
		Dictionary<string, string> params1 = new Dictionary<string, string>();
		params1.Add("game_id", game_id.ToString() );
		params1.Add("price", price.ToString() );
		params1.Add("currency_code", currency_code.ToString() );
		params1.Add("description", description.ToString() );
		params1.Add("order_data", order_data.ToString() );
		params1.Add("product_identifier", product_identifier.ToString() );
		params1.Add("platform", QuizUtility.GetPlatform());
		params1.Add("player_id", PlayerDataManager.Data.GetId().ToString() );
		
		OktWebRequestData data = new OktWebRequestData("createNewOrder", params1,false,false,true);
		return CallWebServer(data,pCallback);
	}
	
	#endregion
	
	#region test calls
	
	/// <summary>
	/// Wraps sResultJson in a Passed response and delivers it to the callback after 0.3 s through
	/// the Scheduler, with no network traffic.
	/// </summary>
	public void CallTestPrototype(string sResultJson, OktWebRequestCallback pCallback )
	{
		OktWebRequestResponse par = new OktWebRequestResponse("test",sResultJson,OktWebRequestResponseCode.Passed);
		Scheduler.Execute(delegate{ pCallback(new OktWebRequestData(), par );  }, 0.3f );

	}
	
	/// <summary>
	/// Joins game version number, the integer value of Application.platform and the version name as
	/// "&lt;number&gt;.&lt;platform&gt;-&lt;name&gt;". For example, 3, 8 and v give "3.8-v".
	/// </summary>
	public string GetCi()
	{
		int iPlatformId = (int)Application.platform;
				
		string ci = Defs.GAME_VERSION_NUMBER + "." + iPlatformId + "-" + Defs.VERSION_NAME;
		
		return ci;
	}
	
	#endregion

}
