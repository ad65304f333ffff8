/*
 * Stores the player's saved models in the local SQL store behind the injected data manager, and
 * fetches player, friend and mission-rank lists from the game web service when online or from
 * local models otherwise. Each online Load call files its callback under the request's signature
 * in a shared dictionary, and the matching response handler looks it up, caches received models
 * through CacheIt, invokes it and removes it. The Save methods choose insert or update from the
 * model's id or from a lookup of an existing row, several after stamping an MD5 hash from
 * GenerateHash.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

using IoC;
using Solmevio.Crypto;
using Solmevio.JSON;
using Solmevio.Patterns;
using Solmevio.Persistency;
using Solmevio.Utils;
using Solmevio.Web;

using UnityEngine;

public class GameDataStorageManager : SingletonClass< GameDataStorageManager >, IInitialize
{
    public delegate void PlayerDataRequestResponse(List<PlayerData> lPlayers);

    /// <summary>
    /// Pending callbacks keyed by request signature. An entry lives from the Load call that adds it
    /// until its handler removes it or a game restart clears the dictionary; the dictionary is
    /// created only in Init.
    /// </summary>
    private Dictionary< string, PlayerDataRequestResponse > m_dPlayerDataRequestCallbacks;

    public GameDataStorageManager()
    {
        ResolveSingleton();
    }

    /// <summary>
    /// These three are set through the [Inject] attribute of the IoC container; the getters are
    /// private, so only this class reads them.
    /// </summary>
    [Inject]
    public IOktDataManager              m_pDataManager { private get; set; }
    [Inject]
    public ModelFactoryUtility          m_pModelFactoryUtility { private get; set; }
    [Inject]
    public IEncryption                  m_pEncryptionProvider { private get; set; }

    public static void ClearInstance()
    {
        m_pInstance = null;
    }

    /// <summary>
    /// Only the first instance built while m_pInstance is null runs Init and becomes the instance;
    /// ClearInstance empties that slot so the next one constructed takes over.
    /// </summary>
    public void ResolveSingleton()
    {
        if (m_pInstance == null)
        {
            Init();
            m_pInstance = this;
        }
    }

    public void OnInject()
    {
    }

    void Init()
    {
        m_dPlayerDataRequestCallbacks = new Dictionary< string, PlayerDataRequestResponse >();

        // Clearing on restart drops every pending callback, so a response that arrives afterwards
        // finds none and its handler does nothing.
        TriggerManager.OnGameRestart += OnGameRestart;
    }

    protected void OnGameRestart(TriggerManager.EVENT eEvent, params object[] parameters)
    {
        m_dPlayerDataRequestCallbacks.Clear();
    }

    public string GenerateHash(Dictionary< string, string > dData)
    {
        string sHash = string.Empty;
        foreach (KeyValuePair<string, string> kvPair in dData)
        {
            // Keys hash, id, sid and changed, and null or empty values, are left out, so a stored
            // hash never feeds into its own recomputation and ids don't change it.
            if (kvPair.Key == "hash" || kvPair.Key == "id" || kvPair.Value == null || kvPair.Value == string.Empty ||
                kvPair.Key == "sid" || kvPair.Key == "changed")
            {
                continue;
            }
            sHash += kvPair.Value;
        }

        // Sorting the characters makes the result independent of dictionary order: values "ab"
        // then "c" hash the same as "c" then "ab".
        char[] pCharArray = sHash.ToCharArray();
        Array.Sort(pCharArray);
        sHash = new string(pCharArray);

        sHash = m_pEncryptionProvider.ToMD5(sHash);
        return sHash;
    }

    public bool IsHashValid(Dictionary< string, string > dData, string sHashToValidate)
    {
        // Compares by exact string equality, so the given hash must match the provider's MD5 text
        // form, letter case included.
        string sEncrypted = GenerateHash(dData);
        if (sHashToValidate == sEncrypted)
        {
            return true;
        }

        return false;
    }

    public void DeleteOldestKnowQuestions(int iCount)
    {
        DeleteTopRows("knownquestion", iCount, 1);
    }

    public void DeleteTopRows(string sTableName, int iCount, int iSlot)
    {
        //  DATA MODEL VALUES
        string sQuery = "delete from " + sTableName + " where id in (select id from " + sTableName + " limit " + iCount + ")";
        // Removes up to iCount rows whose ids the subquery lists first; sTableName and iCount are
        // joined into the SQL text, and iSlot is only passed in the argument array.
        m_pDataManager.ExecuteQuery(sQuery, new string[] { iSlot.ToString() });
    }

    public void DeleteAllPlayerSavedData()
    {
        // Every table listed in sqlite_master is emptied, while the tables themselves stay; with
        // no tables nothing runs.
        List<Sqlitemaster> pList = m_pDataManager.Find<Sqlitemaster>("SELECT * FROM sqlite_master WHERE type='table'", new string[0]);
        if (pList != null && pList.Count > 0)
        {
            foreach (Sqlitemaster pTable in pList)
            {
                if (pTable != null)
                {
                    m_pDataManager.ExecuteQuery("Delete from " + pTable.tbl_name, new string[1] { "1" });
                }
            }
        }
    }

    public void DeleteModel(IOktModel pData)
    {
        m_pDataManager.Delete(pData);
    }

    public void CacheIt(OktModelBase pData)
    {
        // Nothing is stored unless the local cache setting is on; a failing Insert falls back to
        // Save, and a failing Save is dropped silently.
        if (GameManager.GetSettings().IsLocalCacheEnabled())
        {
            try
            {
                m_pDataManager.Insert(pData);
            }
            catch (Exception)
            {
                try
                {
                    m_pDataManager.Save(pData);
                }
                catch (Exception)
                {
                }
            }
        }
    }

    public OktModelBase InsertOrSave(OktModelBase pData)
    {
        // A non-positive id means a new row, and the id Insert returns is written back as a
        // string.
        if (pData.GetLong("id") <= 0)
        {
            pData.SetData("id", m_pDataManager.Insert(pData).ToString());
        }
        else
        {
            // Save returning false means no row was updated, so the model is inserted as a new row
            // and takes the new id.
            if (m_pDataManager.Save(pData) == false)
            {
                pData.SetData("id", null);
                // if the data is not in the record try to insert it, but we need to
                // totally remove the data id

                long lId = m_pDataManager.Insert(pData);
                pData.SetData("id", lId.ToString());
            }
        }

        return pData;
    }
    public OktModelBase InsertOrSaveUsingSid(OktModelBase pData)
    {
        OktModelBase pLocalData = null;

        //  DATA MODEL VALUES
        if (pData.GetTableName() == "worldsave")
        {
            pLocalData = m_pModelFactoryUtility.GetModelUsingSid<Worldsave>(pData);
        }
        else if (pData.GetTableName() == "missionsave")
        {
            pLocalData = m_pModelFactoryUtility.GetModelUsingSid<Missionsave>(pData);
        }

        if (pData.GetTableName() == "achievementsave")
        {
            pLocalData = m_pModelFactoryUtility.GetModelUsingSid<Achievementsave>(pData);
        }
        else if (pData.GetTableName() == "inventory")
        {
            pLocalData = m_pModelFactoryUtility.GetModelUsingSid<Inventory>(pData);
        }

        if (pLocalData == null)
        {
            // With no local row found, the id is removed so Insert creates a new row; the id
            // Insert returns is not written back onto pData here.
            pData.UnsetData("id");
            m_pDataManager.Insert(pData);
        }
        else
        {
            // Adopting the local row's id makes Save update that row instead of adding a second
            // one for the same sid.
            pData.SetData("id", pLocalData.GetString("id"));

            m_pDataManager.Save(pData);
        }

        return pData;
    }

    protected void OnRequestPlayerDataResponse(OktWebRequestData pRequest, OktWebRequestResponse pResponse)
    {
        if (pResponse.Passed())
        {
            PlayerDataRequestResponse pData;
            // Without a registered callback nothing is parsed or cached for this response.
            m_dPlayerDataRequestCallbacks.TryGetValue(pRequest.sSignature, out pData);

            if (pData != null)
            {
                List<PlayerData> lPlayerData = new List<PlayerData>();
                JsonObjectHelper pJson = GameWebService.GetJsonObjectResponse(pResponse);
                if (pJson != null && pJson.IsInitialized())
                {
                    // Each element of the result array is one player's flat field table, loaded as
                    // a Player, cached, and turned into PlayerData in the order received.
                    ArrayList pPlayerList = pJson.ToArray("result");

                    foreach (Hashtable pHashTable in pPlayerList)
                    {
                        //  DATA MODEL VALUES
                        Player pPlayer = new Player();
                        pPlayer.Load(OktGeneralUtility.HashtabletoDictionary<string, string>((Hashtable)pHashTable));
                        CacheIt(pPlayer);

                        PlayerData pFriendData = new PlayerData();
                        pFriendData.FromModel(pPlayer);
                        lPlayerData.Add(pFriendData);
                    }
                }

                // The callback runs even when the JSON is missing, then with an empty list.
                pData.Invoke(lPlayerData);

                m_dPlayerDataRequestCallbacks.Remove(pRequest.sSignature);
            }
        }
        else
        {
            PlayerDataRequestResponse pData;
            m_dPlayerDataRequestCallbacks.TryGetValue(pRequest.sSignature, out pData);

            if (pData != null)
            {
                // A failed request still answers a registered callback, with an empty list.
                pData.Invoke(new List<PlayerData>());

                m_dPlayerDataRequestCallbacks.Remove(pRequest.sSignature);
            }
        }
    }

    public void LoadPlayerData(PlayerDataRequestResponse pCallback, params int[] vId)
    {
        if (GameManager.GetInstance().IsOnline() == true)
        {
            OktWebRequest pRequest = GameWebService.GetInstance().CallRequestPlayerData(vId, OnRequestPlayerDataResponse);
            if (pCallback != null)
            {
                // Dictionary.Add throws if this signature is already pending, whereas the friend
                // loaders keep the first callback instead.
                m_dPlayerDataRequestCallbacks.Add(pRequest.RequestData.sSignature, pCallback);
            }
        }
        else
        {
            List<PlayerData> pLocalContainer = new List<PlayerData>();
            // Offline, vId is not used: the local players with these fixed ids are returned, and
            // the callback runs before this method returns.
            List<Player> pPlayers = m_pModelFactoryUtility.SearchPlayersById(new long[] { 14, 15, 17, 26 });
            foreach (Player pPlayer in pPlayers)
            {
                PlayerData pFriendData = new PlayerData();
                pFriendData.FromModel(pPlayer);
                pLocalContainer.Add(pFriendData);
            }

            if (pCallback != null)
            {
                pCallback.Invoke(pLocalContainer);
            }
        }
    }

    protected List<PlayerData> QueryLocalMissionRank(long iMissionId)
    {
        List<PlayerData> pContainer = new List<PlayerData>();
        // This is the player's own entry, placed among the stored ranks by score below.
        PlayerData pPlayerRank = SinglePlayerModeManager.GetInstance().GetPlayerMissionRankData(iMissionId);

        //  insert player hash into the rank listings
        bool bInserted = false;
        List<Sprank> pSpRanks = m_pModelFactoryUtility.GetMissionRank(iMissionId);
        foreach (Sprank pSpRank in pSpRanks)
        {
            //  DATA MODEL VALUES
            Player pPlayer = m_pModelFactoryUtility.SearchPlayerById(pSpRank.player_id);

            if (pPlayer != null)
            {
                PlayerData pFriendData = new PlayerData();
                pFriendData.FromModel(pPlayer);
                pFriendData.SetScore(pSpRank.score);

                // The local entry goes before the first stored entry scoring below it, or last if
                // none does; e.g. stored 900, 500, 200 and local 600 give 900, 600, 500, 200, and
                // a tie puts the local entry after equal scores. Ranks whose player isn't stored
                // locally are skipped.
                if (bInserted == false && pFriendData.GetScore() < pPlayerRank.GetScore())
                {
                    pContainer.Add(pPlayerRank);
                    bInserted = true;
                }

                pContainer.Add(pFriendData);
            }
        }

        if (bInserted == false)
        {
            pContainer.Add(pPlayerRank);
        }

        return pContainer;
    }

    protected void OnRequestMissionRankResponse(OktWebRequestData pRequest, OktWebRequestResponse pResponse)
    {
        if (pResponse.Passed())
        {
            PlayerDataRequestResponse pData;
            m_dPlayerDataRequestCallbacks.TryGetValue(pRequest.sSignature, out pData);

            if (pData != null)
            {
                bool bLocalPlayerDataInserted = false;

                List<PlayerData> lPlayerData = new List<PlayerData>();

                JsonObjectHelper pJson = GameWebService.GetJsonObjectResult(pResponse);
                // mission_id falls back to -1 when the result JSON is missing.
                long iMissionId = (pJson != null) ? pJson.GetLong("mission_id", -1) : -1;
                if (pJson != null && pJson.IsInitialized())
                {
                    PlayerData pLocalMissionRank = SinglePlayerModeManager.GetInstance().GetPlayerMissionRankData(iMissionId);

                    ArrayList pPlayerList = pJson.ToArray("list");
                    foreach (Hashtable pHashTable in pPlayerList)
                    {
                        //  DATA MODEL VALUES
                        Player pPlayer = new Player();
                        // The nested player table is read first and then removed, so the Sprank
                        // loads only the rank's own fields from the same entry.
                        Hashtable pHash = (Hashtable)pHashTable["player"];
                        pPlayer.Load(OktGeneralUtility.HashtabletoDictionary<string, string>(pHash));
                        CacheIt(pPlayer);

                        Sprank pSpRank = new Sprank();
                        pHashTable.Remove("player");
                        pSpRank.Load(OktGeneralUtility.HashtabletoDictionary<string, string>(pHashTable));
                        CacheIt(pSpRank);

                        PlayerData pFriendData = new PlayerData();
                        pFriendData.FromModel(pPlayer);
                        // score is parsed with int.Parse, so a missing or non-numeric score throws
                        // here.
                        pFriendData.SetScore(int.Parse(pHashTable["score"].ToString()));

                        if (bLocalPlayerDataInserted == false && pFriendData.GetScore() < pLocalMissionRank.GetScore())
                        {
                            lPlayerData.Add(pLocalMissionRank);
                            bLocalPlayerDataInserted = true;
                        }
                        lPlayerData.Add(pFriendData);
                    }

                    // Appends the local entry when no received score was below it, including an
                    // empty list; when the JSON is missing this block is skipped and the callback
                    // gets an empty list.
                    if (bLocalPlayerDataInserted == false)
                    {
                        lPlayerData.Add(pLocalMissionRank);
                    }
                }

                pData.Invoke(lPlayerData);

                m_dPlayerDataRequestCallbacks.Remove(pRequest.sSignature);
            }
        }
        else
        {
            PlayerDataRequestResponse pData;
            m_dPlayerDataRequestCallbacks.TryGetValue(pRequest.sSignature, out pData);

            if( pData != null )
            {
                List<PlayerData> plData = null;

                // On failure, a request that carried mission_id falls back to the locally stored
                // ranking for that mission; otherwise the callback gets an empty list.
                if (pRequest.lParams.ContainsKey("mission_id"))
                {
                    long mission_id = long.Parse(pRequest.lParams["mission_id"].ToString());
                    plData = QueryLocalMissionRank(mission_id);
                }
                else
                {
                    plData = new List<PlayerData>();
                }

                pData.Invoke(plData);

                m_dPlayerDataRequestCallbacks.Remove(pRequest.sSignature);
            }
        }
    }

    public void LoadMissionRank(PlayerDataRequestResponse pCallback, long iMissionId)
    {
        if (GameManager.GetInstance().IsOnline() == true)
        {
            // Online, the ranking arrives later through OnRequestMissionRankResponse; offline it
            // is built from local data and delivered before this method returns.
            OktWebRequest pRequest = GameWebService.GetInstance().CallRequestMissionRank(iMissionId, true, OnRequestMissionRankResponse);
            if (pCallback != null)
            {
                m_dPlayerDataRequestCallbacks.Add(pRequest.RequestData.sSignature, pCallback);
            }
        }
        else
        {
            List<PlayerData> pLocalContainer = QueryLocalMissionRank(iMissionId);

            if (pCallback != null)
            {
                pCallback.Invoke(pLocalContainer);
            }
        }
    }

    protected void OnLoadFriendsListResponse(OktWebRequestData pRequest, OktWebRequestResponse pResponse)
    {
        PlayerDataRequestResponse pData;
        // Shared by LoadWorldFriends, LoadFriends and LoadMissionFriends; the callback is looked
        // up before the branch, and a null list array yields an empty result.
        m_dPlayerDataRequestCallbacks.TryGetValue(pRequest.sSignature, out pData);

        if (pResponse.Passed())
        {
            if (pData != null)
            {
                //  DATA MODEL VALUES
                List<PlayerData> lPlayerData = new List<PlayerData>();
                JsonObjectHelper pJson = GameWebService.GetJsonObjectResult(pResponse);
                if (pJson != null && pJson.IsInitialized())
                {
                    ArrayList pPlayerList = pJson.ToArray("list");
                    if (pPlayerList != null)
                    {
                        foreach (Hashtable pHashTable in pPlayerList)
                        {
                            Player pFriend = new Player();
                            pFriend.Load(OktGeneralUtility.HashtabletoDictionary<string, string>((Hashtable)pHashTable));
                            CacheIt(pFriend);

                            PlayerData pFriendData = new PlayerData(pFriend);
                            lPlayerData.Add(pFriendData);
                        }
                    }
                }

                pData.Invoke(lPlayerData);

                m_dPlayerDataRequestCallbacks.Remove(pRequest.sSignature);
            }
        }
        else
        {
            List<PlayerData> lPlayerData = new List<PlayerData>();
            if (pData != null)
            {
                pData.Invoke(lPlayerData);

                m_dPlayerDataRequestCallbacks.Remove(pRequest.sSignature);
            }
        }
    }

    public void LoadWorldFriends(PlayerDataRequestResponse pCallback, long iWorldId = 1)
    {
        if (GameManager.GetInstance().IsOnline() == true)
        {
            OktWebRequest pRequest = GameWebService.GetInstance().CallRequestWorldFriends(iWorldId, OnLoadFriendsListResponse);
            if (pCallback != null)
            {
                // If a request with the same signature is still pending, the first callback is
                // kept and this one is never invoked.
                if (m_dPlayerDataRequestCallbacks.ContainsKey(pRequest.RequestData.sSignature) == false)
                {
                    m_dPlayerDataRequestCallbacks.Add(pRequest.RequestData.sSignature, pCallback);
                }
            }
        }
        else
        {
            List<PlayerData> pLocalContainer = m_pModelFactoryUtility.GetWorldFriends(PlayerDataManager.Data.GetId(), iWorldId);

            if (pCallback != null)
            {
                pCallback.Invoke(pLocalContainer);
            }
        }
    }

    public void LoadFriends(PlayerDataRequestResponse pCallback)
    {
        if (GameManager.GetInstance().IsOnline() == true)
        {
            OktWebRequest pRequest = GameWebService.GetInstance().CallRequestPlayerFriends(OnLoadFriendsListResponse);
            if (pCallback != null)
            {
                if (m_dPlayerDataRequestCallbacks.ContainsKey(pRequest.RequestData.sSignature) == false)
                {
                    m_dPlayerDataRequestCallbacks.Add(pRequest.RequestData.sSignature, pCallback);
                }
            }
        }
        else
        {
            // Offline, the friends list is the world 1 friends of the current player.
            List<PlayerData> pLocalContainer = m_pModelFactoryUtility.GetWorldFriends(PlayerDataManager.Data.GetId(), 1);

            if (pCallback != null)
            {
                pCallback.Invoke(pLocalContainer);
            }
        }
    }

    public void LoadMissionFriends(PlayerDataRequestResponse pCallback, long iWorldId, long iMissionId = -1)
    {
        if (GameManager.GetInstance().IsOnline() == true)
        {
            OktWebRequest pRequest = GameWebService.GetInstance().CallRequestMissionFriends(iWorldId, iMissionId, OnLoadFriendsListResponse);
            if (pCallback != null)
            {
                if (m_dPlayerDataRequestCallbacks.ContainsKey(pRequest.RequestData.sSignature) == false)
                {
                    m_dPlayerDataRequestCallbacks.Add(pRequest.RequestData.sSignature, pCallback);
                }
            }
        }
        else
        {
            List<PlayerData> pLocalContainer = m_pModelFactoryUtility.GetMissionFriends(PlayerDataManager.Data.GetId(), iWorldId, iMissionId);

            if (pCallback != null)
            {
                pCallback.Invoke(pLocalContainer);
            }
        }
    }

    public void CheckPlayerDataIntegrity()
    {
        if (m_pDataManager.IsConnected() == false)
        {
            // Connects first so the schema statements below have a database to run on.
            m_pDataManager.Connect(null);
        }

        string sPlayerDataSchemes = GameDataDownloader.GetInstance().GetFile(GameDataDownloader.FILES.PlayerDataScheme);
        // The downloaded schema is split on every ';', so the file must hold none except between
        // statements; pieces under 10 characters, such as whitespace after the last one, are
        // skipped.
        string[] vPlayerData = sPlayerDataSchemes.Split(new Char[] { ';' });
        foreach (String sNextLine in vPlayerData)
        {
            if (sNextLine.Length < 10)
            {
                continue;
            }

            m_pDataManager.ExecuteQuery(sNextLine, new string[] { "1" });
        }
    }

    public Player SavePlayerData(Player pPlayer)
    {
        if (pPlayer.id <= 0)
        {
            // A new player takes the id Insert returns.
            pPlayer.id = m_pDataManager.Insert(pPlayer);
        }
        else
        {
            // A positive id with no local row is inserted and then renumbered; the Insert runs
            // while the argument list is built, so the row exists before the update looks for it.
            Player pCachedPlayer = m_pModelFactoryUtility.SearchPlayerById(pPlayer.id);
            try
            {
                if (pCachedPlayer == null)
                {
                    // The row keeps the id the player carries (the server's), not the one SQLite gives it.
                    m_pDataManager.ExecuteQuery("update player set id=? where id=?", "1", pPlayer.id.ToString(), m_pDataManager.Insert(pPlayer).ToString());
                }
                else
                {
                    m_pDataManager.Save(pPlayer);
                }
            }
            catch (Exception pException)
            {
                // Failures are logged and swallowed, and pPlayer is returned either way.
                Debug.LogError("Exception:" + pException.Message);
            }
        }

        return pPlayer;
    }

    public void SavePlayerInventory(Inventory pData)
    {
        // The hash is set before saving so it is stored with the row.
        pData.hash = GenerateHash(pData.ToDictonary());

        // Only an id of exactly 0 triggers the sid lookup; any other value, negative included,
        // goes straight to Save.
        if (pData.id == 0)
        {
            Inventory pSaveData = m_pModelFactoryUtility.GetInventoryBySid(pData.sid);
            if (pSaveData != null)
            {
                pData.id = pSaveData.id;
                m_pDataManager.Save(pData);
            }
            else
            {
                pData.id = m_pDataManager.Insert(pData);
            }
        }
        else
        {
            m_pDataManager.Save(pData);
        }
    }

    public Player SavePlayerProgress(Player pData, bool bGenerateHash = true)
    {
        if (bGenerateHash)
        {
            // Player hashes come from ToDictonaryAlternative rather than ToDictonary, so a later
            // check with IsHashValid must build the same dictionary to match.
            pData.hash = SingletonClass<GameDataStorageManager>.GetInstance().GenerateHash(pData.ToDictonaryAlternative());
        }

        if (pData.id <= 0)
        {
            //  DATA MODEL VALUES
            pData.id = m_pDataManager.Insert(pData);
        }
        else
        {
            m_pDataManager.Save(pData);
        }

        return pData;
    }

    public Missionsave SaveMissionProgress(Missionsave pData, bool bGenerateHash = true)
    {
        if (bGenerateHash)
        {
            pData.hash = SingletonClass<GameDataStorageManager>.GetInstance().GenerateHash(pData.ToDictonary());
        }

        if (pData.id <= 0)
        {
            //  DATA MODEL VALUES
            Missionsave pLocal = m_pModelFactoryUtility.GetPlayerMissionSave(pData.player_id, pData.mission_id);
            if (pLocal == null)
            {
                m_pDataManager.Insert(pData);
            }
            else
            {
                pData.id = pLocal.id;
                m_pDataManager.Save(pData);
            }
        }
        else
        {
            m_pDataManager.Save(pData);
        }

        return pData;
    }

    public Worldsave SaveWorldProgress(Worldsave pData, bool bGenerateHash = true)
    {
        if (bGenerateHash)
        {
            pData.hash = SingletonClass<GameDataStorageManager>.GetInstance().GenerateHash(pData.ToDictonary());
        }

        if (pData.id <= 0)
        {
            //  DATA MODEL VALUES
            Worldsave pLocal = m_pModelFactoryUtility.GetPlayerWorldSave(pData.player_id, pData.world_id);
            if (pLocal == null)
            {
                m_pDataManager.Insert(pData);
            }
            else
            {
                pData.id = pLocal.id;
                m_pDataManager.Save(pData);
            }
        }
        else
        {
            m_pDataManager.Save(pData);
        }

        return pData;
    }

    public Knownquestion SaveKnownQuestion(Knownquestion pData, bool bGenerateHash = true)
    {
        if (pData.id <= 0)
        {
            //  DATA MODEL VALUES
            pData.id = m_pDataManager.Insert(pData);
        }
        else
        {
            m_pDataManager.Save(pData);
        }

        return pData;
    }

    public OktModelBase SaveHashedModel(OktModelBase pData, bool bGenerateHash = true)
    {
        if (bGenerateHash)
        {
            // The hash is set before InsertOrSaveUsingSid so the stored row carries it.
            pData.SetData("hash", SingletonClass<GameDataStorageManager>.GetInstance().GenerateHash(pData.ToDictonary()));
        }

        pData = InsertOrSaveUsingSid(pData);

        return pData;
    }

    public void SaveListOfHashedModel(List<OktModelBase> pList, bool bGenerateHash = true)
    {
        if (pList != null)
        {
            // Models are saved one at a time in list order; a null list does nothing.
            foreach (OktModelBase pNext in pList)
            {
                SaveHashedModel(pNext, bGenerateHash);
            }
        }
    }
}
