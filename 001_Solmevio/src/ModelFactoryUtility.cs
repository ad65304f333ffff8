/*
 * Turns typed lookups into SQL reads on the injected data manager. Each method builds a query with
 * ? placeholders, passes ids as strings in placeholder order, and returns what Find (a list) or
 * GetOne (one row) gives back. The count methods and the one delete go through ExecuteQuery, which
 * returns a column-to-string dictionary. The methods share no state except the manager, so it must
 * be injected before any call. Several theme lookups fall back to a default row, and the theme and
 * friend methods chain a link-table query into further lookups or conversions.
 */
using IoC;
using UnityEngine;
using System.Collections.Generic;
using Solmevio.Persistency;

/// <summary>
/// A collection of utilities used by the factory to build models.
/// </summary>
public class ModelFactoryUtility : IInitialize
{
	/// <summary>
	/// The injection container sets this through the public setter. The private getter means only
	/// this class can query through it. Every lookup dereferences it, so calling any method before
	/// injection throws a NullReferenceException.
	/// </summary>
	[Inject]
    public IOktDataManager m_pDataManager
    {
        private get;
        set;
    }

    #region IInitialize implementation

    /// <summary>
    /// Nothing needs preparing here because the manager is only used per call.
    /// </summary>
    public void OnInject()
    {
        // Nothing to do.
    }

    #endregion
	
	#region Worldsaves
	
	/// <summary>
	/// Gets this player's list of worldsaves.
	/// </summary>
	public List<Worldsave> GetPlayerWorldSaveList(long iPlayerId, bool bOnlyChanged = false)
    {
        List<Worldsave> pResult = null;
		
		// With bOnlyChanged set, only rows flagged changed=1 come back; otherwise every worldsave
		// of the player is returned.
		if (bOnlyChanged == true)
        {
		
            // Gets from the data base.
            pResult = m_pDataManager.Find<Worldsave>("select * from worldsave where player_id=? and changed=1", iPlayerId.ToString());
			
		}
		else
        {
		
            // Gets from the data base.
            pResult = m_pDataManager.Find<Worldsave>("select * from worldsave where player_id=?", iPlayerId.ToString());
			
		}

        return pResult;
    }
	
	/// <summary>
	/// Searches for a model on the database using its SID string.
	/// </summary>
	public T GetModelUsingSid<T>(OktModelBase pModel) where T : IOktModel, new()
    {
        // Both the table name and the sid come from pModel, so T has to be the model type stored
        // in that table. With limit 1, only the first matching row is returned.
        T pResult = m_pDataManager.GetOne<T>("select * from " + pModel.GetTableName() +  " where sid=? limit 1", pModel.GetString("sid"));
		
        // Return now.
        return pResult;
    }

    /// <summary>
    /// Looks for a player's worldsave.
    /// </summary>
    public Worldsave GetPlayerWorldSave(long iPlayerId, long iWorldId)
    {
        // The arguments fill the placeholders in order, player_id first and world_id second.
        Worldsave pResult = m_pDataManager.GetOne<Worldsave>("select * from worldsave where player_id=? and world_id=? limit 1", iPlayerId.ToString(), iWorldId.ToString());
        return pResult;
    }

    #endregion
	
	#region Missionsaves

    /// <summary>
    /// Gets this player's list of missionsaves.
    /// </summary>
    public List<Missionsave> GetPlayerMissionSaveList(long iPlayerId, bool bOnlyChanged = false)
    {
        List<Missionsave> pResult = null;

		// Uses the same changed=1 filter as the worldsave list, applied to the missionsave table.
		if (bOnlyChanged == true)
        {

            // Gets from the data base.
            pResult = m_pDataManager.Find<Missionsave>("select * from missionsave where player_id=? and changed=1", iPlayerId.ToString());
				
			}
		else
        {
            // Gets from the data base.
            pResult = m_pDataManager.Find<Missionsave>("select * from missionsave where player_id=?", iPlayerId.ToString());
		}

        return pResult;
    }

    public Missionsave GetPlayerMissionSave(long iPlayerId, long iMissinoId)
    {
        // Player id fills the first placeholder and mission id the second.
        Missionsave pResult = m_pDataManager.GetOne<Missionsave>("select * from missionsave where player_id=? and mission_id=? limit 1", iPlayerId.ToString(), iMissinoId.ToString());
        return pResult;
    }

    #endregion
	
	#region Player
	
