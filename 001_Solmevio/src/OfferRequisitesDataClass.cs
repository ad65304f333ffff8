/*
 * Parses an offer's requisites XML node into comma-split string ranges and lists, then checks them
 * against player data, session counts, platform and game version. An absent attribute stays null,
 * and each check that reads that attribute treats null as passing. CanShowOffer runs the checks
 * and returns true only when all the ones it combines pass; several of them always pass. Ranges
 * are "min,max" strings in which a negative or missing bound means no limit.
 */
using System;
using System.Xml;
using Solmevio.Utils.Extensions;
using UnityEngine;

public class OfferRequisitesDataClass
{
	string[] MinThorium;
	string[] m_vCoinRange;
	string[] MinCrystal;
	string[] MinWorkers;
	string[] MinShield;
	string[] MinQueenLevel;
	string[] MinMaximusLevel;
	string[] MinBubbleLevel;
	string[] MinTeslaLevel;
	string[] MinGilgaLevel;
	string[] MinSticksLevel;
	string Converted;
	string[] MaxCapacity;
	string[] FreeWorkers;
	string[] ElapsedDay;
	string[] Platform;
	string[] Tag;
	string[] Country;
	string[] AvgSession;
	string[] GVN;
	string[] m_vDailySession;

	public OfferRequisitesDataClass(XmlNode pNewNode )
	{
		m_vCoinRange = GetAttributeArray( pNewNode, "CoinRange");
		// The "level" attribute feeds CheckQueenLevel, which tests PlayerDataManager's level
		// against it as a min,max range.
		MinQueenLevel = GetAttributeArray( pNewNode, "level");
		Converted = GetAttributeValue( pNewNode, "converted");
		ElapsedDay = GetAttributeArray( pNewNode, "elapsedDay");
		Platform = GetAttributeArray( pNewNode, "platform");
		Tag = GetAttributeArray( pNewNode, "tag");
		Country= GetAttributeArray( pNewNode, "country");
		AvgSession = GetAttributeArray( pNewNode, "avgSession");
		GVN = GetAttributeArray( pNewNode, "gvn");
		m_vDailySession = GetAttributeArray( pNewNode, "dailySessions");
	}
 
	static private string[] sDefault = new []{ "-1", "-1", "-1" };

	public bool CanShowOffer()
	{
		bool bHero = CheckHeroLevel();
		bool bQueen = CheckQueenLevel();
		bool bRes = CheckResources();
		bool bWork = CheckWorker();
		bool bCap = CheckMaxResCapacity();
		bool bConv = CheckConverted();
		bool bFreeW = CheckFreeWorkers();
		bool bElapDay = CheckElapsedDay();
		bool bShield = CheckShield();
		bool bPlat = CheckPlatform();
		bool bTag = CheckTag();
		bool bCountry = CheckCountry();
		bool bAvgS = CheckAvgSession();
		bool bGvn = CheckGNV();
		bool bDailySS = CheckDailySession();
	

		bool doShow = bHero && bQueen && bRes && bWork && bCap && bConv && bFreeW && bElapDay && bPlat && bTag && bCountry && bAvgS && bGvn && bDailySS;

		return doShow;
	}
	public bool CheckGNV()
	{
		
		if (GVN == null)
			return true;
		
		return IsInRange(GVN ,(int)Defs.GAME_VERSION_NUMBER);
	}

	public bool CheckDailySession()
	{
		if (m_vDailySession == null)
			return true;

		// For example, dailySessions "2,5" passes while today's session count is between 2 and 5.
		int _sessionCountForToday = QuizGameSaver.GetSessionCountToday();

		if(IsInRange( m_vDailySession ,_sessionCountForToday))
			return true;
		else 
			return false;
	}

	public bool CheckAvgSession()
	{
		return true;
	}

	public bool CheckCountry()
	{
		return true;
	}

	public bool CheckPlatform()
	{
		string sPlatform = QuizUtility.GetPlatform();


		// An absent or empty platform list passes; otherwise the current platform string must
		// equal one entry exactly.
		return ContainsInKeyArray( Platform, sPlatform);
	}

	public bool CheckTag()
	{
		return true;
	}

