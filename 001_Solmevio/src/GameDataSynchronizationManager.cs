/*
 * Links the player's local database with the game web service. Account verification and progress
 * requests return through OnAccountSynchronizationResponse or OnRequestPlayerProgressResponse into
 * ProcessAccountSynchronizationResponse. That method may call SyncAccount to overwrite local
 * player rows, move saves to a server id, or upload local progress. A caller's callback is stored
 * in m_bCallback when a request starts, and CallCallback hands it the result and clears it.
 * Progress uploads and pending-action replays take no callback and report through TriggerManager
 * events or row updates instead.
 */
using Solmevio;
using Solmevio.Persistency;
using Solmevio.JSON;
using Solmevio.Web;
using Solmevio.Social.Facebook;
using Solmevio.Patterns;
using Solmevio.Providers.Providers;
using Solmevio.Utils;
using Solmevio.Utils.UnityPrefs;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Keeps local saves, friends and queued actions in step with the server. Only one request callback
/// is held at a time, so the public entry points refuse while one is pending.
/// </summary>
public class GameDataSynchronizationManager {
    /// <summary>
    /// Result handed to callbacks; wherever m_sMessage is set, it holds a WS_MESSAGES name as text.
    /// </summary>
    public struct GameDataSynchronizationResponse {
        public bool    m_bSuccess;
        public string  m_sMessage;

        /// <summary>
        /// The defaults apply only through this constructor; a bare new
        /// GameDataSynchronizationResponse() is the struct's zero value, with m_bSuccess false and
        /// m_sMessage null rather than empty.
        /// </summary>
        public GameDataSynchronizationResponse( bool bSuccess = false, string sMessage = "" )
        {
            m_bSuccess = bSuccess;
            m_sMessage = sMessage;
        }
    }

    public delegate void GameDataSynchronizationCallback( GameDataSynchronizationResponse pResponse );

    private PlayerData m_pPlayerData;
    private IOktDataManager m_pDataManager;
    /// <summary>
    /// The pending request's callback, and the field IsBusy reads. A request started with a null
    /// callback leaves it null, so IsBusy reports false while that request is still in flight.
    /// </summary>
    private GameDataSynchronizationCallback m_bCallback;
    private ModelFactoryUtility m_pModelFactoryUtility;
    /// <summary>
    /// The instance subscribed to new player data; a new instance replaces it.
    /// </summary>
    private static GameDataSynchronizationManager s_pSubscribed;

    public GameDataSynchronizationManager(PlayerData pPlayerData, IOktDataManager pDataManager, ModelFactoryUtility pModelFactoryUtility){
        m_pPlayerData = pPlayerData;
        m_pDataManager = pDataManager;
        m_pModelFactoryUtility = pModelFactoryUtility;
        // Subscribes on a static event in place of the instance it replaces, so only the newest
        // reacts to new player data.
        if (s_pSubscribed != null)
        {
            TriggerManager.OnNewPlayerDataReceived -= s_pSubscribed.OnNewPlayerDataReceived;
        }
        s_pSubscribed = this;
        TriggerManager.OnNewPlayerDataReceived += OnNewPlayerDataReceived;
    }

    /// <summary>
    /// Any new player data wipes all local saves through GameDataStorageManager; the event and its
    /// arguments are not read.
    /// </summary>
    void OnNewPlayerDataReceived( TriggerManager.EVENT eEvent, params  object[] parameters )
    {
        SingletonClass<GameDataStorageManager>.GetInstance().DeleteAllPlayerSavedData();
    }

    public bool IsBusy()
    {
        return m_bCallback != null;
    }

    /// <summary>
    /// Only GameWebService readiness is checked; when it is ready, true is returned and pCallback
    /// is not called.
    /// </summary>
    public bool HasConnection(GameDataSynchronizationManager.GameDataSynchronizationCallback pCallback = null)
    {
 
        // Offline is reported to pCallback, when one is given.
        if (!GameWebService.GetInstance().IsReady())
        {
            if (pCallback != null)
            {
                GameDataSynchronizationManager.GameDataSynchronizationResponse pResponse = new GameDataSynchronizationManager.GameDataSynchronizationResponse();
                pResponse.m_bSuccess 	= false;
                pResponse.m_sMessage 	= WS_MESSAGES.Offline.ToString();
                pCallback(pResponse);
            }  
            return false;
        }
        return true;

    }
 