	/// <summary>
    /// Search for the player using his identity.
    /// It means searching for the anonymous player.
    /// </summary>
    /// <param name="pPlayerIdentity"> A model containing the identity of the player we want to search for. </param>
    /// <returns> Returns the player found or null. </returns>
    public Player SearchPlayerByHisIdentity(Player pPlayerIdentity)
    {
        // Search using the uid first
        Player pResult = m_pDataManager.GetOne<Player>("select * from player where uid=? limit 1", pPlayerIdentity.uid);

        // device_uid is only tried when the uid lookup finds nothing, so a uid match wins even
        // when another row has a matching device_uid.
        if (pResult == null)
        {
            // Search using the device_uid
            pResult = m_pDataManager.GetOne<Player>("select * from player where device_uid=? limit 1", pPlayerIdentity.device_uid);
        }

        return pResult;
    }
	
	/// <summary>
    /// Search for the player using the Id.
    /// </summary>
    /// <param name="iId"> The Id associate with the Player </param>
    /// <returns> Returns the player found or null. </returns>
    public Player SearchPlayerById(long iId)
    {
        // Search using the id.
        Player pResult = m_pDataManager.GetOne<Player>("select * from player where id=? limit 1", iId.ToString());
        return pResult;
    }
		
	/// <summary>
    /// Search for several players.
    /// </summary>
    /// <param name="vId"> A list of the players Ids. </param>
    /// <returns> Returns the players, if the player is not found the item may not exist. </returns>
    public List<Player> SearchPlayersById(params long[] vId)
    {
        // Generate the player ids in the query format.
        string pPlayerIds = string.Join(",", new List<long>(vId).ConvertAll<string>((long i) => { return i.ToString(); }).ToArray());

        // Search using the player ids.
        List<Player> pResult = m_pDataManager.Find<Player>("select * from player where id in (" + pPlayerIds + ")");
        // The ids are spliced into the in list, so vId {3, 7} gives "id in (3,7)". Ids with no row
        // are simply absent, so the result can be shorter than vId. The query has no order by, so
        // the result is not tied to the order of vId.
        return pResult;
    }
	
	#endregion

    #region World

    public List<World> GetAvailableWorlds()
    {
        // Worlds come back sorted by priority, lowest value first.
        List<World> pResult = m_pDataManager.Find<World>("select * from world order by priority asc");

        return pResult;
    }

    #endregion

    #region Mission

    public List<Mission> GetMissionsFromWorld(long iWorldId)
    {
        List<Mission> pResult = m_pDataManager.Find<Mission>("select * from mission where world_id=?", iWorldId.ToString());

        return pResult;
    }

    #endregion


    #region Theme

    public Theme GetTheme(long iThemeId)
    {
        Theme pResult = null;

        // If the id has no row, the fallback query has no filter and no order by, so which theme
        // counts as the default is left to the database.
        pResult = m_pDataManager.GetOne<Theme>("select * from theme where id=? limit 1", iThemeId.ToString());

        // Se não achar o tema, retorna o tema padrão.
        if (pResult == null)
            pResult = m_pDataManager.GetOne<Theme>("select * from theme limit 1");

        return pResult;
    }

    public Theme GetThemeFromMission(long iMissionId)
    {
        Missiontheme pMissionTheme = m_pDataManager.GetOne<Missiontheme>("select * from missiontheme where mission_id=? limit 1", iMissionId.ToString());

        // A mission without a missiontheme row uses the same unfiltered default-theme query as
        // GetTheme. A mission with a link still reaches that default inside GetTheme when its
        // theme_id has no row. Either way, null comes back only when the theme query itself finds
        // nothing.
        Theme pResult = (pMissionTheme != null) ? GetTheme(pMissionTheme.theme_id) : m_pDataManager.GetOne<Theme>("select * from theme limit 1");

        return pResult;
    }

    public List<Theme> GetThemesFromMission(long iMissionId)
    {
        List<Theme> pResult = new List<Theme>();

        List<Missiontheme> pMissionThemeList = m_pDataManager.Find<Missiontheme>("select * from missiontheme where mission_id=?", iMissionId.ToString());

        // Each link goes through GetTheme, so a theme_id with no row becomes the default theme
        // instead of being dropped. The list has one entry per link and can hold the same theme
        // more than once.
        foreach(Missiontheme pMissionTheme in pMissionThemeList)
        {
            Theme pTheme = GetTheme(pMissionTheme.theme_id);
            pResult.Add(pTheme);
        }

        return pResult;
    }

