/*
 * Holds ranking entries from web responses in two lists. The latest batch is drained by callers
 * through the Consume methods. The cache gathers each distinct player id across batches and is
 * kept sorted by rank for windowed reads through GetFromCached. ParseResult turns a response into
 * players and feeds them to AddPlayerData.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Solmevio.Web;
using System;
using Solmevio.JSON;

public class RankingHelper
{
	private List<PlayerData> m_listPlayerData;
	private List<PlayerData> m_listCachedData;
	private int m_iLastFetch;
	
	public RankingHelper()
	{
		m_listPlayerData = new List<PlayerData>();
		m_listCachedData = new List<PlayerData>();
	}
	
	~RankingHelper()
	{
		m_listPlayerData.Clear();
		m_listCachedData.Clear();
	}
	
	public void AddPlayerData(PlayerData[] pData)
	{
		if(pData != null)
		{
			m_listPlayerData.Clear();
			m_listPlayerData.AddRange(pData);
			
			for(int i = 0; i<pData.Length; i++)
			{
				bool bIsInList = false;
				
				// A player whose id is already cached keeps the cached entry; only new ids are
				// added.
				for(int j = 0; j<m_listCachedData.Count; j++)
				{
					if(pData[i].GetId() == m_listCachedData[j].GetId())
					{
						bIsInList = true;
						break;
					}
				}
				
				if(!bIsInList)
				{
					m_listCachedData.Add(pData[i]);
				}
			}
			
			// Sorts by ascending rank, so index 0 holds the lowest rank number.
			m_listCachedData.Sort((PlayerData a, PlayerData b) => a.GetRank().CompareTo(b.GetRank()));
		}
	}
	
	public PlayerData[] GetFromCached(int iOffSet, int iQuant, bool bReversed = false)
	{
		if(iOffSet >= m_listCachedData.Count)
		{
			return null;
		}
		
		// The window is clamped to the cache: offset -3 with 10 requested becomes offset 0 with 7,
		// and offset 15 with 10 requested in a cache of 20 yields 5. An empty window returns null.
		if(iOffSet < 0)
		{
			iQuant += iOffSet;
			iOffSet = 0;
			
			if(iQuant <= 0)
			{
				return null;
			}
		}
		
		if(iOffSet + iQuant > m_listCachedData.Count)
		{
			iQuant = m_listCachedData.Count - iOffSet;
			
			if(iQuant < 0)
			{
				return null;
			}
		}
		
		m_iLastFetch = iOffSet + iQuant;
		List<PlayerData> vData =m_listCachedData.GetRange(iOffSet, iQuant);
		
		if(bReversed){
			vData.Reverse();
		}
		
		return vData.ToArray();
	}
	
	public PlayerData[] ConsumeAllPlayerData(bool bRevese)
	{
		if(bRevese)
		{
			m_listPlayerData.Reverse();
		}
		
		PlayerData[] pData = m_listPlayerData.ToArray();
		m_listPlayerData.Clear();
		
		return pData;
	}
	
	public PlayerData[] ConsumePlayerData(int iQuant, bool bReverse = false)
	{	
		int iMin = Mathf.Min(iQuant, m_listPlayerData.Count);
		List<PlayerData> pData = null;
		
		if(bReverse)
		{
			// Reverse takes from the end: with 10 entries and 4 requested, it removes indexes 6 to
			// 9 and returns them as 9, 8, 7, 6.
			int iMax = Mathf.Max(0, m_listPlayerData.Count - iQuant);
			pData = m_listPlayerData.GetRange(iMax, iMin);
			m_listPlayerData.RemoveRange(iMax, iMin);
			
		}else
		{
			pData = m_listPlayerData.GetRange(0, iMin);
			m_listPlayerData.RemoveRange(0, iMin);
		}
		
		if(pData.Count > 0)
		{	
			if(bReverse){
				pData.Reverse();
			}
			
			return pData.ToArray();
		}
		
		return null;
	}
	
	public void ParseResult(OktWebRequestResponse pResponse)
	{
		List<PlayerData> vData = new List<PlayerData>();
		
		JsonObjectHelper jHelper = GameWebService.GetJsonObjectResponse(pResponse);
		
		try {
			ArrayList pArray = jHelper.ToArray("result");
			
			foreach (Hashtable pTable in pArray)
			{	
				PlayerData pPlayerData = new PlayerData();
				pPlayerData.FromJsonObject (new JsonObjectHelper (pTable));
				vData.Add(pPlayerData);
				
			}
			
			// An empty result leaves the current batch untouched. If parsing throws, the error is
			// logged and nothing from this response is added.
			if(vData.Count > 0)
			{
				AddPlayerData(vData.ToArray());
			}
			
		}
		catch(Exception e)
		{
			Debug.LogError("Error while fetching data:" + e.StackTrace);
		}
	}
	
	public void ClearData()
	{
		// Only the cache is cleared; any unconsumed batch remains.
		m_listCachedData.Clear();
	} 
	
	[System.Diagnostics.Conditional ("DEBUG")]
	private void Log(string sMsg)
	{
	}
}