	public bool CheckElapsedDay()
	{
		if (ElapsedDay == null)
			return true;

		if( PlayerDataManager.GetData() != null)
		{
			// Account age is floored to whole days, so 2.9 days counts as 2 for elapsedDay ranges.
			int _diff = (int)Math.Floor(PlayerDataManager.GetData().GetAccountAge().TotalDays );
			
			return IsInRange(ElapsedDay, _diff);
		}
		// Without player data this check passes rather than failing.
		return true;
	}

	public bool CheckConverted()
	{
		return true;
	}

	public bool CheckShield()
	{
		return true;
	}

	public bool CheckFreeWorkers()
	{
		return true;
	}

	public bool CheckResources()
	{
		// The coin count is read before any null test, and CanShowOffer always calls this check,
		// so player data must exist whenever requisites are evaluated.
		int coins =  PlayerDataManager.GetData().GetCoin();
		if( m_vCoinRange != null )
		{
			if( false == IsInRange( m_vCoinRange, coins ) )
			{
				return false;
			}
		}
		return true;
	}

	public bool CheckMaxResCapacity()
	{
		return true;
	}

	public bool CheckWorker()
	{
		return true;
	}

	public bool CheckQueenLevel()
	{

		if( MinQueenLevel == null )
			return true;

		int iLevel = PlayerDataManager.GetData().GetLevel();
		return IsInRange( MinQueenLevel, iLevel );
	}

	public bool CheckHeroLevel()
	{
		return true;
	}

	private	string[] StringToIndArray( string sValue )
	{
		return sValue.Split(',');
	}

	string GetAttributeValue( XmlNode pNode, string sName )
	{
		if( pNode.Attributes[ sName] != null )
		{
			return pNode.Attributes[ sName ].Value;
		}
		
		return string.Empty;
	}
	
	string[] GetAttributeArray( XmlNode pNode, string sName )
	{
		if( pNode.Attributes[ sName] != null )
		{
			return pNode.Attributes[ sName ].Value.Split(',');
		}
		
		return null;
	}

	public static bool IsInRange(int[] iRange, int iValue)
	{
		// A missing or negative bound is open: {10,-1} accepts 10 and above, {} accepts
		// everything, and {10,50} accepts 30 but not 51.
		int min = ( iRange.Length < 1 ) ? -1 : iRange[0];
		int max = ( iRange.Length < 2 ) ? -1 : iRange[1];
		
		return ((min < 0 || iValue >= min) && ( max < 0 || iValue <= max));
	}

	public static bool IsInRange(string[] sRange, int iValue)
	{
		// The strings are turned into a two-item int array first, so "5" alone means at least 5,
		// with no upper limit.
		int[] range = { ( sRange.Length < 1 ) ? -1 : sRange[0].ToInt(), ( sRange.Length < 2 ) ? -1 : sRange[1].ToInt() };
		return IsInRange(range, iValue);
	}

	public static bool IsInRange(string[] sRange, float fValue)
	{
		float[] range = { ( sRange.Length < 1 ) ? -1 : sRange[0].ToFloat(), ( sRange.Length < 2 ) ? -1 : sRange[1].ToFloat() };
		
		float min = ( range.Length < 1 ) ? -1 : range[0];
		float max = ( range.Length < 2 ) ? -1 : range[1];
		
		return ((min < 0 || fValue >= min) && ( max < 0 || fValue <= max));
	}
	
	public static bool IsInRange(int iMinRange, int iMaxRange, int iValue)
	{
		int[] range = { iMinRange, iMaxRange };
		
		return IsInRange( range, iValue );
	}

	public static bool ContainsInKeyArray( string[] vArray, string sKey)
	{
		// A null or empty list places no restriction, so any key passes.
		if( vArray == null || vArray.Length <= 0 )
			return true;
		
		for ( int iCount = 0; iCount < vArray.Length ; iCount++)
		{
			if(sKey == vArray[iCount])
				return true;
		}
		
		return false;
	}
	
	public static bool ContainsInKeysArray( string[] vArray, string[] sKey)
	{
		// Both null passes, and null keys with a list fails. Otherwise any key found in the list
		// passes, a null list accepts any key, and an empty key array fails.
		if(sKey == null && vArray == null)
			return true;
		
		if( sKey == null && vArray != null)
			return false;
		
		for ( int iCount = 0; iCount < sKey.Length ; iCount++)
		{
			if( ContainsInKeyArray( vArray, sKey[iCount] ) )
			{
				return true;
			}
			
		}
		
		return false;
	}
}
