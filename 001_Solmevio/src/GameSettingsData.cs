using Solmevio.Patterns;
using Solmevio.JSON;
using Solmevio.Security;
using System;

/// <summary>
/// GameSettingsData contains the settings at which the game will behave.
/// </summary>
public class GameSettingsData : BaseSettingsData
{
	#region Singleton

	public GameSettingsData ()
	{
	}

	#endregion

	/// <summary>
	/// A value for the player's subscription tier takes priority; an empty or missing one falls
	/// back to the server defaults file. The tier lookup is skipped until player data is loaded.
	/// </summary>
	protected override string GetKeyValue(string sKey)
	{
		string sValue = null;
		if (PlayerDataManager.GetInstance().IsLoaded())
		{
			PLAYER_SUBSCRIPTION eSub = PlayerDataManager.GetData().GetSubscription();
			sValue = GameDataReaderUtility.GetPlayerDefsValue(eSub, sKey);
		}
		if (string.IsNullOrEmpty(sValue))
		{
			sValue = GameDataReaderUtility.GetDefsValue(GameDataDownloader.FILES.ServerDefs, sKey);
		}
		return sValue;
	}
	
	#region Methods

	public int GetSessionLenght()
	{
		return GetInt("SessionLenght", (int)Defs.SESSION_LENGHT);
	}

	public float GetRestartTime()
	{
		return GetFloat("RestartTime", 60.0f);
	}

	/// <summary>
	/// Gets the energy cooldown.
	/// </summary>
	/// <returns>The energy cooldown in seconds.</returns>
	public int GetEnergyCooldown()
	{
		return GetInt("EnergyCooldown", (int)Defs.ENERGY_COOLDOWN);
	}

	public int GetMaxEnergyAllowed()
	{
		return GetInt("MaxEnergyAllowed", (int)Defs.MAX_ENERGY);
	}

	public int GetWeeklyVipRewardCoin()
	{
		return GetInt("WeeklyVipRewardCoin", 10000);
	}

	public int GetWeeklyVipRewardInterval()
	{
		// 604800 seconds is 7 days.
		return GetInt("WeeklyVipRewardInterval", 604800);
	}

	/// <summary>
	/// Gets the energy consume mode.
	/// </summary>
	/// <returns>The energy consume mode.</returns>
	public ENERGY_CONSUME_MODE GetEnergyConsumeMode()
	{
		string sMode = GetString("EnergyConsumeType", ENERGY_CONSUME_MODE.Always.ToString());
		// Enum.Parse throws on a name the enum does not define, and the match is case-sensitive.
		ENERGY_CONSUME_MODE eMode = (ENERGY_CONSUME_MODE) Enum.Parse(typeof(ENERGY_CONSUME_MODE), sMode);
		
		return eMode;
	}

	public float GetPlayerVipTrialDuration()
	{
		// 604800 seconds is 7 days.
		return GetFloat("PlayerVipTrialDuration", 604800.0f);
	}

	public int GetPlayerStartCoin()
	{
		return GetInt("PlayerStartCoin", 500);
	}

	public float GetQuestionPrepareDuration()
	{
		return GetFloat("QuestionPrepareDuration", 5.0f);
	}

	public float GetQuestionAnswerDuration()
	{
		return GetFloat("QuestionAnswerDuration", 15.0f);
	}

	public float GetQuestionScoreDurationOffsetMax()
	{
		return GetFloat("QuestionScoreDurationOffsetMax", 1.0f);
	}

	public float GetQuestionScoreDurationOffsetMin()
	{
		return GetFloat("QuestionScoreDurationOffsetMin", 1.0f);
	}

	public float GetQuestionScoreCorrectMax()
	{
		return GetFloat("QuestionScoreCorrectMax", 100.0f);
	}

	public float GetQuestionScoreCorrectMin()
	{
		return GetFloat("QuestionScoreCorrectMin", 20.0f);
	}

	public int[] GetQuestionScoreRank()
	{
		// Default of five entries; the positions are read by code elsewhere.
		return GetIntArray("QuestionScoreRank", new int[] { 0, 0, 1, 2, 3 });
	}

	public float GetPowerupBonusTime()
	{
		return GetFloat("PowerupBonusTime", 10.0f);
	}