    public long[] GetThemesIdFromMission(long iMissionId)
    {
        List<Missiontheme> pMissionThemeList = m_pDataManager.Find<Missiontheme>("select * from missiontheme where mission_id=?", iMissionId.ToString());
        // The array is sized to the number of links and filled in query order. No GetTheme call is
        // made here, so ids without a theme row are kept as they are.
        long[] pResult = new long[pMissionThemeList.Count];
        int i = 0;

        foreach (Missiontheme pMissionTheme in pMissionThemeList)
        {
            pResult[i] = pMissionTheme.theme_id;
            ++i;
        }

        return pResult;
    }

    public List<Theme> GetThemesFromWorld(long iWorldId)
    {
        List<Theme> pResult = new List<Theme>();

        // Rows of worldtheme are read into the Missiontheme model, and only theme_id is used from
        // each one. Each id is then resolved through GetTheme, with the same default fallback as
        // above.
        List<Missiontheme> pMissionThemeList = m_pDataManager.Find<Missiontheme>("select * from worldtheme where world_id=?", iWorldId.ToString());

        foreach (Missiontheme pMissionTheme in pMissionThemeList)
        {
            Theme pTheme = GetTheme(pMissionTheme.theme_id);
            pResult.Add(pTheme);
        }

        return pResult;
    }

    public List<Theme> GetAvailableThemes()
    {
        List<Theme> pResult = m_pDataManager.Find<Theme>("select * from theme");

        return pResult;
    }
	
	public int GetTotalThemes()
    {
		Dictionary<string, string> pResultDictionary = null;
		
 	    pResultDictionary = m_pDataManager.ExecuteQuery("select count(id) as total from theme", "0");
		
		int iResult = 0;
		
		// A missing dictionary or a missing "total" key leaves the count at 0. int.Parse throws if
		// the stored text is not an integer.
		if( (pResultDictionary != null) && (pResultDictionary.ContainsKey("total") == true) )
		{
			iResult = int.Parse( pResultDictionary["total"] );
		}
		
		return iResult;
    }


    #endregion

    #region Question
    
    public int GetTotalQuestion(long iThemeId, int iDifficult=0)
    {
        Dictionary<string, string> pResultDictionary = null;

        // A difficulty of 0 or below counts every question of the theme; for example, iDifficult 2
        // adds the condition difficult=2.
        if (iDifficult <= 0)
        {
            pResultDictionary = m_pDataManager.ExecuteQuery("select count(id) as total from question where theme_id=?", "2", iThemeId.ToString() );
        }
        else
        {
        
            pResultDictionary = m_pDataManager.ExecuteQuery("select count(id) as total from question where theme_id=? and difficult=?", "2", iThemeId.ToString(), iDifficult.ToString() );
        }

        int iResult = 0;

        if( (pResultDictionary != null) && (pResultDictionary.ContainsKey("total") == true) )
        {
            iResult = int.Parse( pResultDictionary["total"] );
        }

        return iResult;
    }

    public int GetKnowQuestionTotal(long iThemeId = -1)
    {
        Dictionary<string, string> pResultDictionary = null;

        // A theme id of 0 or below (the default is -1) counts known questions across all themes.
        if (iThemeId <= 0)
        {
            pResultDictionary = m_pDataManager.ExecuteQuery("select count(id) as total from knownquestion", "1");
        }
        else
        {
            pResultDictionary = m_pDataManager.ExecuteQuery("select count(id) as total from knownquestion where theme_id=?", "1", iThemeId.ToString() );
        }

        int iResult = 0;

        if( (pResultDictionary != null) && (pResultDictionary.ContainsKey("total") == true) )
        {
            iResult = int.Parse( pResultDictionary["total"] );
        }

        return iResult;
    }

    public List<long> GetKnowQuestionIdList(long iThemeId = -1)
    {
        List<Knownquestion> pKnowQuestionList = null;

        if (iThemeId <= 0)
        {
            // Only question_id is selected, and it is the only field copied into the result.
            pKnowQuestionList = m_pDataManager.Find<Knownquestion>("select question_id from knownquestion");
        }
        else
        {
            pKnowQuestionList = m_pDataManager.Find<Knownquestion>("select question_id from knownquestion where theme_id=?", iThemeId.ToString() );
        }
    
        List<long> pResult = new List<long>();

        foreach (Knownquestion pKnowQuestion in pKnowQuestionList)
        {
            pResult.Add(pKnowQuestion.question_id);
        }

        return pResult;
    }