    private void CallCallback(GameDataSynchronizationResponse pResponse)
    {
        if(m_bCallback != null)
        {
            // Cleared before the call, so a callback that starts a new request in turn keeps that
            // new callback.
            GameDataSynchronizationCallback pCallback = m_bCallback;
            m_bCallback = null;
            pCallback(pResponse);
        }
    }

    /// <summary>
    /// Moves local saves from the old id to the new one. Each sid is rebuilt as the new id followed
    /// by the row key, for example id 42 and item "bomb" give "42bomb". The first value "1" is not
    /// bound: ExecuteQuery takes it as the database slot, that of the player's data.
    /// </summary>
    public void UpdateLocalReferences( long iOldPlayerId, long iNewPlayerId )
	{
		
        // After the slot, the bound values run in this order: the new id for player_id, the new id
        // again as the sid prefix, and the old id for the filter. All four tables follow the same
        // pattern.
        m_pDataManager.ExecuteQuery("update inventory set player_id=?, sid=?||item where player_id=?",			new string[] { "1", iNewPlayerId.ToString(), iNewPlayerId.ToString(), iOldPlayerId.ToString() } );
        m_pDataManager.ExecuteQuery("update worldsave set player_id=?, sid=?||world_id where player_id=?",		new string[] { "1", iNewPlayerId.ToString(), iNewPlayerId.ToString(), iOldPlayerId.ToString() } );
        m_pDataManager.ExecuteQuery("update missionsave set player_id=?, sid=?||mission_id where player_id=?",	new string[] { "1", iNewPlayerId.ToString(), iNewPlayerId.ToString(), iOldPlayerId.ToString() } );
        m_pDataManager.ExecuteQuery("update achievementsave set player_id=?, sid=?||achievement_id where player_id=?",	new string[] { "1", iNewPlayerId.ToString(), iNewPlayerId.ToString(), iOldPlayerId.ToString() } );
	}

	/// <summary>
	/// Applies a server account and its saves locally. If the server id differs from the loaded
	/// one, unsynced local progress is moved to the server id and uploaded, and synced local saves
	/// are dropped. In both of those cases listeners are told the profile reloaded. With the same
	/// id, unsynced progress is only uploaded. With no player loaded, the server data is just
	/// stored.
	/// </summary>
	public void SyncAccount( PlayerSaveData pData )
	{
		bool bChangeProfile = false;
        bool bChangedProgress = false;

        if (m_pPlayerData.IsLoaded()) {
            if (pData.m_pPlayer.id != m_pPlayerData.GetId())
            {
                if(!m_pPlayerData.IsSynched())
                {
                    UpdateLocalReferences(m_pPlayerData.GetId(), pData.m_pPlayer.id);
                    // Built from the current player while it still holds the old id, so Delete
                    // removes the old player row.
                    Player mPlayer = new Player();
                    m_pPlayerData.ToModel(mPlayer);
                    m_pDataManager.Delete(mPlayer);
                    // The upload below reads the saves by the id they were moved to.
                    m_pPlayerData.SetId((int)pData.m_pPlayer.id);
                    bChangedProgress = true;
                }
                else
                {
                    SingletonClass<GameDataStorageManager>.GetInstance().DeleteAllPlayerSavedData();
                }
               
                bChangeProfile = true;
            }
            else if(!m_pPlayerData.IsSynched()){
               bChangedProgress = true;
            }
        }
        
        if(bChangedProgress){
            // Sends every save, not only changed ones, and reads them before the server's player
            // and saves are stored below.
            SyncPlayerProgressWithServer(false);
        }

        // The row is this device's, as PlayerData.ToModel saves it, so the next login finds it by the
        // device's id even when the server sent another device's account.
        pData.m_pPlayer.device_uid = SystemInfo.deviceUniqueIdentifier;
        // The hash is taken after device_uid is set, so it covers the device id.
        pData.m_pPlayer.hash = SingletonClass<GameDataStorageManager>.GetInstance().GenerateHash(pData.m_pPlayer.ToDictonaryAlternative());
		SingletonClass<GameDataStorageManager>.GetInstance().SavePlayerData(pData.m_pPlayer); 
		m_pPlayerData.FromModel(pData.m_pPlayer);
		SingletonClass<GameDataStorageManager>.GetInstance().SaveListOfHashedModel(pData.GetSaves(), true);

		if (bChangeProfile)
        {
            SingletonClass<TriggerManager>.GetInstance().TriggerOnPlayerDataReloaded(true);
		}
	}

