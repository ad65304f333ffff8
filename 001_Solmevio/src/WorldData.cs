using UnityEngine;
using System;
using System.Collections.Generic;
using System.Diagnostics;

/// <summary>
/// WORLD DATA CONTAINER
/// Contains World information and a list of Missions
/// Used for Score calculations, world validation, info
/// </summary>
[DebuggerDisplay("{DebuggerDisplay}")]
////////////////////////////////////////
public class WorldData
{
////////////////////////////////////////

	World				m_pWorld;
    List<MissionData>	m_lMissions;
	List<PlayerData>	m_lFriends;
	/// <summary>
	/// -1 means no star value has been stored yet and keeps the world locked.
	/// </summary>
	int					m_iStars = -1;
	bool				m_bLoaded = false;
	int					m_iIndex;
	
	////////////////////////////////////////
	// Constructor
	public WorldData(World pWorld, int iIndex, List<MissionData> lMissions = null, int iStars = -1)
	////////////////////////////////////////
	{
		//Instance-wide
		m_pWorld	= pWorld;
		m_iIndex	= iIndex;
		m_lMissions	= lMissions;
		m_iStars	= iStars;
	}
	
	////////////////////////////////////////
	// World Data is loaded
	public bool IsLoaded()
	////////////////////////////////////////
	{
		return m_bLoaded;
	}
	
	////////////////////////////////////////
	// Reset world data
	public void Clear()
	////////////////////////////////////////
	{
		m_bLoaded = false;
	}
	
	////////////////////////////////////////
	// Store all mission info inside this world
	public void SetMissions(List<MissionData> lMissions)
	////////////////////////////////////////
	{
		// Only this call sets the loaded flag. Clear resets the flag but keeps the list.
		m_lMissions	= lMissions;
		m_bLoaded = true;
	}
	
	////////////////////////////////////////
	// Return the id of this world
	public long GetWorldId()
	////////////////////////////////////////
	{
		return m_pWorld.id;
	}
	
	////////////////////////////////////////
	// Store the amount of stars collected in this world
	public void SetStars(int iValue)
	////////////////////////////////////////
	{
		m_iStars = iValue;
	}
	
	////////////////////////////////////////
	// Return amount of star collected in this world
	public int GetStars()
	////////////////////////////////////////
	{
		return m_iStars;
	}
	////////////////////////////////////////
	// Return amount of gold stars collected in this world
	public int GetStarsGold()
	////////////////////////////////////////
	{
		int iStarsGold = 0;
		if (m_lMissions != null)
		{
			for(int iMission = 0; iMission < m_lMissions.Count; iMission++)
			{
				MissionData pMissionData = m_lMissions[iMission];
				// Null entries are skipped and do not count as gold stars.
				if( pMissionData != null)
				{
					if( pMissionData.IsStarGold() == true )
						++iStarsGold;
				}
			}
		}

		return iStarsGold;
	}
	
	////////////////////////////////////////
	// Return reference to list
	public List<MissionData> GetMissions()
	////////////////////////////////////////
	{
		return m_lMissions;
	}

	////////////////////////////////////////
	// Store reference to the list of players who played here
	public void SetFriends(List<PlayerData> lFriends)
	////////////////////////////////////////
	{
		m_lFriends = lFriends;
	}
	
	////////////////////////////////////////
	// Return a fixed array of friends
	// Pass 0 to get all players stored
	// Pass > 0 to get a max number of players
	public PlayerData[] GetFriendList(int iMax=0)
	////////////////////////////////////////
	{
		// We have friends, return fixed array
		if(m_lFriends != null)
		{
			if(iMax > 0)
				iMax = Mathf.Min(iMax, m_lFriends.Count);
			else
				iMax = m_lFriends.Count;

			// The array length is the smaller of iMax and the friend count. For example, iMax 3
			// with 5 friends gives the first 3; iMax 0 gives all 5.
			PlayerData[] pPlayerData = new PlayerData[iMax];
			for(int i=0; i < pPlayerData.Length; ++i)
			{
				if (pPlayerData[i] == null)
				{
					pPlayerData[i] = m_lFriends[i];
				}
			}

			return pPlayerData;
		}
		// We haven't stored friends, but lets return something to make it feel real
		else if (UnityEngine.Random.value > 0.3f)
		{
			PlayerData[] pPlayerData = new PlayerData[UnityEngine.Random.Range(1, 6)];
			for(int i=0; i < pPlayerData.Length; ++i)
			{ 
				pPlayerData[i] = new PlayerData();
				pPlayerData[i].SetFake(-1);
			}
			return pPlayerData;
		}

		// Nobody!
		return null;
	}