	public float GetPowerupTipDuration()
	{
		return GetFloat("PowerupTipDuration", 10.0f);
	}

	public int GetPowerupEliminateAmount()
	{
		return GetInt("PowerupEliminateAmount", 2);
	}

	public int GetPowerupCost(POWER_UP ePowerUp)
	{
		// The key is built per power-up, for example "PowerupCost" plus the enum name; 50 when not
		// set.
		return GetInt("PowerupCost" + ePowerUp.ToString(), 50);
	}

	public POWER_UP_LIMIT_TYPE GetPowerupLimitType(POWER_UP ePowerUp)
	{
		// An empty or unknown value falls back to the Question limit type.
		return UtilityScript.ConvertEnum<POWER_UP_LIMIT_TYPE>(GetString("PowerupLimit" + ePowerUp.ToString(), string.Empty), POWER_UP_LIMIT_TYPE.Question);
	}

	public int GetPowerupLimitAmount(POWER_UP ePowerUp)
	{
		return GetInt("PowerupLimitAmount" + ePowerUp.ToString(), 1);
	}
	
	public int GetExperienceStarMultiplier()
	{
		return GetInt("ExperienceStarMultiplier", 100);
	}

	public int GetFriendsRefreshTime()
	{
		return GetInt("FriendsRefreshTime", 7);
	}

	public int GetMultiplayerNewThemePrice()
	{
		return GetInt("MultiplayerNewThemePrice", 10);
	}

	public int GetMultiplayerPlayPrice()
	{
		return GetInt("MultiplayerPlayPrice", 10);
	}

	public int GetMaxKnownQuestionAllowed()
	{
		return GetInt("MaxKnownQuestionAllowed", 1000);
	}

	/// <summary>
	/// The default is -1 when the server does not set a value.
	/// </summary>
	public float GetNotificationUpdateInterval()
	{
		return GetFloat("NotificationUpdateInterval", -1.0f);
	}

	public float GetGiftCooldown()
	{
		return GetFloat("GiftCooldown", 3600.0f);
	}

	public bool IsLocalCacheEnabled()
	{
		// Only exactly 1 enables it; any other number disables it.
		return (GetInt("LocalCacheEnabled", 0) == 1);
	}

	/// <summary>
	/// Gets the resolution data.
	/// </summary>
	/// <returns>The resolution data.</returns>
	public ResolutionData[] GetResolutionData()
	{
		// Each pair is read as a ResolutionData entry by the JSON helper.
		string sJSONData = GetString("ResolutionQualityRange", "[ [2, 2048], [1, 1024], [0, 0] ]");

		// Return an array of ResolutionData.
		ResolutionData[] vResolutionDatas = JsonObjectHelper.ParseJsonArray<ResolutionData>(sJSONData);
		return vResolutionDatas;
	}

	public bool IsSubscriptionExpireDateMandatory()
	{
		return (GetInt("SubscriptionExpireDateMandatory", 0) == 1);
	}

	/// <summary>
	/// Gets the quiz bundles base URL.
	/// </summary>
	/// <returns>The quiz bundles base URL.</returns>
	public string GetBundlesBaseURL()
	{
		return GetString("QuizBundlesBaseURL", string.Empty);
	}
	
	public string GetStoreUrl()
	{
		// The server stores a JSON object with single quotes, keyed by Unity platform name, for
		// example {'Android':'...'}.
		string sStoreUrl = GetString("StoreUrl", string.Empty);
		
		// Replace the invalid apostrophes with valid json quotes
		sStoreUrl = sStoreUrl.Replace('\'', '"');
		
		JsonObjectHelper pJsonHelper = new JsonObjectHelper(sStoreUrl);
		if (pJsonHelper.IsInitialized())
		{
			// The lookup key is the current RuntimePlatform name.
			return pJsonHelper.GetString(UnityEngine.Application.platform.ToString());
		}
		else
		{
			return string.Empty;
		}
	}

	/// <summary>
	/// Determines whether this client log is enabled.
	/// </summary>
	/// <returns><c>true</c> if this client log is enabled; otherwise, <c>false</c>.</returns>
	public bool IsClientLogEnabled()
	{
		int iEnabled = GetInt("ClientLogEnabled", 0);
		return (iEnabled == 1);
	}