    /// <summary>
    /// Replaces the friends table with pList. Each element must be a string holding an int id;
    /// otherwise the cast or int.Parse throws partway, leaving the table partly filled. The stat
    /// counts every element, duplicates included, so three entries give 3 friends.
    /// </summary>
    protected void UpdateLocalFriends(ArrayList pList)
    {
        m_pModelFactoryUtility.ClearFriendsTable();   
        int iFriendsCount = 0;
        foreach (string rBlock in pList)
        {
            iFriendsCount++;

            Friends friends     = new Friends();
            friends.player_id   = m_pPlayerData.GetId();
            friends.friend_id   = int.Parse(rBlock);
            m_pDataManager.Insert(friends);
        }
        m_pPlayerData.PlayerStats.SetFriends(iFriendsCount);
    }


    /// <summary>
    /// Turns a parsed server reply into local changes and one callback, with m_bSuccess true in all
    /// three cases. Up to date: nothing is overwritten, and the player's json is copied from
    /// pPlayer, which must hold a json key. Out of date and mandatory: the server player and
    /// progress replace local data through SyncAccount. Out of date and optional: nothing is stored
    /// and the caller is asked to show a sync dialog. Sync data is applied in every case.
    /// </summary>
    protected void ProcessAccountSynchronizationResponse( int iExisting, bool bUptodate, bool bMandatory, Hashtable pPlayer, Hashtable pPlayerProgress, Hashtable pSyncData )
	{
		GameDataSynchronizationManager.GameDataSynchronizationResponse pResponse = new GameDataSynchronizationManager.GameDataSynchronizationResponse();
		pResponse.m_bSuccess = true;

		if (!bUptodate)
		{
			if (bMandatory)
			{
				Player mPlayer = new Player();
				mPlayer.Load(OktGeneralUtility.HashtabletoDictionary<string, string>(pPlayer));
                PlayerSaveData pData = new PlayerSaveData(mPlayer, pPlayerProgress);
				SyncAccount(pData);
				pResponse.m_sMessage = WS_MESSAGES.LocalDataUpdated.ToString();
            } 
            else
			{
				pResponse.m_sMessage = WS_MESSAGES.ShowSyncAccountDialog.ToString();
			}
		}
		else
		{
			pResponse.m_sMessage = WS_MESSAGES.NoActionNeeded.ToString();
			m_pPlayerData.Json = pPlayer["json"].ToString();
		}
    
        if(pSyncData != null){
            JsonObjectHelper pJson = new JsonObjectHelper(pSyncData);
            ArrayList list = pJson.ToArray("friend_list");
            if(list != null){
                UpdateLocalFriends(list);
            }

            // The friend list is applied before this check; listeners get the sync data only when
            // the helper reports it initialized.
            if(pJson != null && pJson.IsInitialized())
                SingletonClass<TriggerManager>.GetInstance().TriggerOnDataToSyncReceived(pJson);
        }
    

		CallCallback(pResponse);
	}

	/// <summary>
	/// Handles the verify-account reply. A passed reply with valid JSON stores segment_extra_data
	/// and goes on to ProcessAccountSynchronizationResponse, which reports to the caller. A failed
	/// reply reports HandleResponseError. A passed reply whose JSON is not initialized falls
	/// through with the zero-valued response: success false, message null.
	/// </summary>
	protected void OnAccountSynchronizationResponse( OktWebRequestData pRequest, OktWebRequestResponse pResponse )
	{
		GameDataSynchronizationManager.GameDataSynchronizationResponse pSyncResponse = new GameDataSynchronizationManager.GameDataSynchronizationResponse();

        if (pResponse.Passed())
        {
			JsonObjectHelper pJson = GameWebService.GetJsonObjectResult(pResponse);
			if (pJson != null && pJson.IsInitialized())
			{
                int iExisting               = pJson.GetInt("existing", -1);
                bool bUptodate              = pJson.GetBool("uptodate");
                bool bMandatory             = pJson.GetBool("mandatory");

                Hashtable pPlayer           = pJson.GetHastable("player");
                Hashtable pPlayerProgress   = pJson.GetHastable("progress");

                Hashtable pSyncData         = pJson.GetHastable("syncdata");

                PlayerDataManager.SetPlayerCustomData(pJson.GetString("segment_extra_data", null));

				ProcessAccountSynchronizationResponse( iExisting, bUptodate, bMandatory, pPlayer, pPlayerProgress, pSyncData);
				return;
			}
		}
		else
		{
            Debug.LogWarning("Sync Failed");
            pSyncResponse.m_bSuccess 	= false;
            pSyncResponse.m_sMessage 	= WS_MESSAGES.HandleResponseError.ToString();

		}


        // A successful response has reported above; the callback may hold a new request's by now.
        CallCallback(pSyncResponse);
	}