	////////////////////////////////////////
	// World is unlocked
	// Stars are not negative or world is the first one
	public bool IsUnlocked()
	////////////////////////////////////////
	{
		bool bUnlocked = false;
		
		// Unlock rule: any star count of 0 or more unlocks the world, and index 0 is always
		// unlocked. The default of -1 keeps later worlds locked until stars are stored.
		if( m_iStars >= 0 || m_iIndex == 0) 
            bUnlocked = true;

		return bUnlocked;	
	}

	////////////////////////////////////////
	// World is accessible (unlocked)
	public bool IsAccessible()
	////////////////////////////////////////
	{
		bool bAccessible = false;

		if(IsUnlocked()) bAccessible = true;

		return bAccessible;	
	}
		
	////////////////////////////////////////
	// World is vip to unlock
	public bool IsVipRequired()
	////////////////////////////////////////
	{
		return false;
	}

	////////////////////////////////////////
	// World is comming soon
	public bool IsComingSoon()
	////////////////////////////////////////
	{
        // A difficulty of 0 or less marks the world as not yet playable.
        if(GetDifficult() <= 0)
            return true;
        else
		    return false;
	}
	
	//World is special
	public bool IsSpecial()
	{
		return (m_pWorld.special == 1);
	}
	////////////////////////////////////////
	// Return world difficult
	public int GetDifficult()
	////////////////////////////////////////
	{
		return m_pWorld.difficult;
	}
	
	////////////////////////////////////////
	// Return index for this world
	public int GetIndex()
	////////////////////////////////////////
	{
		return m_iIndex;
	}
	
	////////////////////////////////////////
	// Print Log trace
	public void Dump()
	////////////////////////////////////////
	{
		UnityEngine.Debug.Log(
			"Lokakit Name: " + m_pWorld.namelok + 
			" Lok Desc: " + m_pWorld.descriptionlok + 
			" Difficult: " + m_pWorld.difficult + 
			" Unlocked: " + IsUnlocked() + 
			" MissionCount: " + m_lMissions.Count);
	}
	
	
	////////////////////////////////////////
	// Functions on list of missions
	// Return mission total amount
	public int GetMissionTotal()
	////////////////////////////////////////
	{
		if(m_lMissions != null) return m_lMissions.Count;
				
		return 0;
	}
	
	////////////////////////////////////////
	// Return number of missions unlocked in this world
	public int GetUnlockedAmount()
	////////////////////////////////////////
	{
		int iTotal = 0;
		if(m_lMissions != null)
		{
			for(int i=0; i<m_lMissions.Count; i++)
			{
				if(m_lMissions[i].GetStars() > 0)
					iTotal++;
			}
		}	
		else
		{
			iTotal = 0;	
		}
		return iTotal;	
	}
	
	////////////////////////////////////////
	// Return true if the player unlocked the whole world
	public bool IsCompleted()
	////////////////////////////////////////
	{
		int iUnlockedAmount = GetUnlockedAmount();
		int iMissionTotal = GetMissionTotal();
		
		// "Unlocked" here means the mission has more than 0 stars. A world with no missions, or a
		// null list, counts as completed because 0 >= 0.
		if(iUnlockedAmount >= iMissionTotal) 
			return true;
		else 
			return false;
	}
	
	////////////////////////////////////////
	// Return reference to next mission data
	public MissionData GetNextMission(MissionData pCurrentMission)
	////////////////////////////////////////
	{
		if(pCurrentMission == null)
			return null;
		
		// Look for position of current mission
		int iPosition = m_lMissions.FindIndex(item => item.GetMissionId() == pCurrentMission.GetMissionId());
		
		if(iPosition == -1)
			return null;
		
		// The last mission in the list has no successor, so null is returned.
		if(iPosition >= m_lMissions.Count-1) // No next mission!
			return null;
		
		return m_lMissions[iPosition+1];
	}
	
	////////////////////////////////////////
	// FOR TESTING PURPOSES ONLY
	// Used to complete almost all the world
	public void _testCompleteAlmostAll()
	////////////////////////////////////////
	{
		if(m_lMissions != null)
		{
			// The loop stops one short of the end, so the last mission keeps its state.
			for(int i=0; i<m_lMissions.Count-1; i++)
			{
				m_lMissions[i].SetStars(3);
				m_lMissions[i].SetScore(500);
			}
		}
	}
	
	////////////////////////////////////////
	// FOR TESTING PURPOSES ONLY
	// Used to complete the whole world	
	public void _testCompleteAll()
	////////////////////////////////////////
	{
		if(m_lMissions != null)
		{
			for(int i=0; i<m_lMissions.Count; i++)
			{
				// Missions that already have stars keep their stars and score.
				if(m_lMissions[i].GetStars() == 0)
				{
					m_lMissions[i].SetStars(3);
					m_lMissions[i].SetScore(500);
				}
			}
		}		
	}

		//Debugger format
	public string DebuggerDisplay{
		get{
			return string.Format ("World: {0}", m_iIndex);
		}
	}
}
