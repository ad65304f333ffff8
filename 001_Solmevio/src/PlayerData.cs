/*
 * Holds one player's profile, wallet, energy, VIP and trial state, and converts it to and from a
 * Player model, a JSON object helper and Facebook user data. Data enters through the constructors,
 * FromModel, FromJsonObject or FromFBUserData, and leaves through ToModel, which ToJson reuses
 * before encoding with MiniJSON. Times are kept as DateTime tick counts in long fields, several
 * wrapped in obscured types that convert implicitly to and from plain numbers. Energy timers read
 * their cooldown and maximum from GameManager settings and PlayerDataManager, and InitDefs must
 * run before trial time is queried because it caches the trial duration. The name shown for a
 * record depends on whether it is the local player, the Facebook login state and a short Facebook
 * id that marks guests.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Solmevio.Localization;
using Solmevio.Persistency;
using Solmevio.Social.Facebook;
using Solmevio.Utils.Extensions;
using Solmevio.Patterns;
using Solmevio.JSON;
using Solmevio.Services;
using Solmevio.GameSettings;

using CodeStage.AntiCheat.ObscuredTypes;

[System.Diagnostics.DebuggerDisplay("Name = {m_sName}, Id = {m_iId}")]
public class PlayerData
	: IJsonObject
	, IModelObject
	, INamedObject
{
    #region Local Variables
    /// <summary>
    /// Starts at -1 in both constructors; FromJsonObject also passes -1 as the default when reading
    /// the id.
    /// </summary>
    private long m_iId;
	/// <summary>
	/// Set only through SetIsPlayer; GetName treats true as the local player's own record.
	/// </summary>
	private bool m_bIsPlayer;
	private bool m_bLoaded;
	/// <summary>
	/// IsSynched counts only the value 1, so the 0 written by SetBackdoor and the -1 default in
	/// FromJsonObject both read as not synched.
	/// </summary>
	private int	m_iSynched;
	private string m_sName;
	private string m_sTitle;
	private string m_sDeviceId;
	private string	m_sUid;
	private string m_sDeviceModel;
	private string m_sDeviceOS;
	private string m_sInstallVersion;
	private string m_sFacebookId;
	private string m_sImageUrl;
	private FBUserData m_pFacebookData;
	private long m_iCurrentWorld;
	private long m_iCurrentMission;
    private string m_sJson;
    private string m_skiwiId;

	private PlayerStatsData				m_pPlayerStats;

	private ObscuredInt	m_iEnergy;
	private ObscuredLong m_iLastLogin;
	private ObscuredLong m_iLastLogout;
	private ObscuredLong m_iFirstLogin;

	/// <summary>
	/// Lazy cache filled by GetName for guest records; every path that assigns m_sName resets it to
	/// null so the label is rebuilt from the new name.
	/// </summary>
	protected string m_sGuestName;
	/// <summary>
	/// Trial state in ticks: 0 means never started, ActiveTrial sets 1, AddTrialTimespan grows it,
	/// EndTrial sets -1; only positive values count as an active trial.
	/// </summary>
	protected ObscuredLong m_iTrialTimespan; 
	protected ObscuredBool m_bIsVip;
	protected ObscuredLong m_iLatestRefill;
	protected ObscuredLong m_iLatestReward;

	private ObscuredInt m_iCoin;
	private int	m_iLevel;
	private int	m_iScore;
	private int m_iRank;
	/// <summary>
	/// Written only by SetFakePhoto, which copies the chosen URL here and into m_sImageUrl.
	/// </summary>
	public  string _temporary_sUrl;
	protected int m_iExperience;
	protected TutorialData m_pTutorialData;
	private	ObscuredLong m_iLastDailyQuestion;
	private int m_iRepCountryId;
	private int m_iLastSeasonPlacement;
	private string m_sSeasonReward;
    #endregion
    #region Cached Variables
	/// <summary>
	/// Trial length in seconds, cached by InitDefs; while it stays 0, GetRemainingTimeTrial returns
	/// 0 for every trial.
	/// </summary>
	protected float m_fDefsVipTrialDuration;
	/// <summary>
	/// DateTime ticks of the subscription end; 0 means no date, which GetSubscriptionExpireDate
	/// maps to the default DateTime.
	/// </summary>
	private ObscuredLong m_iSubscriptionExpiration;
    #endregion
    #region Constructors

	/// <summary>
	/// Sets defaults, then fills from the model if one is given; m_pPlayerStats must be created
	/// before FromModel runs, since FromModel loads into the existing stats object instead of
	/// creating one.
	/// </summary>
	public PlayerData(IOktModel pModel = null)
	{
        m_iEnergy = 0;
        m_iLastLogin = 0;
        m_iLastLogout = 0;
        m_sName = string.Empty;
		m_sGuestName = null;
        m_sDeviceId = string.Empty;
        m_iId = -1;
		m_bIsPlayer = false;
		m_pPlayerStats = new PlayerStatsData();



		m_bLoaded = false;
        m_iLevel = 1;
        m_iExperience = 0;
        m_iSubscriptionExpiration = 0;
		m_iLastDailyQuestion = 0;

		m_iRepCountryId = 0;
		m_iLastSeasonPlacement = 0;
		
		if (pModel != null)
		{
			FromModel (pModel);
		}
	}

	/// <summary>
	/// Same defaults as the model constructor, then FromFBUserData copies name, picture and
	/// Facebook id and marks the record loaded.
	/// </summary>
	public PlayerData(FBUserData pData)
	{
		m_iEnergy = 0;
		m_iLastLogin = 0;
		m_iLastLogout = 0;
		m_sName = string.Empty;
		m_sGuestName = null;
		m_sDeviceId = string.Empty;
		m_iId = -1;
		m_bIsPlayer = false;
		m_pPlayerStats = new PlayerStatsData();
		
		
		
		m_bLoaded = false;
		m_iLevel = 1;
		m_iExperience = 0;
		m_iSubscriptionExpiration = 0;
		m_iLastDailyQuestion = 0;

		m_iRepCountryId = 0;
		m_iLastSeasonPlacement = 0;

		if (pData != null)
		{
			FromFBUserData (pData);
		}
	}
	#endregion

	#region Defs
	/// <summary>
	/// Leaves the cached trial duration untouched when no settings are available yet, so it can be
	/// called again later.
	/// </summary>
	public void InitDefs()
	{
		GameSettingsData pSettings = GameManager.GetSettings ();
		if (pSettings == null)
			return;

		m_fDefsVipTrialDuration = GameManager.GetSettings().GetPlayerVipTrialDuration();
	}
	#endregion
	
	#region Data Accessors
	public long GetId()
	{
		return m_iId;
	}

	public string GetFacebookId()
	{
		return m_sFacebookId;
	}

	/// <summary>
	/// The int argument is widened to the long id field.
	/// </summary>
	public void SetId(int iValue)
	{
        m_iId = iValue;
    }

    /// <summary>
    /// Reads the stored "player_id" preference and, only when it differs from iId, switches the
    /// device uid to "bd" both in preferences and in memory, takes the new id and clears the
    /// synched flag.
    /// </summary>
    public void SetBackdoor(long iId)
    {
        long iCurrentBackdoorId = 0;
        if (PlayerPrefs.HasKey("player_id"))
        {
            // long.Parse throws a FormatException if the stored preference is not a number.
            iCurrentBackdoorId = long.Parse(PlayerPrefs.GetString("player_id"));
        }


        if (iCurrentBackdoorId != iId)
        {
            PlayerPrefs.SetString("device_uid", "bd");
            m_sDeviceId = "bd";
            m_iId = iId;
            SetSynched(0); // Mark as changed
        }
    }

	public string GetDeviceUid()
	{
		return m_sDeviceId;
	}

	public void SetSynched(int iSync)
	{
		m_iSynched = iSync;
	}
	
	public bool IsSynched()
	{
		return (m_iSynched == 1);
	}

	public bool IsLoaded()
	{
		return m_bLoaded;
	}
	public void Unload()
	{
		m_bLoaded = false;
	}

	public void SetTitle(string sTitle)
	{
		m_sTitle = sTitle;
	}

	public string GetTitle()
	{
		return m_sTitle;
	}

    public PlayerStatsData PlayerStats
    {
		get { return m_pPlayerStats; }
    }
	#endregion
	
	#region Persistency Variables
    public string Json
    {
        get { return m_sJson; }
        set { m_sJson = value; }
    }

	/// <summary>
	/// Assigning a name drops the cached guest label so GetName recomputes it.
	/// </summary>
	public string Name
	{
		get { return m_sName; }
		set
		{
			m_sName = value; 
			m_sGuestName = null;
		}
	}

	public int Energy
	{
		get { return m_iEnergy; }
		set { m_iEnergy = value; }
	}
	
	public long LastLogin
	{
		get { return m_iLastLogin; }
		set { m_iLastLogin = value; }
	}

	public long LastLogout
	{
		get { return m_iLastLogout; }
		set { m_iLastLogout = value; }
	}

	public long LastReward
	{
		get { return 0; }
		set { }
	}

	public long NextReward
	{
		get { return 0; }
		set { }
	}

	public long LastDailyQuestion
	{
		get { return m_iLastDailyQuestion; }
		set { m_iLastDailyQuestion = value; }
	}

	public int RepresentingCountryId
	{
		get { return m_iRepCountryId; }
		set { m_iRepCountryId = value; }
	}

	public	int LastSeasonPlacement
	{
		get { return m_iLastSeasonPlacement; }
		set	{ m_iLastSeasonPlacement = value; }
	}

	public string SeasonReward
	{
		get { return m_sSeasonReward; }
		set { m_sSeasonReward = value; }
	}
	#endregion

	#region Energy and Coin Accessors
	public void SetEnergy(int iEnergy)
	{
		m_iEnergy = iEnergy;
	}

	public void SetCoin(int iCoin)
	{
		m_iCoin = iCoin;
	}

	/// <summary>
	/// Equal amounts pass: with 100 coins, HasCoin(100) is true and HasCoin(101) is false.
	/// </summary>
	public bool HasCoin(int iCoin)
	{
		return (m_iCoin >= iCoin);
	}

	/// <summary>
	/// Picks the display name in order: for the local player (flag set or same player as
	/// PlayerDataManager.Data) a localized guest label when Facebook exists but is not logged in;
	/// for other records the guest label when the Facebook id is 2 characters or shorter; otherwise
	/// the stored name.
	/// </summary>
	public string GetName ()
	{
		string sName = null;

		if (m_bIsPlayer)
		{
			// Its me
			if (OktDirect.Facebook != null && OktDirect.Facebook.IsLogged() == false)
			{
				sName = Lokaki.GetText("label_guest_users_for_account");
			}
		}
		else if (IsSamePlayer(PlayerDataManager.Data))
		{
			// Its me, from another record
			if (OktDirect.Facebook != null && OktDirect.Facebook.IsLogged() == false)
			{
				sName = Lokaki.GetText("label_guest_users_for_account");
			}
		}
		else
		{
			// Guest or someone else
			// Check if guest, all facebook ids are numerics with 18 characters,
			// more or less. If we set the facebook like to 1 or something else
			// we will show the guest name
			bool bIsGuest = false;
			// A null Facebook id never counts as guest; an id such as "1" does.
			if((m_sFacebookId != null) && (m_sFacebookId.Length <= 2))
				bIsGuest = true;
			if(bIsGuest)
			{
				if(m_sGuestName == null)
				{
					// The integer found in the stored name, when nonzero, replaces the <ID>
					// placeholder in the localized label after ThousandFormat; a zero result keeps
					// the raw name as the label.
					int iId = QuizUtility.GetIntegerInString (m_sName);
					if (iId != 0)
					{
						m_sGuestName = Lokaki.GetText("label_guest_users").Replace("<ID>", UtilityScript.ThousandFormat (iId, false) );
					}
					else
					{
						// Actually this may never happen
						m_sGuestName = m_sName;
					}
				}
				
				sName = m_sGuestName;
			}
		}

		// Every branch that found no label falls back to the stored name, including a logged-in
		// local player.
		if (sName == null)
			sName = m_sName;

		return sName;
	}

	public int GetEnergy()
	{
		return m_iEnergy;
	}

	public int GetCoin()
	{
		return m_iCoin;
	}
	#endregion

	#region Level / Score Logic accessors
	public int GetLevel()
	{
		return m_iLevel;
	}

	public void SetLevel(int iLevel)
	{
		m_iLevel = iLevel;
	}

	public void SetExperience(int iExperience)
	{
		m_iExperience = iExperience;
	}
	
	public int GetExperience()
    {
        return m_iExperience;
    }

    public TutorialData GetTutorialData()
    {
        return m_pTutorialData;
    }

    #endregion

    #region Score Accessors
    public void SetScore(int iScore)
	{
		// Negative scores are clamped, so SetScore(-5) stores 0.
		m_iScore = Mathf.Max (0, iScore);
	}
	
	public int GetScore()
	{
		return m_iScore;
	}
    #endregion

    #region World / Mission Accessors
	public void SetCurrentMission(long iValue)
	{
		m_iCurrentMission = iValue;
	}

	public long GetCurrentMission()
	{
		return m_iCurrentMission;
	}

	public void SetCurrentWorld(long iValue)
	{
		m_iCurrentWorld = iValue;
	}

	public long GetCurrentWorld()
	{
		return m_iCurrentWorld;
	}

	public string GetImageUrl()
	{
		return m_sImageUrl;
	}
	#endregion

	#region Rank Accessors
	public int GetRank()
	{
		return m_iRank;
	}

	public void SetRank(int iRank)
	{
		m_iRank = iRank;
	}
    #endregion

    #region Image Accessors
    public Texture2D GetImage()
	{
        return null;
	}
    #endregion

    #region Date accessors

	/// <summary>
	/// A missing or non-positive refill time, such as the -1 default from FromJsonObject, is
	/// replaced by the current UTC time and stored, so this getter can change state.
	/// </summary>
	public System.DateTime GetLatestRefillDate()
	{
		long iTicks = GetLatestRefill();
		if (iTicks <= 0)
		{
			// Better set date to now
			System.DateTime pDateTime = System.DateTime.UtcNow;
			SetLatestRefill (pDateTime);

			return pDateTime;
		}

		return new System.DateTime (iTicks);
	}

	public long GetLatestRefill()
	{
		return m_iLatestRefill;
	}

	public void SetLatestRefill(long iDate)
	{
		m_iLatestRefill = iDate;
	}

	public void SetLatestRefill(System.DateTime stDate)
	{
		m_iLatestRefill = stDate.ToUniversalTime().Ticks;
	}

	/// <summary>
	/// Ticks of 0 give DateTime.MinValue; negative ticks make the DateTime constructor throw
	/// ArgumentOutOfRangeException, and no guard exists here.
	/// </summary>
	public System.DateTime GetLatestRewardDate()
	{
		long iTicks = GetLatestReward();
		return new System.DateTime (iTicks);
	}
	
	public long GetLatestReward()
	{
		return m_iLatestReward;
	}
	
	public void SetLatestReward(long iDate)
	{
		m_iLatestReward = iDate;
	}
	
	public void SetLatestReward(System.DateTime stDate)
	{
		SetLatestReward (stDate.ToUniversalTime().Ticks);
	}

	public System.DateTime GetLastDailyQuestionDate()
	{
		return new System.DateTime (m_iLastDailyQuestion);
	}

    #endregion

    #region FB Accessors
    /// <summary>
    /// Keeps the given object and copies its url, name and fbId into the fields, then fires the
    /// player-data-reloaded trigger; a null pData throws before anything is assigned.
    /// </summary>
    public void SetFacebookData(FBUserData pData)
    {
		m_pFacebookData = pData;
        m_sImageUrl = pData.url;
        m_sName = pData.name;
        m_sFacebookId = pData.fbId;
        m_sGuestName = null;

		SingletonClass<TriggerManager>.GetInstance().TriggerOnPlayerDataReloaded(false);
    }

    public FBUserData GetFacebookData()
    {
        return m_pFacebookData;
    }
    #endregion

    #region VIP Accessors

    /// <summary>
    /// Stores pDate.Ticks as given; unlike SetLatestRefill, no UTC conversion is applied.
    /// </summary>
    public void SetSubscriptionExpireDate(System.DateTime pDate)
    {
		m_iSubscriptionExpiration = pDate.Ticks;
    }

	public void SetSubscriptionExpireDate(string sDate)
	{
		// DateTime.Parse uses the current culture and throws FormatException for text it cannot
		// read.
		System.DateTime pDate = System.DateTime.Parse (sDate);
		m_iSubscriptionExpiration = pDate.Ticks;
	}
	
	public void SetSubscriptionExpireDate(long iDate)
	{
		m_iSubscriptionExpiration = iDate;
	}

	public long GetSubscriptionExpireTime()
	{
		return m_iSubscriptionExpiration;
	}

	public System.DateTime GetSubscriptionExpireDate()
    {
		// Zero or negative ticks return the default DateTime instead of reaching the DateTime
		// constructor.
		if (m_iSubscriptionExpiration > 0)
		{
			return new System.DateTime(m_iSubscriptionExpiration);
		}
		return new System.DateTime();
    }

    public void SetVIP(bool bIsVip)
    {
        m_bIsVip = bIsVip;
    }

    public bool IsVIP()
    {
		return m_bIsVip;
    }

    /// <summary>
    /// With no expiry stored, the expiry date is DateTime.MinValue, so the current UTC time is
    /// later and the result is true.
    /// </summary>
    public bool IsVIPExpired()
    {
        bool bRet = false;

        System.DateTime pExpire = GetSubscriptionExpireDate();
        System.DateTime pDateNow = System.DateTime.UtcNow;
        if (pDateNow > pExpire)
        {
            bRet = true;
        }

        return bRet;
    }
    #endregion

    #region Energy and Coin Accessors
    public bool HasEnergy()
    {
        if (GetEnergy() > 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// The maximum comes from PlayerDataManager at call time, so a changed maximum changes the
    /// answer without touching this record.
    /// </summary>
    public bool IsEnergyFull()
    {
        if (GetEnergy() >= PlayerDataManager.GetMaxEnergy())
        {
            return true;
        }
        return false;
    }

	/// <summary>
	/// Seconds left until the next single energy point: with a 300 s cooldown and a refill 120 s
	/// ago, 300 - 120 = 180; once the cooldown has passed, the result is clamped to 0.
	/// </summary>
	public float GetRemainingTimeEnergyFill()
	{
		// Calculate reference
		System.DateTime pDateTimeNow = System.DateTime.UtcNow;
		System.DateTime pDateTimeRef = GetLatestRefillDate ();
		System.TimeSpan stTimespan = (pDateTimeNow - pDateTimeRef);

		float fCooldownRemaining = (float) stTimespan.TotalSeconds;
		return Mathf.Max (0, GameManager.GetSettings().GetEnergyCooldown() - fCooldownRemaining);
	}

	// Returns the time remaining when the energy bar is fully filled
	public float GetRemainingTimeEnergyFillFull()
	{
		int iEnergyMax = PlayerDataManager.GetMaxEnergy ();
		int iEnergyCurrent = GetEnergy ();

		float fRemainingTime;
		if (iEnergyCurrent >= iEnergyMax)
		{
			// Already full, return 0
			fRemainingTime = 0;
		}
		else
		{
			// Remaining time for the actual energy
			fRemainingTime = GetRemainingTimeEnergyFill();

			// Add the remaining time of the other missing points
			int iMissing = Mathf.Max(0, iEnergyMax - (GetEnergy () + 1));
			float fCooldown = GameManager.GetSettings().GetEnergyCooldown();
			
			// Add remaining 
			fRemainingTime += (iMissing * fCooldown);
		}

		// Return
		return fRemainingTime;
	}

    #endregion

	#region VIP
	#region Play Time Accessors
	/// <summary>
	/// Only trial players accumulate time; for VIP and normal subscriptions the ticks are
	/// discarded.
	/// </summary>
	public void AddPlayTime(long iTick)
	{
		// Update subscription
		PLAYER_SUBSCRIPTION iSubscription = GetSubscription ();

		// No player time for VIP
		if (iSubscription == PLAYER_SUBSCRIPTION.Trial)
		{
			// Increment trial subscription, this is not playtime!!
			AddTrialTimespan (iTick);
		}
	}
	#endregion

	#region Trial Subscription

	/// <summary>
	/// Starts a trial only from the never-started state 0, setting 1 so GetSubscription reports
	/// Trial at once; any other state returns false and is left as is.
	/// </summary>
	public bool ActiveTrial()
	{
		if (m_iTrialTimespan == 0)
		{ 
			m_iTrialTimespan = 1;
			return true;
		}

		return false;
	}

	/// <summary>
	/// Any started or ended trial becomes -1, which blocks both Trial status and MayTryTrial; a
	/// never-started trial stays 0 and returns false.
	/// </summary>
	public bool EndTrial()
	{
		if (m_iTrialTimespan != 0)
		{
			m_iTrialTimespan = -1;
			return true;
		}
		
		return false;
	}

	public long GetTrialTimespan()
	{
		return m_iTrialTimespan;
	}

	/// <summary>
	/// Zero and negative ticks are ignored, so elapsed time can only grow the counter.
	/// </summary>
	public void AddTrialTimespan(long iTick)
	{
		// Increment Trial Subscription
        if (iTick > 0)
        {
            m_iTrialTimespan += iTick;
        }
	}

	#endregion
	
	#region Subscription Accessors
	/// <summary>
	/// VIP wins over an active trial; the ended state -1 and the unstarted state 0 both give
	/// Normal.
	/// </summary>
	public PLAYER_SUBSCRIPTION GetSubscription()
	{
		if (m_bIsVip)
			return PLAYER_SUBSCRIPTION.Vip;

		// Test Trial
		if (m_iTrialTimespan > 0)
			return PLAYER_SUBSCRIPTION.Trial;

		return PLAYER_SUBSCRIPTION.Normal;
	}
	#endregion
	
	#region Trial Timespan

	/// <summary>
	/// Remaining ticks are the configured duration minus accumulated ticks: with a 3600 s duration
	/// (36,000,000,000 ticks) and 10,000,000,001 accumulated, 25,999,999,999 ticks remain; at or
	/// past the duration the result is 0.
	/// </summary>
	public long GetRemainingTimeTrial()
	{
		// Subscription based
		if (m_iTrialTimespan > 0)
		{
			// Calculate remaining timespan
			TimeSpan stTimeSpan = TimeSpan.FromSeconds(m_fDefsVipTrialDuration);
			if (m_iTrialTimespan < stTimeSpan.Ticks)
			{
				return (stTimeSpan.Ticks - m_iTrialTimespan);
			}
			else
				return 0;
		}

		// No subscription
		return 0;
	}

	/// <summary>
	/// Only a non-VIP player whose trial state is exactly 0 may start a trial.
	/// </summary>
	public bool MayTryTrial()
	{
		// May try trial if:
		// 1) Never had Trial Activation.
		//	  We test if the user already had trial by checking if trial timestamp is not 0
		// 2) Player is not Vip
		//
		// We will not assume player may not try the trial if trial had expired
		// Sometimes we cannot control when data is updated, which means we may
		// wasted gold for wrongly set data value

		// Test if is Vip, player subscription has higher priority than trial
		if (m_bIsVip)
		{
			return false;
		}

		// Trial had been activated, for example -1 or 1
		if (m_iTrialTimespan > 0 || m_iTrialTimespan < 0)
		{
			return false;
		}

		// All condition met
		return true;
	}
	
	#endregion
	#endregion
	#region From / To Json
	/// <summary>
	/// Does nothing when the helper is not initialized; otherwise overwrites fields with -1 as the
	/// default for absent numeric keys. Fields such as the latest reward, VIP flag, world, mission
	/// and tutorial data are not read here and keep their values.
	/// </summary>
	public void FromJsonObject(JsonObjectHelper pJson)
	{
		if (pJson.IsInitialized())
		{
			m_iId = pJson.GetInt("id", -1);
			
			m_iScore = pJson.GetInt ("score", -1);
			m_iCoin = pJson.GetInt ("coin", -1);
			m_iLevel = pJson.GetInt ("level", -1);
			m_iLastLogin = pJson.GetLong ("last_login", -1);
			m_iLastLogout = pJson.GetLong ("last_logout", -1);
			m_iLatestRefill = pJson.GetLong ("last_refill", -1);
			m_iRank = pJson.GetInt ("rank", -1);
			m_iSynched = pJson.GetInt ("synched", -1);
			m_iTrialTimespan = pJson.GetLong ("trialtimespan", -1);
			m_iEnergy = pJson.GetInt ("energy", -1);

			m_sImageUrl = pJson.GetString ("image_url");
			m_sName = pJson.GetString ("name");
			m_sGuestName = null;
			
			m_sDeviceId = pJson.GetString ("device_uid");
			m_sUid= pJson.GetString ("uid");
			m_sTitle = pJson.GetString ("title");

			// A new Facebook object is created on every load and only its fbId is filled;
			// m_sFacebookId holds the same id.
			m_pFacebookData = new FBUserData();
			m_pFacebookData.fbId = pJson.GetString ("fb_id");
			m_sFacebookId = m_pFacebookData.fbId;

			// Stats are rebuilt from scratch, so earlier stats on this record are discarded.
			m_pPlayerStats = new PlayerStatsData();
			m_pPlayerStats.FromJson( pJson.GetString ("stats_json"));

			m_iLastDailyQuestion = pJson.GetLong ("last_daily_question", -1);

			m_iRepCountryId = pJson.GetInt ("rep_country_id", -1);

			m_iLastSeasonPlacement = pJson.GetInt ("last_season_placement", -1);
			m_sSeasonReward = pJson.GetString ("season_reward");
		}
	}
	
	public void FromJson(string sJson)
	{
		// Create a helper
		JsonObjectHelper pJson = new JsonObjectHelper (sJson);
		
		// Process it
		FromJsonObject (pJson);
	}
	
	/// <summary>
	/// Builds a fresh Player model with ToModel, so the JSON carries the same device, version and
	/// language values that ToModel fills in from the running app.
	/// </summary>
	public string ToJson()
	{
		// Create a model
		Player pPlayer = new Player ();
		ToModel(pPlayer);
		
		// Dump to hashtable
		Dictionary<string, string> pDictionary = pPlayer.ToDictonary();

        // The flag key is always written, as "1" or "0", depending on the build check.
        if (QuizUtility.IsBemobiBuild())
        {
            pDictionary["Cyvoria"] = "1";
        }
        else
        {
            pDictionary["Cyvoria"] = "0";
        }
		
		// To JSon
		string sJson = global::Solmevio.JSON.MiniJSON.JsonEncode(pDictionary.ToHashtable());
		
		return sJson;
	}
	#endregion

	/// <summary>
	/// An index outside the name table picks a random one; the same index selects the name and the
	/// picture URL.
	/// </summary>
	public void SetFake(int iRandom = -1)
    {
        #region Fake names and images

        // The name table has 17 entries and the URL table 18, so any name index is also a valid
        // URL index and the last URL is never chosen here.
        string[] aNames = new string[17]
        {            
            "Paulo Ribeiro", 
            "Marcos Teixeira",
            "Rafael Souza",
            "Kenji Tanaka",
            "Gustavo Rocha",
            "Renato Yamada",
			"Felipe Moraes",
			"Tiago Barros",
			"Daniel Sato",
			"Ricardo Nunes",
			"Sergio Ito",
			"Caio Pereira",
			"Mariana",
			"Victor Campos",
			"Oliver Hayes",
			"Henrik Sousa",
			"Mateus Ramos"
        };

		string[] aUrl = new string[18]{
			"http://avatars.example/profile_01.jpg",
			"http://avatars.example/profile_02.jpg",
			"http://avatars.example/profile_03.jpg",
			"http://avatars.example/profile_04.jpg",
			"http://avatars.example/profile_05.jpg",
			"http://avatars.example/profile_06.jpg",
			"http://avatars.example/profile_07.jpg",
			"http://avatars.example/profile_08.jpg",
			"http://avatars.example/profile_09.jpg",
			"http://avatars.example/profile_10.jpg",
			"http://avatars.example/profile_11.jpg",
			"http://avatars.example/profile_12.jpg",
			"http://webui.social.playphone.com/images/user_undef.png",
			"http://webui.social.playphone.com/images/user_undef.png",
			"http://webui.social.playphone.com/images/user_undef.png",
			"http://webui.social.playphone.com/images/user_undef.png",
			"http://webui.social.playphone.com/images/user_undef.png",
			"http://webui.social.playphone.com/images/user_undef.png",
		};

        // Random?
        if (iRandom < 0 || iRandom >= aNames.Length)
        {
            iRandom = UnityEngine.Random.Range(0, aNames.Length);
        }

		// Unity's integer Random.Range excludes its upper bound: ids run 0 to int.MaxValue - 1,
		// levels 1 to 49, scores 20 to 599 and ranks 50 to 1499.
		m_iId = UnityEngine.Random.Range(0, int.MaxValue);
		m_sName = aNames [iRandom];
		m_sGuestName = null;
        m_iLevel = UnityEngine.Random.Range (1, 50);
        m_iScore = UnityEngine.Random.Range (20, 600);
		m_iRank = UnityEngine.Random.Range (50, 1500);
		m_sImageUrl = aUrl [iRandom];
        #endregion
    }

	public void SetFakePhoto(int iRandom = -1, bool bForce = false)
	{
		// A null URL is not equal to string.Empty, so it also returns early unless bForce is set.
		if (m_sImageUrl != string.Empty && !bForce)
		{
			return;
		}
		
		string[] aUrl = new string[18]{
			"http://avatars.example/profile_01.jpg",
			"http://avatars.example/profile_02.jpg",
			"http://avatars.example/profile_03.jpg",
			"http://avatars.example/profile_04.jpg",
			"http://avatars.example/profile_05.jpg",
			"http://avatars.example/profile_06.jpg",
			"http://avatars.example/profile_07.jpg",
			"http://avatars.example/profile_08.jpg",
			"http://avatars.example/profile_09.jpg",
			"http://avatars.example/profile_10.jpg",
			"http://avatars.example/profile_11.jpg",
			"http://avatars.example/profile_12.jpg",
			"http://webui.social.playphone.com/images/user_undef.png",
			"http://webui.social.playphone.com/images/user_undef.png",
			"http://webui.social.playphone.com/images/user_undef.png",
			"http://webui.social.playphone.com/images/user_undef.png",
			"http://webui.social.playphone.com/images/user_undef.png",
			"http://webui.social.playphone.com/images/user_undef.png",
		};
		
		// Random?
		if (iRandom < 0 || iRandom >= aUrl.Length)
		{
			// Unlike SetFake, the random range here spans all 18 URLs.
			iRandom = UnityEngine.Random.Range(0, aUrl.Length);
		}

		_temporary_sUrl = aUrl [iRandom];
		
		m_sImageUrl = _temporary_sUrl;
	}

	public void SetIsPlayer(bool bIsPlayer)
	{
		m_bIsPlayer = bIsPlayer;
	}

	#region IModelObject
	public void FromModel(IOktModel pModel)
	{
		// The cast throws InvalidCastException for any model that is not a Player.
		Player pPlayer = (Player) pModel;
		
		m_iId = pPlayer.id;
		m_sName = pPlayer.name;
		m_sGuestName = null;
		m_sTitle = pPlayer.title;
		
		m_sDeviceId = pPlayer.device_uid;
		m_sUid = pPlayer.uid;

		m_pPlayerStats.FromJson (pPlayer.stats_json);
		m_iSynched = pPlayer.synched;
		
		
		m_iCoin = pPlayer.coins;
		m_iEnergy = pPlayer.energy;
		m_iCurrentWorld = pPlayer.current_world;
		m_iCurrentMission = pPlayer.current_mission;
		m_iLevel = pPlayer.level;
        m_sJson = pPlayer.json;
        m_iExperience = pPlayer.xp;
		m_sInstallVersion = pPlayer.install_version;

		// Tutorial data
		m_pTutorialData = new TutorialData();
		m_pTutorialData.FromJson (pPlayer.tuto_json);

        // Update image url
        m_sImageUrl = pPlayer.image_url;

		// Latest refill date
		long iRefillDate;
		// An unparsable refill value keeps the previous refill time.
		if (Int64.TryParse (pPlayer.last_refill, out iRefillDate))
		{
			m_iLatestRefill = iRefillDate;
		}
		
		// Update VIP
		if (pPlayer.vip > 0)
		{
			m_bIsVip = true;
		}
		else
		{
			m_bIsVip = false;
		}

		// Last login time
		iRefillDate = 0;
		if (Int64.TryParse (pPlayer.last_login, out iRefillDate))
		{
			m_iLastLogout = iRefillDate;
		}
		else
		{
            // Some info may not loaded, to retain, do not modify
        }

		// First login time, equals to now if none
		if (Int64.TryParse (pPlayer.first_login, out iRefillDate))
		{
			m_iFirstLogin = iRefillDate;
		}
		else
		{
			m_iFirstLogin = System.DateTime.UtcNow.Ticks;
		}

        // Update trial timespan
        m_iTrialTimespan = pPlayer.trialtimespan;

		m_bLoaded = true;

		// Update latest reward date
		iRefillDate = 0;
		// An unparsable reward value resets the latest reward to 0 instead of keeping the old one.
		if (Int64.TryParse (pPlayer.last_reward, out iRefillDate))
		{
			m_iLatestReward = iRefillDate;
		}
		else
		{
			m_iLatestReward = 0;
		}

        // The existing Facebook object is reused, so its other fields survive and only fbId is
        // refreshed.
        if (m_pFacebookData == null)
			m_pFacebookData = new FBUserData();
		m_sFacebookId = pPlayer.fb_id;
		m_pFacebookData.fbId = pPlayer.fb_id;

		// Update last daily question date
		if (Int64.TryParse (pPlayer.last_daily_question, out iRefillDate))
		{
			m_iLastDailyQuestion = iRefillDate;
		}
		else
		{
			// Some info may not loaded, to retain, do not modify
		}

		// Extra data
		m_iRepCountryId = pPlayer.rep_country_id;

		m_iLastSeasonPlacement = pPlayer.last_season_placement;
		m_sSeasonReward = pPlayer.season_reward;
	}
	
	/// <summary>
	/// Fills the given Player from this record; the cast throws InvalidCastException for any other
	/// model type.
	/// </summary>
	public void ToModel(IOktModel pModel)
	{
		Player pPlayer = (Player) pModel;
		
		pPlayer.id = m_iId;
		pPlayer.name = m_sName;
		pPlayer.title = m_sTitle;
		
		// Device
		pPlayer.uid = m_sUid; 
		// Device uid, model and OS come from SystemInfo at call time, not from the stored device
		// fields.
		pPlayer.device_uid = SystemInfo.deviceUniqueIdentifier;
		pPlayer.device_model = SystemInfo.deviceModel;
		pPlayer.device_os = SystemInfo.operatingSystem;
		pPlayer.current_version = string.Format("{0}.{1}", Defs.GAME_VERSION_NUMBER, (string)Defs.VERSION_NAME);
		pPlayer.language = Lokaki.GetCurrentLanguage().ToString();

		pPlayer.stats_json = m_pPlayerStats.ToJson ();
		pPlayer.synched = m_iSynched;

		// Times are written as decimal tick strings, the form FromModel parses back with
		// Int64.TryParse.
		pPlayer.last_refill = GetLatestRefill().ToString();
		pPlayer.last_reward = GetLatestReward ().ToString ();
		pPlayer.first_login = m_iFirstLogin.ToString();

		pPlayer.level = m_iLevel;
        pPlayer.xp = m_iExperience;

        pPlayer.image_url = m_sImageUrl;

		// Facebook
		pPlayer.fb_id = m_sFacebookId;

        // Json
        pPlayer.json = m_sJson;

        // Segment
        pPlayer.segment = GameWebService.GetInstance().GetSegment();

        //Platform
        pPlayer.platform = Application.platform.ToString();

        // Tutorial data
        if (m_pTutorialData != null)
        {
            pPlayer.tuto_json = m_pTutorialData.ToJson();
        }
        else
        {
            pPlayer.tuto_json = string.Empty;
        }

		if (string.IsNullOrEmpty(m_sImageUrl))
		{
			pPlayer.image_url = m_sImageUrl;
		}

		// Coin
		pPlayer.coins = GetCoin();
		pPlayer.energy = GetEnergy();

		pPlayer.current_mission = m_iCurrentMission;
		pPlayer.current_world = m_iCurrentWorld;
		pPlayer.last_login = m_iLastLogin.ToString();
		pPlayer.last_logout = m_iLastLogout.ToString();
		pPlayer.trialtimespan = m_iTrialTimespan;


		pPlayer.install_version = m_sInstallVersion;

		pPlayer.vip = m_bIsVip ? 1 : 0;

		pPlayer.last_daily_question = m_iLastDailyQuestion.ToString();

		pPlayer.rep_country_id = m_iRepCountryId;

		pPlayer.last_season_placement = m_iLastSeasonPlacement;
		pPlayer.season_reward = m_sSeasonReward;
	}

	/// <summary>
	/// Marks the record loaded without touching id, coins or other game fields, which keep their
	/// constructor defaults or earlier values.
	/// </summary>
	public void FromFBUserData (FBUserData pData)
	{
		m_sName = pData.name;
		m_sGuestName = null;
		m_sImageUrl = pData.url;
		m_bLoaded = true;

		if (m_pFacebookData == null)
			m_pFacebookData = new FBUserData();
		m_sFacebookId = pData.fbId;
		m_pFacebookData.fbId = pData.fbId;
	}
	#endregion

	#region INamedObject

	/// <summary>
	/// Checks if is same player.
	/// </summary>
    /// <returns>Returns True if pAnotherPlayer is same as this</returns>
    public bool IsSamePlayer(PlayerData pAnotherPlayer)
    {
		bool bSame = false;

        // Facebook ids decide when both sides have a non-empty one; otherwise the numeric ids are
        // compared, so two unassigned records with id -1 count as the same player.
        if(pAnotherPlayer == null)
        {
			bSame = false;
        }
        else if(GetFacebookData() != null && pAnotherPlayer.GetFacebookData() != null && !String.IsNullOrEmpty(GetFacebookData().fbId) && !String.IsNullOrEmpty(pAnotherPlayer.GetFacebookData().fbId) )
        {
			bSame = (GetFacebookData().fbId == pAnotherPlayer.GetFacebookData().fbId);
        }
        else
        {
			bSame = (pAnotherPlayer.GetId() == GetId());
		}
		
		return bSame;
    }

    public System.TimeSpan GetAccountAge()
    {
        // A first login of 0 makes the age run from DateTime.MinValue.
        System.DateTime pDateTimeFirst = new System.DateTime(m_iFirstLogin);
        System.DateTime pDateTimeNow = System.DateTime.UtcNow;
        System.TimeSpan pTimespan = pDateTimeNow - pDateTimeFirst;
        return pTimespan;
    }
    #endregion
}