    /// <summary>
    /// Unlike RequestPlayerProgress, no connection check is made. When busy, this returns false
    /// without calling pCallback.
    /// </summary>
    public bool VerifyAccount(PlayerData pPlayerData, GameDataSynchronizationCallback pCallback = null)
    {
        if(!IsBusy()){
            m_bCallback = pCallback;
		    GameWebService.GetInstance().CallProcessVerifyAccountSynchronization(pPlayerData, OnAccountSynchronizationResponse);
            return true;
        }

        return false;
	}

	/// <summary>
	/// A progress reply is passed on as out of date and mandatory. Every valid reply therefore
	/// overwrites local data through SyncAccount and reports LocalDataUpdated.
	/// </summary>
	protected void OnRequestPlayerProgressResponse( OktWebRequestData pRequest, OktWebRequestResponse pResponse )
	{
		GameDataSynchronizationManager.GameDataSynchronizationResponse pSyncResponse = new GameDataSynchronizationManager.GameDataSynchronizationResponse();
        if (pResponse.Passed())
		{
			JsonObjectHelper pJson = GameWebService.GetJsonObjectResult(pResponse);
			if (pJson != null && pJson.IsInitialized())
			{
				Hashtable pPlayer           = pJson.GetHastable("player");
				Hashtable pPlayerProgress   = pJson.GetHastable("progress");
                Hashtable pSyncData         = pJson.GetHastable("syncdata");
				ProcessAccountSynchronizationResponse(1, false, true, pPlayer, pPlayerProgress, pSyncData);
				return;
			}
		}
		else
		{
            Debug.LogWarning("Sync Failed");
            pSyncResponse.m_bSuccess 	= false;
            pSyncResponse.m_sMessage 	= WS_MESSAGES.HandleResponseError.ToString();
		}

        CallCallback(pSyncResponse);
    }

    public bool RequestPlayerProgress(PlayerData pPlayerData, GameDataSynchronizationCallback pCallback = null)
    {
        // Offline and busy are both reported to pCallback, as a failure.
        if(!HasConnection(pCallback)){
            return false;
        }
        if(!IsBusy()){
            m_bCallback = pCallback;
		    GameWebService.GetInstance().CallRequestPlayerProgress(pPlayerData, OnRequestPlayerProgressResponse);
            return true;
        }
        if(pCallback != null){
            // The busy reply is the zero-valued struct: success false, message null.
            pCallback(new GameDataSynchronizationResponse());
        }

        return false;
	}

	/// <summary>
	/// Runs for every upload reply. On success, each sent model still flagged changed is reset to 0
	/// and saved, so the next upload with bOnlyChanged skips it. pCustomData must hold a
	/// List&lt;OktModelBase&gt;, or the cast throws. The trigger fires on success and failure
	/// alike, and m_bCallback is not touched.
	/// </summary>
	protected void OnSyncPlayerProgressWithServerResponse( OktWebRequestData pRequest, OktWebRequestResponse pResponse )
	{
		if (pResponse.Passed())
		{
			List<OktModelBase> pModelList = (List<OktModelBase>)pRequest.pCustomData;
			
			foreach (OktModelBase pModel in pModelList)
			{
				if (pModel.GetInt("changed") == 1)
				{
				 	pModel.SetData("changed", "0");
					m_pDataManager.Save(pModel);
				}
			}
		}


		SingletonClass<TriggerManager>.GetInstance().TriggerOnSyncPlayerProgressWithServerResponse(); 
	}