    public Question GetQuestion(long iId)
    {
        Question pQuestion = m_pDataManager.GetOne<Question>("select * from question where id=?  limit 1", iId.ToString());

        return pQuestion;
    }

    public Question GetThemeQuestion(long iThemeId, int iDifficult, int iLimit=1, bool bIgnoreKnownQuestions=false)
    {
        Question pResult;

        if (bIgnoreKnownQuestions)
        {
            // The theme id is passed through unchanged, so a theme id of 0 or below excludes the
            // known questions of every theme.
            List<long> knownQuestonList = GetKnowQuestionIdList(iThemeId);

            // The random window shrinks by the number of known questions but never drops below 1.
            // For example, iLimit 10 with 4 known gives 6, so the offset is drawn from 0 to 5.
            // With 12 known, the window is 1 and the offset is always 0.
            iLimit = Mathf.Max(1, iLimit - knownQuestonList.Count);

            int iRetLimit = UnityEngine.Random.Range(0, iLimit);
            // The "offset,count" form skips offset rows and takes one; an offset of 3 gives "limit
            // 3,1", which returns the fourth matching row.
            string sRetLimit = iRetLimit.ToString() + ",1";
            // The known ids become the not in list; for example, {5, 9} gives "5,9".
            string sIn = string.Join(",", knownQuestonList.ConvertAll<string>((long i) => { return i.ToString(); }).ToArray());

            // A negative difficulty drops the difficulty filter, while 0 and above match exactly.
            // This differs from GetTotalQuestion, where 0 also means all difficulties.
            if (iDifficult < 0)
                pResult = m_pDataManager.GetOne<Question>("select * from question where theme_id=? and id not in(" + sIn + ") limit " + sRetLimit, iThemeId.ToString() );
            else
                pResult = m_pDataManager.GetOne<Question>("select * from question where theme_id=? and difficult=? and id not in(" + sIn + ") limit " + sRetLimit, iThemeId.ToString(), iDifficult.ToString() );
        }
        else
        {
            // Without the known-question filter, the offset is drawn from 0 to iLimit - 1 over
            // every question of the theme. An offset at or past the number of matching rows gives
            // GetOne nothing to return.
            int iRetLimit = UnityEngine.Random.Range(0, iLimit);
            string sRetLimit = iRetLimit.ToString() + ",1";

            if (iDifficult < 0)
                pResult = m_pDataManager.GetOne<Question>("select * from question where theme_id=? limit " + sRetLimit, iThemeId.ToString() );
            else
                pResult = m_pDataManager.GetOne<Question>("select * from question where theme_id=? and difficult=? limit " + sRetLimit, iThemeId.ToString(), iDifficult.ToString() );
        }

        return pResult;
    }

    public Question GetThemeQuestionIgnoringKnown(long iThemeId, int iDifficult, string sKnownQuestions, string sLimit)
    {
        Question pResult;

        // Both strings are spliced into the SQL text, so they are first reduced to digits, commas,
        // minus signs and spaces. sLimit is meant to take the same "offset,count" form that
        // GetThemeQuestion builds.
        sKnownQuestions = KeepNumericList(sKnownQuestions);
        sLimit = KeepNumericList(sLimit);

        if (iDifficult < 0)
            pResult = m_pDataManager.GetOne<Question>("select * from question where theme_id=? and id not in(" + sKnownQuestions + ") limit " + sLimit, iThemeId.ToString() );
        else
            pResult = m_pDataManager.GetOne<Question>("select * from question where theme_id=? and difficult=? and id not in(" + sKnownQuestions + ") limit " + sLimit, iThemeId.ToString(), iDifficult.ToString() );

        return pResult;
    }

    // Keeps only the characters of a comma separated list of numbers.
    private static string KeepNumericList(string sValue)
    {
        // Null or empty input yields an empty string, which is then spliced into the query as is.
        if (string.IsNullOrEmpty(sValue))
            return string.Empty;

        System.Text.StringBuilder pBuilder = new System.Text.StringBuilder(sValue.Length);

        foreach (char c in sValue)
        {
            // Any other character is silently dropped; for example, "4, 7;x" becomes "4, 7".
            if ((c >= '0' && c <= '9') || c == ',' || c == '-' || c == ' ')
                pBuilder.Append(c);
        }

        return pBuilder.ToString();
    }

    #endregion

    #region Answer

    public List<Answer> GetAnswersFromQuestion(long iQuestionId)
    {
        List<Answer> pResult = m_pDataManager.Find<Answer>("select * from answer where question_id=?", iQuestionId.ToString());

        return pResult;
    }