	/// <summary>
	/// Gets the buy subscription mode.
	/// </summary>
	/// <returns>The buy subscription mode.</returns>
	public SHOP_ITEM_CURRENCY GetBuySubscriptionMode()
	{
		string sMode = GetString("BuySubscriptionMode", SHOP_ITEM_CURRENCY.IAP.ToString());
		SHOP_ITEM_CURRENCY eMode = (SHOP_ITEM_CURRENCY) Enum.Parse(typeof(SHOP_ITEM_CURRENCY), sMode);
		
		return eMode;
	}
	
	/// <summary>
	/// Determines whether this instance is request encode enabled.
	/// </summary>
	/// <returns><c>true</c> if is request encode enabled; otherwise, <c>false</c>.</returns>
	public bool IsRequestEncodeEnabled()
	{
		int iEnabled = GetInt("EncodeStatus", 0);
		return (iEnabled == 1);
	}
	
	/// <summary>
	/// Gets the min size of the encode.
	/// </summary>
	/// <returns>The min encode size.</returns>
	public int GetMinEncodeSize()
	{
		return GetInt("MinEncodeSize", 30);
	}
	
	/// <summary>
	/// Determines whether this instance is vip world the specified iWorldId.
	/// </summary>
	/// <returns><c>true</c> if this instance is vip world the specified iWorldId; otherwise, <c>false</c>.</returns>
	/// <param name="iWorldId">World identifier.</param>
	public bool IsVipWorld(long iWorldId)
	{
		bool bIsVip = false;
		
		string sVipData = GetString("VipWorlds", string.Empty);
		
		string[] sVipArray = sVipData.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
		foreach (string sVip in sVipArray)
		{
			string[] sSubVipArray = sVip.Split('-');
			
			if (sSubVipArray.Length > 1 && iWorldId >= long.Parse(sSubVipArray[0]) && iWorldId <= long.Parse(sSubVipArray[1]))
			{
				bIsVip = true;
				break;
			}

			// For a range token this compares only against its lower bound, which the range check
			// already covers.
			if (iWorldId == long.Parse(sSubVipArray[0]))
			{
				bIsVip = true;
				break;
			}
		}
		
		return bIsVip;
	}
	
	/// <summary>
	/// Gets the world unlock mode.
	/// </summary>
	/// <returns>The world unlock mode.</returns>
	public WORLD_UNLOCK_MODE GetWorldUnlockMode()
	{
		string sMode = GetString("WorldUnlockMode", WORLD_UNLOCK_MODE.SUBSCRIPTION.ToString());
		WORLD_UNLOCK_MODE eMode = (WORLD_UNLOCK_MODE) Enum.Parse(typeof(WORLD_UNLOCK_MODE), sMode);
		
		return eMode;
	}

	public string GetQuestionImageBasePath()
	{
		string sImageBasePath = GetString("ImageBasePath", string.Empty);
		
		return sImageBasePath;
	}
	
	/// <summary>
	/// Gets the FB link.
	/// </summary>
	/// <returns>The FB link.</returns>
	public string GetFBAppLink()
	{
		string sFBAppLink = GetString("FBAppLink", "https://fb.me/YOUR_APP_LINK_ID");
		
		return sFBAppLink;
	}

	public string GetFlagsUrl()
	{
		return GetString("FlagsUrl", string.Empty);
	}

	public bool IsPushNotificationsEnabled()
	{
		return GetBool("EnablePushNotifications", false);
	}
	
	public float GetEasyModeEliminateAfter()
	{
		return GetFloat("EasyModeEliminateAfter", 5.0f);
	}
	
	public int GetRateMeRequirement()
	{
		return GetInt("RateMeRequirement", 9999);
	}
	
	public int GetRateMeCooldown()
	{
		// 86400 seconds is one day.
		return GetInt("RateMeCooldown", 86400);
	}
	
	public string GetMoreGamesSegment()
	{
		return GetString("MoreGamesSegment", string.Empty);
	}
	
	public int GetMoreGamesCooldown()
	{
		return GetInt("MoreGamesCooldown", 0);
	}
	
	public string GetMoreGamesUrl()
	{
		string sMoreGamesUrl = GetString("MoreGamesUrl", string.Empty);
		
		return sMoreGamesUrl;
	}
	#endregion
}