    /// <summary>
    /// Gathers missions, worlds, inventory and achievements, in that order, into one upload.
    /// bOnlyChanged filters all of them except inventory, which is always sent whole. When offline,
    /// nothing is sent and no trigger fires.
    /// </summary>
    public void SyncPlayerProgressWithServer( bool bOnlyChanged)
    {
        if(HasConnection(null)){
		    List<OktModelBase> pModelInitialModelList = new List<OktModelBase>();
		

		    List<Missionsave> pMissionsaveList = 	m_pModelFactoryUtility.GetPlayerMissionSaveList( m_pPlayerData.GetId(), bOnlyChanged);
		    foreach ( OktModelBase pModelBase in 	pMissionsaveList)
			    pModelInitialModelList.Add( pModelBase );
		

		    List<Worldsave> 	pWorldsaveList = 	m_pModelFactoryUtility.GetPlayerWorldSaveList( m_pPlayerData.GetId(), bOnlyChanged );	
		    foreach ( OktModelBase pModelBase in  pWorldsaveList)
			    pModelInitialModelList.Add( pModelBase );
		
		    
		    List<Inventory> 	pInventoryList =  	m_pModelFactoryUtility.GetInventoryFromPlayer( m_pPlayerData.GetId() );
		    foreach ( OktModelBase pModelBase in  pInventoryList)
			    pModelInitialModelList.Add( pModelBase );
            

		     List<Achievementsave> 	pAchievementSaveList = 		m_pModelFactoryUtility.GetAchievementFromPlayer( m_pPlayerData.GetId(), bOnlyChanged);
		    foreach ( OktModelBase pModelBase in  pAchievementSaveList)
			    pModelInitialModelList.Add( pModelBase );
		    

		    GameWebService.GetInstance().CallSavePlayerProgress( m_pPlayerData, pModelInitialModelList, OnSyncPlayerProgressWithServerResponse );
        }
	}

    /// <summary>
    /// Stores a request for later replay, keyed by sId. If a row with that sid already exists, the
    /// new action is dropped and the stored raw is kept.
    /// </summary>
    public void AddPendingAction( PEDING_ACTION_TYPE eType, string sRaw, string sId)
	{
        
        Pendingaction pPendingaction = m_pModelFactoryUtility.GetPendingActionBySid(sId);
        if(pPendingaction == null){
		    Pendingaction pModel    = new Pendingaction();
            pModel.player_id        = m_pPlayerData.GetId();
            pModel.category         = eType.ToString();
            pModel.raw              = sRaw;
            pModel.sid              = sId;
            m_pDataManager.Insert(pModel);
        }
	}
    
    /// <summary>
    /// Finds the action by the request's signature, which SyncPendingActions saved as its sid, and
    /// deletes it on success. A failed reply leaves the row for the next replay.
    /// </summary>
    protected void OnSyncPendingActionsResponse( OktWebRequestData pRequest, OktWebRequestResponse pResponse )
	{
		if (pResponse.Passed())
		{
            Pendingaction pModel = m_pModelFactoryUtility.GetPendingActionBySid(pRequest.sSignature);
		    if(pModel != null){
                m_pDataManager.Delete(pModel);
            }
		}
	}


    /// <summary>
    /// Replays each stored action for this player. Its raw text is rebuilt into a request and sent,
    /// then the action's sid is replaced by the new request's signature and saved, so
    /// OnSyncPendingActionsResponse can match the reply.
    /// </summary>
    public void SyncPendingActions()
    {
        if(HasConnection(null)){
            List<Pendingaction> pList = m_pModelFactoryUtility.GetPendingActions(m_pPlayerData.GetId());
            for(int i =0; i < pList.Count; i++){
                Pendingaction pAction = pList[i];
                OktWebRequest pRequest = new OktWebRequest();
                pRequest.FromJson(pAction.raw);
                pRequest = GameWebService.GetInstance().CallWebServer(pRequest.RequestData, OnSyncPendingActionsResponse);

                pAction.sid = pRequest.RequestData.sSignature;
                m_pDataManager.Save(pAction);
            }
        }
    }

    /// <summary>
    /// MayTryReconnectFb tests only that this key exists, not its value.
    /// </summary>
    public void OnFacebookLogin()
    {
        PlayerPrefs.SetString("FacebookConnectionStatus", "logged");
    }

    public void OnFacebookLogout()
    {
        PlayerPrefs.DeleteKey("FacebookConnectionStatus");
    }