    #endregion

    #region Inventory

    public List<Inventory> GetInventoryFromPlayer(long iPlayerId)
    {
        List<Inventory> pResult = m_pDataManager.Find<Inventory>("select * from inventory where player_id=?", iPlayerId.ToString());

        return pResult;
    }

    public Inventory GetInventoryBySid(string sId)
    {
        Inventory pResult = m_pDataManager.GetOne<Inventory>("select * from inventory where sid=? limit 1", sId.ToString());

        return pResult;
    }

    #endregion

    #region Achievement

    public List<Achievementsave> GetAchievementFromPlayer(long iPlayerId, bool bOnlyChanged = false)
    {
        List<Achievementsave> pResult = null;

		// Uses the same changed=1 filter as the worldsave and missionsave lists.
		if (bOnlyChanged == true)
        {
		
            // Gets from the data base.
            pResult = m_pDataManager.Find<Achievementsave>("select * from achievementsave where player_id=? and changed=1", iPlayerId.ToString());
			
		}
        else
        {   
            // Gets from the data base.
            pResult = m_pDataManager.Find<Achievementsave>("select * from achievementsave where player_id=?", iPlayerId.ToString());
		
		}

        return pResult;
    }

    #endregion

    #region Sprank (cada linha é um item do pódium de uma mission em um estrelas).

    public List<Sprank> GetMissionRank(long iMissionId)
    {
        // Returns every podium row of the mission, in no particular order since there is no order
        // by.
        List<Sprank> pResult = m_pDataManager.Find<Sprank>("select * from sprank where mission_id=?", iMissionId.ToString());

        return pResult;
    }

    #endregion

    #region Pending Action

    public List<Pendingaction> GetPendingActions(long iPlayerId)
    {
        List<Pendingaction> pResult = m_pDataManager.Find<Pendingaction>("select * from pendingaction where player_id=?", iPlayerId.ToString());

        return pResult;
    }

    public Pendingaction GetPendingActionBySid(string sId)
    {
        // Unlike GetInventoryBySid, the sid is passed through without ToString.
        Pendingaction pResult = m_pDataManager.GetOne<Pendingaction>("select * from pendingaction where sid=? limit 1", sId);

        return pResult;
    }

    #endregion

    #region Friends

    public void ClearFriendsTable()
    {
        // Removes every friends row, for all players, not just one player's friends.
        m_pDataManager.ExecuteQuery("delete from friends", "1");
    }

    public List<Friends> GetFriends(long iPlayerId)
    {
        return m_pDataManager.Find<Friends>("select * from friends where player_id=?", iPlayerId.ToString());
    }

    public List<PlayerData> GetWorldFriends(long iPlayerId, long iWorldId)
    {
        List<PlayerData> pResult = new List<PlayerData>();

        // The implicit join keeps the players listed as friends of iPlayerId whose current_world
        // is iWorldId. Each row is then copied into a PlayerData through FromModel.
        List<Player> pPlayerList = m_pDataManager.Find<Player>("select p.* from player as p, friends as f where f.friend_id=p.id and f.player_id=? and p.current_world=?", iPlayerId.ToString(), iWorldId.ToString());

        foreach(Player pPlayer in pPlayerList)
        {
            PlayerData data = new PlayerData();                
            data.FromModel(pPlayer);
            pResult.Add(data);
        }       

        return pResult;
    }

    public List<PlayerData> GetMissionFriends(long iPlayerId, long iWorldId, long iMissionId = -1)
    {
        List<PlayerData> pResult = new List<PlayerData>();
        List<Player> pPlayerList = null;

        string sQuery = "select p.* from player as p, friends as f where f.friend_id=p.id and f.player_id=? and p.current_world=?";

        // A mission id of 0 or below (the default is -1) leaves out the mission filter, which
        // makes the query match GetWorldFriends. A positive id appends a third placeholder, so the
        // third argument is only passed in this branch.
        if (iMissionId > 0)
        {
            sQuery += " and p.mission_id=?";
            pPlayerList = m_pDataManager.Find<Player>(sQuery, iPlayerId.ToString(), iWorldId.ToString(), iMissionId.ToString());
        }
        else
            pPlayerList = m_pDataManager.Find<Player>(sQuery, iPlayerId.ToString(), iWorldId.ToString());

        foreach(Player pPlayer in pPlayerList)
        {
            PlayerData data = new PlayerData();                
            data.FromModel(pPlayer);
            pResult.Add(data);
        }       

        return pResult;
    }

    #endregion
}
