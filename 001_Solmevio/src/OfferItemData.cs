/*
 * Holds one offer parsed from an XML node: its id, product name, banner, show limits, timer,
 * triggers, purchasable items and optional requisites. Triggers and item types are each kept
 * twice, as a flag mask for quick tests and as a list of detail objects. Show limits combine a
 * lifetime counter, a per-session counter and a per-day count stored in PlayerPrefs under keys
 * prefixed by the offer id. Timer state moves through SetTime, SetRunning and OnTimeFinish, and
 * OnTimeFinish also asks OffersManager to disable the offer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using Solmevio.Store;
using Solmevio.Utils.Extensions;
using UnityEngine;


public class OfferItemData
{
	protected int m_iId;
	protected string m_sData;
	protected string m_sOfferName;
	protected string m_sBannerUrl;
	protected float m_fFrequency;
	protected float m_fSessionFrequency;
	protected float m_fDailyFrequency;
	protected float m_fTime;
	protected bool m_bShowChancesRibbon;
	protected bool m_bActivated;
	protected bool m_bRunning;
	protected int m_iFrequencyCounter;
	protected int m_iSessionFrequencyCounter;

	protected OffersTypeDef m_eAvailableOffers;
	protected OfferTriggerDefs m_eAvailableTriggers;
	protected List<OfferTriggerDataClass> m_vOfferTriggerItemDataList = new List<OfferTriggerDataClass>();
	protected List<OfferItemDataTypeClass> m_vOfferItemDataList = new List<OfferItemDataTypeClass>();
	protected OfferRequisitesDataClass m_pRequisites;
	/// <summary>
	/// -1 means no start time has been recorded yet; SetRunning overwrites it on each change of
	/// running state.
	/// </summary>
	protected float m_fStartedAt = -1f;

	protected bool m_bRejected = false;

	// Construct structure for Web Offers
	public OfferItemData ( XmlNode pNode )
	{
		LoadXmlData(pNode);
		m_iFrequencyCounter = m_iSessionFrequencyCounter = 0;
	}

	public	int GetId(){ return m_iId; }
	public	string GetData(){ return m_sData; }
	public	string GetName(){ return m_sOfferName; }
	public	string GetBannerURL(){ return m_sBannerUrl; }

	public	float GetFrequency(){ return m_fFrequency;	}
	public	float GetSessionFrequency (){ return m_fSessionFrequency;	}
	public	float GetDailyFrequency (){ return m_fDailyFrequency;	}

	public	float GetTime(){ return m_fTime; }
	public	int GetFrequencyCount (){ return m_iFrequencyCounter;	}

	public	bool ShouldShowChancesRibbon (){ return m_bShowChancesRibbon;	}

	public	void SetTime( float fTime )
	{
		// Zero finishes the offer before the value is stored, and a positive value marks it
		// running. A negative value is only stored.
		if( fTime == 0 )
		{
			OnTimeFinish();
		}
		
		m_fTime = fTime;
		
		if( fTime > 0 )
		{
			SetRunning(true);
		}
	}

	public void SetRunning( bool bRunning)
	{
		// The start time is taken only when the state actually flips, so repeated SetRunning(true)
		// calls keep the first timestamp.
		if( m_bRunning != bRunning )
		{
			m_fStartedAt = Time.realtimeSinceStartup;
		}

		m_bRunning = bRunning;
	}

	public float GetRunningSince()
	{
		return m_fStartedAt;
	}
	
	public	void LoadXmlData( XmlNode pNode )
	{
		// The id, data, image and time attributes are required: a missing one yields null, and
		// reading its Value throws.
		m_iId = pNode.Attributes[ "id" ].Value.ToInt();
		m_sData = pNode.Attributes[ "data" ].Value;
		m_sBannerUrl = pNode.Attributes[ "image" ].Value;

		// Absent frequency attributes default to -1, which each of the three limit checks treats
		// as no limit.
		m_fFrequency = GetFloatAttributeValue(pNode, "offer_frequency");
		m_fSessionFrequency= GetFloatAttributeValue(pNode, "session_frequency");
		m_fDailyFrequency = GetFloatAttributeValue(pNode, "daily_frequency");

		m_bShowChancesRibbon = false;
		if( pNode.Attributes[ "showChancesRibbon" ] != null )
		{
			// Only the exact string "true" turns the ribbon on; any other value, including "True",
			// leaves it off.
			if(pNode.Attributes[ "showChancesRibbon" ].Value == "true")
				m_bShowChancesRibbon = true;
			else
				m_bShowChancesRibbon = false;
		}

		m_fTime = pNode.Attributes[ "time" ].Value.ToFloat();
		
		//LOAD CHILDS
		foreach(XmlNode nodeItem in pNode.ChildNodes )
		{
			// Child nodes other than trigger, item and requisites are ignored, and a second
			// requisites node replaces the first.
			if(nodeItem.Name == "trigger")
			{
				AddOfferTrigger( GetAttributeValue(nodeItem, "name"), GetAttributeValue(nodeItem, "option"), GetAttributeValue(nodeItem, "odds") );
			}
			else if( nodeItem.Name == "item" )
			{
				AddOfferType( GetAttributeValue(nodeItem, "item_type"), GetAttributeValue(nodeItem, "item_data"));
			}
			else if( nodeItem.Name == "requisites" )
			{
				AddRequisites( nodeItem );
			}
			
		}

		Dump();
	}
	
	string GetAttributeValue( XmlNode pNode, string sName )
	{
		if( pNode.Attributes[ sName] != null )
		{
			return pNode.Attributes[ sName ].Value;
		}
		
		return string.Empty;
	}

	float GetFloatAttributeValue( XmlNode pNode, string sName, float fDefault = -1 )
	{
		if( pNode.Attributes[ sName] != null )
		{
			return pNode.Attributes[ sName ].Value.ToFloat(fDefault);
		}
		
		return fDefault;
	}

	protected void AddOfferType( string sOfferType, string sData )
	{
		OffersTypeDef eType = OfferTypeToFlag(sOfferType);
		
		if( eType != OffersTypeDef.None )
		{
			OfferItemDataTypeClass pNewOfferItemT = new OfferItemDataTypeClass( eType, sData );
			
			// The flag is ORed into the mask that ContainsOfferType tests, while the detail object
			// goes to the list that GetItemDataType searches.
			m_eAvailableOffers |= eType;
			m_vOfferItemDataList.Add( pNewOfferItemT );
		}
	}

	protected void AddOfferTrigger( string sOfferType, string sOptions, string sOdds )
	{
		OfferTriggerDefs eType = OfferTriggerTypeToFlag(sOfferType);
		
		// A name that converts to None is dropped, so it neither sets a mask bit nor appears in
		// GetTriggerData.
		if( eType != OfferTriggerDefs.None )
		{
			m_eAvailableTriggers |= eType;
			m_vOfferTriggerItemDataList.Add( new OfferTriggerDataClass(eType, sOptions, sOdds) );
		}
	}

	public	bool IsRejected()
	{
		return m_bRejected ; 
	}

	public bool CanBeBought()
	{
		// Requisites are checked first. With none parsed, only the item entries decide, and an
		// offer with no items passes.
		if( m_pRequisites != null )
		{
			if(false == m_pRequisites.CanShowOffer())
			{
				return false;
			}
		}

		foreach ( OfferItemDataTypeClass pType in m_vOfferItemDataList)
		{
			if(false == pType.CanBeBought() )
			{
				return false;
			}
		}

		return true;
	}

	public	bool ContainsOfferTrigger( OfferTriggerDefs eTriggerType )
	{
		// True when any bit of the queried flags is set in the mask, so a combined flag matches if
		// any one of its parts does.
		return ( m_eAvailableTriggers & eTriggerType ) > 0;
	}

	public void AddRequisites(XmlNode pNewNode )
	{
		m_pRequisites = new OfferRequisitesDataClass( pNewNode );
	}

	public	bool ContainsOfferType( OffersTypeDef eItemType )
	{
		return ( m_eAvailableOffers & eItemType ) > 0;
	}
	
	private void MergeWithServerResponse( Hashtable sJson )
	{
		MergeWithHash ( sJson );
	}
	
	// Check for hash reponses
	public	void MergeWithHash( Hashtable pHash)
	{
		if (pHash != null)
		{
			// The "hc" key must be present: a missing key gives null and ToString throws. "tleft"
			// is optional and goes through SetTime, so a zero value there finishes the offer.
			string sFC = pHash[ "hc"].ToString();
			
			if( pHash[ "tleft"] != null )
			{
				string sTime = pHash[ "tleft"].ToString();
				SetTime( sTime.ToFloat());
			}

			m_iFrequencyCounter = sFC.ToInt();
		}
	}
	
	public	void OnTriggerEnter( OfferTriggerDefs eType )
	{
		m_bActivated = true;
	}
	
	public	bool IsProductAvailable()
	{
		return true;
	}
	
	public	bool IsActivated()
	{
		return m_bActivated; 
	}
	
	public	bool IsRunning()
	{
		return m_bRunning; 
	}

	public	bool IsTimeOffer()
	{
		return GetTime() > 0;
	}

	public	bool IsIapAvailable()
	{
		// The offer's data string is used as the store product name, and an unknown product counts
		// as unavailable.
		OktStoreProduct product = ShopManager.GetInstance().GetProductByName(GetData());
		if(product != null)
		{
			return product.IsEnabled();
		}
		
		return false;
	}
	
	public	void SetEnabled( bool bEnable, bool bTryShow = false )
	{
		m_bActivated = bEnable;
	}

	public OfferTriggerDataClass GetTriggerData( OfferTriggerDefs eType )
	{
		foreach( OfferTriggerDataClass pType in m_vOfferTriggerItemDataList )
		{
			if( pType.m_eType == eType )
			{
				return pType;
			}
		}
		
		return null;
	}
	
	public	OfferItemDataTypeClass GetItemDataType( OffersTypeDef eType )
	{
		foreach( OfferItemDataTypeClass pType in m_vOfferItemDataList )
		{
			if( pType.m_eType == eType )
			{
				return pType;
			}
		}
		
		return null;
	}

	public	void OnTimeFinish()
	{
		m_bActivated = false;
		SetRunning(false);
		OffersManager.GetInstance().DisableOffer( this );
	}

	// Query counter to see if is possible to show offer
	public bool IsAvailableByFrequency()
	{
		bool bResult = _IsAvailableByFrequency();

		// A failed check also clears the activated flag, so IsActivated reports false afterwards.
		if( bResult == false )
		{
			m_bActivated = false;
		}

		return bResult;
	}

	bool _IsAvailableByFrequency()
	{
		// take 1 from session_frequencey value, will have times this offer will be shown per session, by this we mean num of times the offer can be shown per session
		if( m_fSessionFrequency > 0 && m_fSessionFrequency <= 1)
		{
			// A value in (0,1] shows the offer only on sessions divisible by its inverse. For
			// example, 0.25 gives 4, so sessions 0, 4 and 8 pass and session 5 fails. The
			// session-counter check below then blocks after one show, since 1 >= 0.25.
			int iSessionCount = QuizGameSaver.GetSessionCount();
			float iFrequencyPerSess = 1.0f /m_fSessionFrequency;

			if( iSessionCount % iFrequencyPerSess != 0 )
			{
				return false;
			}
		}

		// Lifetime limit: with offer_frequency 3, the third UpdateOfferOpen makes the counter 3,
		// and from then on this check fails.
		if( m_fFrequency > 0 && m_iFrequencyCounter >= m_fFrequency )
		{
			return false;
		}

		// A value above 1 acts as a plain per-session cap; for example, 2 allows two shows per
		// session.
		if( m_fSessionFrequency > 0 && m_iSessionFrequencyCounter >= m_fSessionFrequency)
		{
			return false;
		}

		if( !IsAvailableByDailyFrequency() )
		{
			return false;
		}
		
		return true;
	}

	// Current value of each offer shown per day
	protected int GetDailyOpenCount()
	{
		DateTime now = Today;

		DateTime lastDate = LoadDate( "LastShow" );

		// Both dates come from Today, so its one-day shift cancels out in the difference.
		double diffDays = ( now - lastDate ).TotalDays;

		// A gap of a day or more resets the stored count to zero. The LoadDate default of five
		// days back makes a never-shown offer start at zero.
		if(diffDays >= 1.0f)
		{
			StoreInt("DailyOpenCount", 0 );
			return 0;
		}

		return LoadInt("DailyOpenCount", 0 );
	}

	protected void IncrementDailyOpenCount()
	{
		// Reading through GetDailyOpenCount applies the day reset first, so on a new day the
		// increment starts from zero.
		int iCurrendDaily = GetDailyOpenCount();
		iCurrendDaily++;

		StoreInt("DailyOpenCount", iCurrendDaily );

		//Store Date
		StoreDate( "LastShow", Today );
	}

	protected bool IsAvailableByDailyFrequency()
	{
		// -1 turns the daily limit off. A limit of 0 blocks showing, because the count starts at
		// zero and only increments.
		return ( m_fDailyFrequency == -1 || GetDailyOpenCount() < m_fDailyFrequency );
	}

	public	void UpdateOfferOpen(OfferTriggerDefs eTriggerType)
	{
		// Runs on each counted show and bumps the session counter, the lifetime counter and the
		// stored daily count together.
		m_iSessionFrequencyCounter++;
		m_iFrequencyCounter++;

		IncrementDailyOpenCount();
	}


	// Client Response at server tranfer
	private void OnResponse (int passed, string act, string result, Solmevio.JSON.JsonObjectHelper resultJson)
	{
		// Only a positive passed value merges the "result" table into this offer.
		if (passed > 0)
		{
			MergeWithServerResponse(resultJson.GetHastable("result"));
		}
	}

	protected string GetOfferPrePrefs()
	{
		// Gives each offer its own PlayerPrefs keys: id 7 gives keys such as
		// "OfferItemData_7_DailyOpenCount".
		return "OfferItemData_" + GetId() + "_";
	}

	protected void StoreDate( string sKey,  DateTime pDate)
	{
		OktPlayerPrefs.StoreDate( GetOfferPrePrefs()+sKey, pDate );
	}

	protected DateTime  LoadDate( string sKey )
	{
		return OktPlayerPrefs.LoadDate( GetOfferPrePrefs()+sKey, Today.AddDays(-5) );
	}

	protected void StoreInt( string sKey, int iValue )
	{
		PlayerPrefs.SetInt( GetOfferPrePrefs()+sKey, iValue );
	}

	protected int LoadInt( string sKey , int iDefault = 0)
	{
		return PlayerPrefs.GetInt( GetOfferPrePrefs()+sKey , iDefault );
	}

	/// <summary>
	/// Tomorrow's date at midnight, used both when storing and when comparing show dates.
	/// </summary>
	DateTime Today { get{return DateTime.Today.AddDays(1); } }

	public void Dump()
	{
		string sItems = string.Empty;
		string sTriggers = string.Empty;
		
		foreach(OfferTriggerDataClass pTrigger in m_vOfferTriggerItemDataList )
		{
			sTriggers += pTrigger.Dump();
		}

		foreach(OfferItemDataTypeClass pItem in m_vOfferItemDataList )
		{
			sItems += pItem.Dump();
		}

		string Log = "-------Dump OfferItemData: " + 
		"\n" +
		"m_iId[" + m_iId + "] " +
		"m_sData[" + m_sData + "] " +
		"m_sOffer[" + m_sOfferName + "] " +
		"m_sBannerUrl[" + m_sBannerUrl + "] " +
		"m_fFrequency[" + m_fFrequency + "] " +
		"m_fSessionFrequency[" + m_fSessionFrequency + "] " +

		"m_fTime[" + m_fTime + "] " +
		"m_bRunning[" + m_bRunning + "] " +
		"m_bActivated[" + m_bActivated + "] " +
		"\n" +
		"Items: " + sItems + 
		"\n" +
		"triggers: " + sTriggers + 
		"\n ----------------------------";
	}

	public static OffersTypeDef OfferTypeToFlag( string sOfferType)
	{
		switch( sOfferType )
		{
			case "reward":
				return OffersTypeDef.Reward;
		}
		
		return OffersTypeDef.Reward;
	}

	public static OfferTriggerDefs OfferTriggerTypeToFlag( string sOfferType)
	{
		return UtilityScript.ConvertEnum<OfferTriggerDefs>(sOfferType);
	}
}

public class OfferItemDataTypeClass
{
	public OffersTypeDef m_eType;
	public string[] m_sData;
	
	public  OfferItemDataTypeClass( OffersTypeDef eType, string sData )
	{
		m_eType = eType;
		m_sData = sData.Split(',');
	}
	
	public bool CanBeBought()
	{
		return true;
	}
	
	public bool CheckHeroLevel()
	{
		return false;
	}
	
	public bool CheckWorker()
	{
		return false;
	}
	
	public bool CheckSkin()
	{
		return false;
	}
	
	public bool CheckBoostXP()
	{
		return false;
	}
	
	public string Dump()
	{
		return "type[" + m_eType.ToString() + "] data:" + m_sData.toString() +"; " ;
	}
}