    public bool MayTryReconnectFb()
    {
        if(PlayerPrefs.HasKey("FacebookConnectionStatus"))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Always true, so SyncFBFriends is gated only by the login and busy checks.
    /// </summary>
    public bool MayGetFriends()
    {
        return true;
    }

    public void UpdateGetFriendsDate()
    {
        DateTime next = DateTime.UtcNow;
        PlayerPrefsX.SetLong("FacebookLastGetFriendsKey", next.Ticks);
    }


    /// <summary>
    /// Ends a friend sync. The refresh time is recorded through the manager PlayerDataManager
    /// returns, not through this instance. The friend stat takes result, or -1 when it is absent.
    /// Both outcomes report NoActionNeeded and differ only in m_bSuccess.
    /// </summary>
    private void OnProcessFacebookFriendsResponse(OktWebRequestData pRequest, OktWebRequestResponse pResponse)
    {
        GameDataSynchronizationManager.GameDataSynchronizationResponse pSyncResponse = new GameDataSynchronizationManager.GameDataSynchronizationResponse();


        if(pResponse.Passed()){
            GameDataSynchronizationManager pMrg = SingletonClass<PlayerDataManager>.GetInstance().GetDataSyncManager();
            pMrg.UpdateGetFriendsDate();

            JsonObjectHelper pJson = GameWebService.GetJsonObjectResponse(pResponse);
            if (pJson != null && pJson.IsInitialized())
            {
                PlayerDataManager.Data.PlayerStats.SetFriends(pJson.GetInt("result", -1));
            }
            pSyncResponse.m_bSuccess 	= true;
        }
        else
        {
            pSyncResponse.m_bSuccess 	= false;
        }

  
        pSyncResponse.m_sMessage 	= WS_MESSAGES.NoActionNeeded.ToString();

		CallCallback(pSyncResponse);

    }


    /// <summary>
    /// Second step of SyncFBFriends: the friends from the Facebook module go to the server while
    /// m_bCallback stays set.
    /// </summary>
    protected void OnRequestFbFriends(FBUserData[] vUserData)
	{
        GameWebService.GetInstance().CallProcessFacebookFriends(vUserData, OnProcessFacebookFriendsResponse);
    }


    /// <summary>
    /// Starts the chain GetFriends, OnRequestFbFriends, CallProcessFacebookFriends,
    /// OnProcessFacebookFriendsResponse, which ends in CallCallback. When not logged in or busy,
    /// this returns false without calling pCallback.
    /// </summary>
    public bool SyncFBFriends(GameDataSynchronizationCallback pCallback = null)
    {
        if (MayGetFriends()){
            if(OktDirect.Facebook.IsLogged() && !IsBusy())
            {
                m_bCallback = pCallback;
			    OktDirect.Facebook.GetFriendsModule().GetFriends(OnRequestFbFriends, true);
                return true;
            }
            return false;
        }
        return false;


    }

    /// <summary>
    /// Sends PlayerDataManager.Data rather than m_pPlayerData; the reply takes the same path as
    /// VerifyAccount.
    /// </summary>
    public bool VerifyAccountFacebookSync(GameDataSynchronizationCallback pCallback = null)
    {
        if(!IsBusy()){
            m_bCallback = pCallback;
		    GameWebService.GetInstance().CallProcessVerifyPlayerSyncFacebook(PlayerDataManager.Data, OnAccountSynchronizationResponse);
            return true;
        }

        return false;
	}

    /// <summary>
    /// Only a reply with existing above 0 is processed, through
    /// ProcessAccountSynchronizationResponse, which calls CallCallback. Any other reply, a failed
    /// one included, reports nothing.
    /// </summary>
    private void OnVerifyAccountFacebookSync(OktWebRequestData pRequest, OktWebRequestResponse pResponse)
    {
        if (pResponse.Passed())
        {
			JsonObjectHelper pJson = GameWebService.GetJsonObjectResult(pResponse);
			if (pJson != null && pJson.IsInitialized())
			{

                int iExisting               = pJson.GetInt("existing", -1);
                if(iExisting > 0)
                {
                    bool bUptodate              = pJson.GetBool("uptodate");
                    bool bMandatory             = pJson.GetBool("mandatory");

                    Hashtable pPlayer           = pJson.GetHastable("player");
                    Hashtable pPlayerProgress   = pJson.GetHastable("progress");


                    Hashtable pSyncData         = pJson.GetHastable("syncdata");

                    ProcessAccountSynchronizationResponse(iExisting, bUptodate, bMandatory, pPlayer, pPlayerProgress, pSyncData);
                }
			}
		}
    }
}
