/*
 * Legacy event dispatcher that fans each game event out to several subscribers. Each public
 * Trigger method packs its arguments into an object array and passes them, with an EVENT value, to
 * OnEvent. OnEvent uses reflection to find a public static delegate field whose name equals the
 * EVENT member's name. It then calls Solmevio.Trigger.OktTriggerManager.TriggerEvent with that
 * name and the arguments, invokes the per-event delegate if one is attached, and finally invokes
 * the catch-all OnEventHandler. Subscribers attach to static fields, but the Trigger methods are
 * instance methods, so raising an event goes through an instance.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// The base type is generic over this class. Subscription slots below are static and shared by
/// every instance, while the Trigger methods that raise events are instance members.
/// </summary>
[Obsolete("Please use Solmevio.Trigger.OktTriggerManager instead!")]
public class TriggerManager : Solmevio.Patterns.SingletonClass<TriggerManager> 
{
	/// <summary>
	/// Event types that the singleton can trigger
	/// </summary>
	public enum EVENT 
	{
		/// <summary>
		/// Member names matter more than their values here. GetDelegate finds the handler field by
		/// the member's ToString() name, and OktTriggerManager receives that same string as the
		/// event name, so renaming a member changes both lookups. The implicit numeric values
		/// follow declaration order from NONE = 0, so inserting a member shifts the value of every
		/// member after it.
		/// </summary>
		NONE,
		OnGameContextLoaded,
		OnMissionStarted,
		OnMissionComplete,
		OnMissionFail,
		OnMissionFinish,
		OnMissionUnlocked,
		OnWorldUnlock,
		OnQuestionStarted,
		OnQuestionAnswered,
		OnQuestionSelected,
		OnQuestionPaused,
		OnTutorialStarted,
		OnTutorialCompleted,
		OnPlayerLevelUp,
		OnEnergyRefill,
		OnEnergyConsumed,
		OnWorldComplete,      
		OnWorldStarChanged,
		OnChallengeFinish,
		OnChallengeStateChanged,
		OnChallengeDataReceived,
		OnFriendInvited,
		OnEnergyChanged,
		OnVipTrialStart,
		OnVipTrialFinish,
		OnVipStart,
		OnVipFinish,
		OnApplicationPause,
		OnApplicationQuit,
		OnPreLoadStart,
		OnPreLoadFinish,
		OnPreLoadDownloadStart,
		OnPreLoadDownloadFinish,
		OnPlayerDataReloaded,
		OnNewPlayerDataReceived,
		OnSyncPlayerProgressWithServerResponse,
		OnCollectionCompleted,
		OnRewardReceived,
		OnSoftCurrencyChange,
		OnPowerupUsed,
		OnGameRestart,
		OnIapPurchased,
        OnFacebookInitialized,
        OnFacebookLogin,
        OnFacebookLogout,
        OnFacebookFriendInvited,
        OnFacebookSendEnergy,
        OnFacebookAskForEnergy,
		OnFacebookEnergyAccepted,
        OnGameCenterLogin,
        OnDataToSyncReceived,
        OnPanelOnWake,
        OnPanelAfterWake,
        OnPanelOnClose,
        OnPanelOnSleep,
        OnButtonClicked,
        OnUniqueSessionStarted,
        OnMessageDataReceived,
        OnGameSettingFileDownloaded,
        OnConnectionStatusChanged,
		OnMultiplayerInterrupted,
		OnCarrierBillingFlowNumberInput,
		OnCarrierBillingFlowPinInput,
		OnCarrierBillingFlowSuccessScreen,
		OnCarrierBillingFlowErrorScreen,
		OnSoundSettingsChanged,
		OnNoRepCountry,
		OnRewardedAdOffer,
		OnSharingGame,
		OnShowBanner,
		OnShowInterstitial,
		OnThemeSelected,
		OnMatchmakingStarted,
		OnCoinConsumed,
		OnLanguageChange,
		OnCountryChanged,
		OnMinigameStart,
        OnMinigameCountDown,
		OnMinigamePlayerCollide,
		OnMinigamePlayerStep,
		OnMinigameJavelinLaunch,
		OnMinigameJavelinLand,
		OnMinigamePlayerActionStart,
		OnMinigameShowResult,
		OnMinigamePlayerActionFinish,
		OnMinigameFinish,
	};
	
	/// <summary>
	/// function type called when event triggered
	/// </summary>
	public delegate void TriggerEventHandler(EVENT eEvent, params object[] parameters);

    /// <summary>
    /// Used to attach a function to the different events
    /// </summary>
    [Obsolete("Please use Solmevio.Trigger.OktTriggerManager.AddEvent instead!")]
	public static TriggerEventHandler OnEventHandler = null;

    /// <summary>
    /// Each static field from here on is the per-event subscription slot for the EVENT member of
    /// the same name, and GetDelegate reaches it only through that exact name. A field stays null
    /// until something subscribes with +=; several subscribers make it a multicast delegate,
    /// invoked in the order they were added.
    /// </summary>
    [Obsolete("Please use Solmevio.Trigger.OktTriggerManager.AddEvent instead!")]
	public static TriggerEventHandler OnGameContextLoaded = null;

    [Obsolete("Please use Solmevio.Trigger.OktTriggerManager.AddEvent instead!")]
	public static TriggerEventHandler OnMissionStarted = null;

    [Obsolete("Please use Solmevio.Trigger.OktTriggerManager.AddEvent instead!")]
	public static TriggerEventHandler OnMissionComplete = null;

    [Obsolete("Please use Solmevio.Trigger.OktTriggerManager.AddEvent instead!")]
	public static TriggerEventHandler OnMissionFail = null;

    [Obsolete("Please use Solmevio.Trigger.OktTriggerManager.AddEvent instead!")]
	public static TriggerEventHandler OnMissionFinish = null;

    [Obsolete("Please use Solmevio.Trigger.OktTriggerManager.AddEvent instead!")]
	public static TriggerEventHandler OnMissionUnlocked = null;

    [Obsolete("Please use Solmevio.Trigger.OktTriggerManager.AddEvent instead!")]
	public static TriggerEventHandler OnThemeSelected = null;

    [Obsolete("Please use Solmevio.Trigger.OktTriggerManager.AddEvent instead!")]
	public static TriggerEventHandler OnWorldUnlock = null;

    [Obsolete("Please use Solmevio.Trigger.OktTriggerManager.AddEvent instead!")]
	public static TriggerEventHandler OnQuestionStarted = null;

    [Obsolete("Please use Solmevio.Trigger.OktTriggerManager.AddEvent instead!")]
	public static TriggerEventHandler OnQuestionAnswered = null;

    [Obsolete("Please use Solmevio.Trigger.OktTriggerManager.AddEvent instead!")]
	public static TriggerEventHandler OnQuestionSelected = null;

    [Obsolete("Please use Solmevio.Trigger.OktTriggerManager.AddEvent instead!")]
	public static TriggerEventHandler OnQuestionPaused = null;

    [Obsolete("Please use Solmevio.Trigger.OktTriggerManager.AddEvent instead!")]
	public static TriggerEventHandler OnTutorialStarted = null;

    [Obsolete("Please use Solmevio.Trigger.OktTriggerManager.AddEvent instead!")]
	public static TriggerEventHandler OnTutorialCompleted = null;

    [Obsolete("Please use Solmevio.Trigger.OktTriggerManager.AddEvent instead!")]
	public static TriggerEventHandler OnWorldComplete = null;

    [Obsolete("Please use Solmevio.Trigger.OktTriggerManager.AddEvent instead!")]
	public static TriggerEventHandler OnPlayerLevelUp = null;

    [Obsolete("Please use Solmevio.Trigger.OktTriggerManager.AddEvent instead!")]
	public static TriggerEventHandler OnEnergyRefill = null;

    [Obsolete("Please use Solmevio.Trigger.OktTriggerManager.AddEvent instead!")]
	public static TriggerEventHandler OnEnergyConsumed = null;

    [Obsolete("Please use Solmevio.Trigger.OktTriggerManager.AddEvent instead!")]
	public static TriggerEventHandler OnCoinConsumed = null;

    [Obsolete("Please use Solmevio.Trigger.OktTriggerManager.AddEvent instead!")]
	public static TriggerEventHandler OnWorldStarChanged = null;

    [Obsolete("Please use Solmevio.Trigger.OktTriggerManager.AddEvent instead!")]
	public static TriggerEventHandler OnApplicationPause = null;

    [Obsolete("Please use Solmevio.Trigger.OktTriggerManager.AddEvent instead!")]
	public static TriggerEventHandler OnApplicationQuit = null;

    [Obsolete("Please use Solmevio.Trigger.OktTriggerManager.AddEvent instead!")]
	public static TriggerEventHandler OnVipTrialStart = null;

    [Obsolete("Please use Solmevio.Trigger.OktTriggerManager.AddEvent instead!")]
	public static TriggerEventHandler OnVipTrialFinish = null;

    [Obsolete("Please use Solmevio.Trigger.OktTriggerManager.AddEvent instead!")]
	public static TriggerEventHandler OnVipStart = null;

    [Obsolete("Please use Solmevio.Trigger.OktTriggerManager.AddEvent instead!")]
	public static TriggerEventHandler OnVipFinish = null;

    [Obsolete("Please use Solmevio.Trigger.OktTriggerManager.AddEvent instead!")]
	public static TriggerEventHandler OnChallengeFinish = null;

    [Obsolete("Please use Solmevio.Trigger.OktTriggerManager.AddEvent instead!")]
	public static TriggerEventHandler OnChallengeStateChanged = null;

    [Obsolete("Please use Solmevio.Trigger.OktTriggerManager.AddEvent instead!")]
	public static TriggerEventHandler OnChallengeDataReceived = null;

    [Obsolete("Please use Solmevio.Trigger.OktTriggerManager.AddEvent instead!")]
	public static TriggerEventHandler OnMatchmakingStarted = null;

    [Obsolete("Please use Solmevio.Trigger.OktTriggerManager.AddEvent instead!")]
	public static TriggerEventHandler OnFriendInvited = null;

    [Obsolete("Please use Solmevio.Trigger.OktTriggerManager.AddEvent instead!")]
	public static TriggerEventHandler OnEnergyChanged = null;

    [Obsolete("Please use Solmevio.Trigger.OktTriggerManager.AddEvent instead!")]
	public static TriggerEventHandler OnPreLoadStart = null;

    [Obsolete("Please use Solmevio.Trigger.OktTriggerManager.AddEvent instead!")]
	public static TriggerEventHandler OnPreLoadFinish = null;

    [Obsolete("Please use Solmevio.Trigger.OktTriggerManager.AddEvent instead!")]
	public static TriggerEventHandler OnPreLoadDownloadStart = null;

    [Obsolete("Please use Solmevio.Trigger.OktTriggerManager.AddEvent instead!")]
	public static TriggerEventHandler OnPreLoadDownloadFinish = null;

    [Obsolete("Please use Solmevio.Trigger.OktTriggerManager.AddEvent instead!")]
	public static TriggerEventHandler OnPlayerDataReloaded = null;

    [Obsolete("Please use Solmevio.Trigger.OktTriggerManager.AddEvent instead!")]
	public static TriggerEventHandler OnNewPlayerDataReceived = null;

    [Obsolete("Please use Solmevio.Trigger.OktTriggerManager.AddEvent instead!")]
	public static TriggerEventHandler OnSyncPlayerProgressWithServerResponse = null;

    [Obsolete("Please use Solmevio.Trigger.OktTriggerManager.AddEvent instead!")]
	public static TriggerEventHandler OnColectionCompleted = null;

    [Obsolete("Please use Solmevio.Trigger.OktTriggerManager.AddEvent instead!")]
	public static TriggerEventHandler OnRewardReceived = null;

    [Obsolete("Please use Solmevio.Trigger.OktTriggerManager.AddEvent instead!")]
	public static TriggerEventHandler OnSoftCurrencyChange = null;

    [Obsolete("Please use Solmevio.Trigger.OktTriggerManager.AddEvent instead!")]
	public static TriggerEventHandler OnPowerupUsed = null;

    [Obsolete("Please use Solmevio.Trigger.OktTriggerManager.AddEvent instead!")]
	public static TriggerEventHandler OnGameRestart = null;

    [Obsolete("Please use Solmevio.Trigger.OktTriggerManager.AddEvent instead!")]
	public static TriggerEventHandler OnIapPurchased = null;

    [Obsolete("Please use Solmevio.Trigger.OktTriggerManager.AddEvent instead!")]
    public static TriggerEventHandler OnFacebookInitialized = null;

    [Obsolete("Please use Solmevio.Trigger.OktTriggerManager.AddEvent instead!")]
    public static TriggerEventHandler OnFacebookLogin = null;

    [Obsolete("Please use Solmevio.Trigger.OktTriggerManager.AddEvent instead!")]
    public static TriggerEventHandler OnFacebookLogout = null;

    [Obsolete("Please use Solmevio.Trigger.OktTriggerManager.AddEvent instead!")]
    public static TriggerEventHandler OnFacebookFriendInvited = null;

    [Obsolete("Please use Solmevio.Trigger.OktTriggerManager.AddEvent instead!")]
    public static TriggerEventHandler OnFacebookSendEnergy = null;

    [Obsolete("Please use Solmevio.Trigger.OktTriggerManager.AddEvent instead!")]
    public static TriggerEventHandler OnFacebookAskForEnergy = null;

    [Obsolete("Please use Solmevio.Trigger.OktTriggerManager.AddEvent instead!")]
    public static TriggerEventHandler OnGameCenterLogin = null;

    [Obsolete("Please use Solmevio.Trigger.OktTriggerManager.AddEvent instead!")]
    public static TriggerEventHandler OnDataToSyncReceived = null;

    [Obsolete("Please use Solmevio.Trigger.OktTriggerManager.AddEvent instead!")]
    public static TriggerEventHandler OnPanelOnWake = null;

    [Obsolete("Please use Solmevio.Trigger.OktTriggerManager.AddEvent instead!")]
    public static TriggerEventHandler OnPanelAfterWake = null;

    [Obsolete("Please use Solmevio.Trigger.OktTriggerManager.AddEvent instead!")]
    public static TriggerEventHandler OnPanelOnClose = null;

    [Obsolete("Please use Solmevio.Trigger.OktTriggerManager.AddEvent instead!")]
    public static TriggerEventHandler OnPanelOnSleep = null;

    [Obsolete("Please use Solmevio.Trigger.OktTriggerManager.AddEvent instead!")]
    public static TriggerEventHandler OnButtonClicked = null;

    [Obsolete("Please use Solmevio.Trigger.OktTriggerManager.AddEvent instead!")]
    public static TriggerEventHandler OnUniqueSessionStarted = null;

    [Obsolete("Please use Solmevio.Trigger.OktTriggerManager.AddEvent instead!")]
    public static TriggerEventHandler OnMessageDataReceived = null;

    [Obsolete("Please use Solmevio.Trigger.OktTriggerManager.AddEvent instead!")]
    public static TriggerEventHandler OnGameSettingFileDownloaded = null;

    [Obsolete("Please use Solmevio.Trigger.OktTriggerManager.AddEvent instead!")]
    public static TriggerEventHandler OnConnectionStatusChanged = null;

    [Obsolete("Please use Solmevio.Trigger.OktTriggerManager.AddEvent instead!")]
    public static TriggerEventHandler OnMultiplayerInterrupted = null;

    [Obsolete("Please use Solmevio.Trigger.OktTriggerManager.AddEvent instead!")]
    public static TriggerEventHandler OnCarrierBillingFlowNumberInput = null;

    [Obsolete("Please use Solmevio.Trigger.OktTriggerManager.AddEvent instead!")]
    public static TriggerEventHandler OnCarrierBillingFlowPinInput = null;

    [Obsolete("Please use Solmevio.Trigger.OktTriggerManager.AddEvent instead!")]
    public static TriggerEventHandler OnCarrierBillingFlowSuccessScreen = null;

    [Obsolete("Please use Solmevio.Trigger.OktTriggerManager.AddEvent instead!")]
    public static TriggerEventHandler OnCarrierBillingFlowErrorScreen = null;

    [Obsolete("Please use Solmevio.Trigger.OktTriggerManager.AddEvent instead!")]
    public static TriggerEventHandler OnSoundSettingsChanged = null;

    [Obsolete("Please use Solmevio.Trigger.OktTriggerManager.AddEvent instead!")]
    public static TriggerEventHandler OnNoRepCountry = null;

    [Obsolete("Please use Solmevio.Trigger.OktTriggerManager.AddEvent instead!")]
    public static TriggerEventHandler OnRewardedAdOffer = null;

    [Obsolete("Please use Solmevio.Trigger.OktTriggerManager.AddEvent instead!")]
    public static TriggerEventHandler OnShowBanner = null;

    [Obsolete("Please use Solmevio.Trigger.OktTriggerManager.AddEvent instead!")]
    public static TriggerEventHandler OnShowInterstitial = null;

    [Obsolete("Please use Solmevio.Trigger.OktTriggerManager.AddEvent instead!")]
    public static TriggerEventHandler OnSharingGame = null;

    [Obsolete("Please use Solmevio.Trigger.OktTriggerManager.AddEvent instead!")]
    public static TriggerEventHandler OnCountryChanged = null;

    [Obsolete("Please use Solmevio.Trigger.OktTriggerManager.AddEvent instead!")]
    public static TriggerEventHandler OnLanguageChange = null;

    /// <summary>
    /// Resolves the per-event delegate by reflection on every call, with no caching. It returns
    /// null when the field is missing or when the field exists but nobody has subscribed; only the
    /// missing case is logged.
    /// </summary>
    TriggerEventHandler GetDelegate(EVENT eEvent)
    {
        TriggerEventHandler dDelegate = null;
        // GetType() is the instance's runtime type. Enum ToString() yields the member name, so
        // EVENT.OnMissionFail looks up the field named "OnMissionFail". Type.GetField(string)
        // searches public fields, both static and instance.
        FieldInfo pInfo = GetType().GetField(eEvent.ToString());
        
        // A missing field does not stop dispatch: OnEvent still forwards to OktTriggerManager and
        // to OnEventHandler.
        if(pInfo != null)
        {
            // The target argument is null because the field is static. A field with no subscribers
            // returns null here, which leaves dDelegate null without logging anything.
            object pValue = pInfo.GetValue(null);
            // The type check keeps a same-named public field of some other type from being cast
            // and invoked.
            if(pValue != null && pValue is TriggerEventHandler)
            {
                dDelegate = (TriggerEventHandler)pValue;
            }
        }
        else
        {
            // Because nothing is cached, this error is logged again each time an event without a
            // matching field is raised.
            Debug.LogError("Couldn't find Method \"" + eEvent.ToString() + "\"");
        }    
            
        // Callers must treat null as "nothing to invoke" rather than as an error.
        return dDelegate;
    }

    /// <summary>
    /// No trigger arguments are given, so the params array that handlers receive is empty (length
    /// 0), not null.
    /// </summary>
    public void TriggerOnGameContextLoadedEvent()
    {
        OnEvent(EVENT.OnGameContextLoaded);
    }

    /// <summary>
    /// Handlers read parameters[0] as the string passed in.
    /// </summary>
    public void TriggerOnShowBanner(string sAdEvent)
    {
        OnEvent(EVENT.OnShowBanner, sAdEvent);
    }

    public void TriggerOnShowInterstitial(string sAdEvent)
    {
        OnEvent(EVENT.OnShowInterstitial, sAdEvent);
    }

    /// <summary>
    /// parameters[0] is the WorldData reference itself, so handlers see the caller's object rather
    /// than a snapshot.
    /// </summary>
    public void TriggerOnWorldCompleteEvent(WorldData pData)
    {
        OnEvent(EVENT.OnWorldComplete, pData);
    }

    public void TriggerOnNoRepCountry()
    {
        OnEvent(EVENT.OnNoRepCountry);
    }

    /// <summary>
    /// The default applies when the caller omits bAccepted: TriggerOnRewardedAdOffer("video")
    /// produces parameters ["video", false], with false boxed as an object that handlers must cast
    /// back to bool.
    /// </summary>
    public void TriggerOnRewardedAdOffer(string sAdType, bool bAccepted = false)
    {
        OnEvent(EVENT.OnRewardedAdOffer, sAdType, bAccepted);
    }

    public void TriggerOnSharingGame(string sWhere)
    {
        OnEvent(EVENT.OnSharingGame, sWhere);
    }

    /// <summary>
    /// Produces [pData, iNewStars]. The star count is boxed, so a handler reads it with
    /// (int)parameters[1].
    /// </summary>
    public void TriggerOnWorldStarChanged(WorldData pData, int iNewStars)
    {
        OnEvent(EVENT.OnWorldStarChanged, pData, iNewStars);
    }

    /// <summary>
    /// Produces [pData, bChanged, bFirstTime] in that order. For example, a first completion passed
    /// as (mission, true, true) gives handlers parameters[1] == true and parameters[2] == true, and
    /// omitted flags arrive as false.
    /// </summary>
    public void TriggerOnMissionCompleteEvent(MissionData pData, bool bChanged = false, bool bFirstTime = false)
    {
        OnEvent(EVENT.OnMissionComplete,pData,bChanged,bFirstTime);
    }

    public void TriggerOnMissionFailEvent(MissionData pData)
    {
        OnEvent(EVENT.OnMissionFail,pData);
    }

    public void TriggerOnMissionFinishEvent(MissionData pData)
    {
        OnEvent(EVENT.OnMissionFinish,pData);
    }

    public void TriggerOnMissionUnlocked(MissionData pData)
    {
        OnEvent(EVENT.OnMissionUnlocked,pData);
    }

    public void TriggerOnWorldUnlock(WorldData pWorldData)
    {
        OnEvent(EVENT.OnWorldUnlock, pWorldData);
    }

    public void TriggerOnMissionStartedEvent(MissionData pData)
    {
        OnEvent(EVENT.OnMissionStarted,pData);
    }

    /// <summary>
    /// Argument order is mode first, then theme name; handlers index them as parameters[0] and
    /// parameters[1].
    /// </summary>
    public void TriggerOnThemeSelectedEvent(string sMode, string sThemeName)
    {
        OnEvent(EVENT.OnThemeSelected, sMode, sThemeName);
    }

    public void TriggerOnQuestionStarted(QuestionData pQuestion)
    {
        OnEvent(EVENT.OnQuestionStarted, pQuestion);
    }

    public void TriggerOnQuestionAnswered(QuestionData pQuestion)
    {
        OnEvent(EVENT.OnQuestionAnswered,pQuestion);
    }

    public void TriggerOnQuestionSelected(QuestionData pQuestion)
    {
        OnEvent(EVENT.OnQuestionSelected,pQuestion);
    }

    /// <summary>
    /// Unlike the other question triggers, the QuestionData sits at index 1 here and the pause flag
    /// at index 0, so handlers shared across question events must branch on eEvent before indexing.
    /// </summary>
    public void TriggerOnQuestionPaused(bool bPaused, QuestionData pQuestionData)
    {
        OnEvent(EVENT.OnQuestionPaused, bPaused, pQuestionData);
    }

    public void TriggerOnChallengeFinish(ChallengeData pChallenge)
    {
        OnEvent(EVENT.OnChallengeFinish,pChallenge);
    }

    /// <summary>
    /// Both enum values are boxed; handlers cast parameters[0] to CHALLENGE_STATE and parameters[1]
    /// to CHALLENGE_VIEW_STATE.
    /// </summary>
    public void TriggerOnChallengeStateChanged(CHALLENGE_STATE eChallengeState, CHALLENGE_VIEW_STATE eViewState)
    {
        OnEvent(EVENT.OnChallengeStateChanged,eChallengeState, eViewState);
    }

    public void TriggerOnChallengeDataReceived()
    {
        OnEvent(EVENT.OnChallengeDataReceived);
    }

    public void TriggerOnMatchmakingStartedEvent(string sType)
    {
        OnEvent(EVENT.OnMatchmakingStarted, sType);
    }

    /// <summary>
    /// The tutorial type is boxed into parameters[0] and must be unboxed as TUTORIAL_TYPE.
    /// </summary>
    public void TriggerOnTutorialStarted(TUTORIAL_TYPE eTutorialType)
    {
        OnEvent(EVENT.OnTutorialStarted,eTutorialType);
    }

    public void TriggerOnTutorialCompleted(TUTORIAL_TYPE eTutorialType)
    {
        OnEvent(EVENT.OnTutorialCompleted, eTutorialType);
    }

    /// <summary>
    /// Produces [iOldLevel, iNewLevel]; for example, a level-up from 4 to 5 gives handlers [4, 5].
    /// </summary>
    public void TriggerOnPlayerLevelUp(int iOldLevel, int iNewLevel)
    {
        OnEvent(EVENT.OnPlayerLevelUp, iOldLevel, iNewLevel);
    }

    public void TriggerOnEnergyRefill()
    {
        OnEvent(EVENT.OnEnergyRefill);
    }

    /// <summary>
    /// parameters[0] is the boxed amount consumed.
    /// </summary>
    public void TriggerOnEnergyConsumedEvent(int iAmount)
    {
        OnEvent(EVENT.OnEnergyConsumed,iAmount);
    }

    /// <summary>
    /// Produces [iAmount, sType, sId]; handlers rely on this exact order.
    /// </summary>
    public void TriggerOnCoinConsumedEvent(int iAmount, string sType, string sId)
    {
        OnEvent(EVENT.OnCoinConsumed, iAmount, sType, sId);
    }

    public void TriggerOnVipTrialStart()
    {
        OnEvent(EVENT.OnVipTrialStart);
    }

    public void TriggerOnVipTrialFinish()
    {
        OnEvent(EVENT.OnVipTrialFinish);
    }

    public void TriggerOnVipFinish()
    {
        OnEvent(EVENT.OnVipFinish);
    }

    /// <summary>
    /// The pause flag is boxed into parameters[0], so handlers can tell a pause from a resume with
    /// (bool)parameters[0].
    /// </summary>
    public void TriggerOnApplicationPause(bool paused)
    {
        OnEvent(EVENT.OnApplicationPause,paused);
    }

    public void TriggerOnApplicationQuit()
    {
        OnEvent(EVENT.OnApplicationQuit);
    }

    public void TriggerOnPreLoadStart()
    {
        OnEvent(EVENT.OnPreLoadStart);
    }

    public void TriggerOnPreLoadFinish()
    {
        OnEvent(EVENT.OnPreLoadFinish);
    }

    public void TriggerOnPreLoadDownloadStart()
    {
        OnEvent(EVENT.OnPreLoadDownloadStart);
    }

    /// <summary>
    /// The method name differs from the event name. Dispatch uses EVENT.OnPreLoadDownloadFinish, so
    /// subscribers attach to the OnPreLoadDownloadFinish field.
    /// </summary>
    public void TriggerOnPreLoadFinishDownload(bool bHasDownloadedConfig)
    {
        OnEvent(EVENT.OnPreLoadDownloadFinish, bHasDownloadedConfig);
    }

    /// <summary>
    /// parameters[0] carries whether the player id changed during the reload.
    /// </summary>
    public void TriggerOnPlayerDataReloaded(bool bIdChanged)
    {
        OnEvent(EVENT.OnPlayerDataReloaded, bIdChanged);
    }

    public void TriggerOnNewPlayerDataReceived()
    {
        OnEvent(EVENT.OnNewPlayerDataReceived);
    }

    public void TriggerOnSyncPlayerProgressWithServerResponse()
    {
        OnEvent(EVENT.OnSyncPlayerProgressWithServerResponse);
    }

    /// <summary>
    /// Produces [eType, sRewardName, iQuantity]; for example, three of a reward gives parameters[2]
    /// == 3 after an unboxing cast.
    /// </summary>
    public void TriggerOnRewardReceived(ITEM_TYPE eType, string sRewardName, int iQuantity)
    {
        OnEvent(EVENT.OnRewardReceived, eType, sRewardName, iQuantity);
    }

    /// <summary>
    /// Produces [iOldValue, iNewValue]; a change from 100 to 150 coins gives [100, 150], from which
    /// handlers can derive the delta of 50.
    /// </summary>
    public void TriggerOnSoftCurrencyChange(int iOldValue, int iNewValue)
    {
        OnEvent(EVENT.OnSoftCurrencyChange, iOldValue, iNewValue);
    }

    /// <summary>
    /// The power-up enum comes first and the mission second.
    /// </summary>
    public void TriggerOnPowerupUsed(POWER_UP ePowerUp, MissionData pMission)
    {
        OnEvent(EVENT.OnPowerupUsed, ePowerUp, pMission);
    }

    public void TriggerOnGameRestart()
    {
        OnEvent(EVENT.OnGameRestart);
    }

    /// <summary>
    /// The list is passed by reference, so every receiver of this event sees, and could change, the
    /// same List instance the caller holds.
    /// </summary>
    public void TriggerOnIapPurchased(string eStoreType, string sIapName, List<ITEM_TYPE> lItems)
    {
        OnEvent(EVENT.OnIapPurchased,eStoreType,sIapName,lItems);
    }

    public void TriggerOnFacebookInitialized()
    {
        OnEvent(EVENT.OnFacebookInitialized);
    }

    public void TriggerOnFacebookLogin(string sScreen)
    {
        OnEvent(EVENT.OnFacebookLogin, sScreen);
    }

    public void TriggerOnFacebookLogout()
    {
        OnEvent(EVENT.OnFacebookLogout);
    }

    /// <summary>
    /// Both arguments default to null, so a bare call still produces a two-element array [null,
    /// null], and handlers must null-check each entry.
    /// </summary>
    public void TriggerOnFacebookFriendInvited(PlayerData pSender = null, PlayerData pInvited = null)
    {
        OnEvent(EVENT.OnFacebookFriendInvited, pSender, pInvited);
    }

    /// <summary>
    /// parameters[0] is the boxed energy amount sent.
    /// </summary>
    public void TriggerOnFacebookSendEnergy(int iAmount)
    {
        OnEvent(EVENT.OnFacebookSendEnergy, iAmount);
    }

    public void TriggerOnFacebookAskForEnergy(int iAmount)
    {
        OnEvent(EVENT.OnFacebookAskForEnergy, iAmount);
    }

    public void TriggerOnGameCenterLogin(string sScreen)
    {
        OnEvent(EVENT.OnGameCenterLogin, sScreen);
    }

    /// <summary>
    /// The JSON helper object is forwarded as-is in parameters[0].
    /// </summary>
    public void TriggerOnDataToSyncReceived(Solmevio.JSON.JsonObjectHelper pData)
    {
        OnEvent(EVENT.OnDataToSyncReceived, pData);
    }

    /// <summary>
    /// The four panel triggers all put the UIOktPanel at index 0, so one handler can serve them and
    /// tell them apart by eEvent.
    /// </summary>
    public void TriggerOnPanelOnWake(UIOktPanel pPanel)
    {
        OnEvent(EVENT.OnPanelOnWake, pPanel);
    }

    public void TriggerOnPanelAfterWake(UIOktPanel pPanel)
    {
        OnEvent(EVENT.OnPanelAfterWake, pPanel);
    }

    public void TriggerOnPanelOnClose(UIOktPanel pPanel)
    {
        OnEvent(EVENT.OnPanelOnClose, pPanel);
    }

    public void TriggerOnPanelOnSleep(UIOktPanel pPanel)
    {
        OnEvent(EVENT.OnPanelOnSleep, pPanel);
    }

    /// <summary>
    /// Produces [pPanel, sButtonId]: the panel comes first and the button id second.
    /// </summary>
    public void TriggerOnButtonClicked(UIOktPanel pPanel, string sButtonId)
    {
        OnEvent(EVENT.OnButtonClicked, pPanel, sButtonId);
    }

    public void TriggerOnUniqueSessionStarted()
    {
        OnEvent(EVENT.OnUniqueSessionStarted);
    }

    /// <summary>
    /// The list reference itself is forwarded, not a copy.
    /// </summary>
    public void TriggerOnMessageDataReceived(List<MessageData> lMessageData)
    {
        OnEvent(EVENT.OnMessageDataReceived, lMessageData);
    }

    /// <summary>
    /// parameters[1] is a boxed float and must be cast as float, not double.
    /// </summary>
    public void TriggerOnGameSettingFileDownloaded(GameDataDownloader.FILES eFile, float fProgress)
    {
        OnEvent(EVENT.OnGameSettingFileDownloaded, eFile, fProgress);
    }    

    /// <summary>
    /// Produces [bOldStatus, bNewStatus]; going offline from online gives [true, false].
    /// </summary>
    public void TriggerOnConnectionStatusChanged(bool bOldStatus, bool bNewStatus)
    {
        OnEvent(EVENT.OnConnectionStatusChanged, bOldStatus, bNewStatus);
    }

    public void TriggerOnMultiplayerInterrupted()
    {
        OnEvent(EVENT.OnMultiplayerInterrupted);
    }

    /// <summary>
    /// Produces [sNumber, sCarrier] in that order.
    /// </summary>
    public void TriggerOnCarrierBillingFlowNumberInput(string sNumber, string sCarrier)
    {
        OnEvent(EVENT.OnCarrierBillingFlowNumberInput, sNumber, sCarrier);
    }

    public void TriggerOnCarrierBillingFlowPinInput()
    {
        OnEvent(EVENT.OnCarrierBillingFlowPinInput);
    }

    public void TriggerOnCarrierBillingFlowSuccessScreen()
    {
        OnEvent(EVENT.OnCarrierBillingFlowSuccessScreen);
    }

    /// <summary>
    /// The error code string is the only parameter.
    /// </summary>
    public void TriggerOnCarrierBillingFlowErrorScreen(string sErrorCode)
    {
        OnEvent(EVENT.OnCarrierBillingFlowErrorScreen, sErrorCode);
    }

    /// <summary>
    /// Produces [eGroup, bEnabled]; the group enum is boxed at index 0.
    /// </summary>
    public void TriggerOnSoundSettingsChanged(SOUND_GROUP eGroup, bool bEnabled)
    {
        OnEvent(EVENT.OnSoundSettingsChanged, eGroup, bEnabled);
    }

    public void TriggerOnLanguageChange(string sLanguage)
    {
        OnEvent(EVENT.OnLanguageChange, sLanguage);
    }

	/// <summary>
	/// Produces [old, new], both as CountryData objects despite the parameter names.
	/// </summary>
	public void TriggerOnCountryChanged(CountryData sOldCountryName, CountryData sNewCountryName)
	{
		OnEvent(EVENT.OnCountryChanged, sOldCountryName, sNewCountryName);
	}

    /// <summary>
    /// The central dispatch that every Trigger method ends in. Receivers run in a fixed order:
    /// OktTriggerManager first, then the per-event delegate, then the catch-all. The same
    /// vParameters array instance goes to all of them, so a receiver that overwrites an element
    /// changes what later receivers read.
    /// </summary>
    void OnEvent(EVENT eEvent, params object[] vParameters)
    {
        // The delegate is read before OktTriggerManager runs. Delegates are immutable, so a
        // subscription added to the static field during that dispatch takes effect only from the
        // next raise of the event.
        TriggerEventHandler dHandler = GetDelegate(eEvent);

        // Forwarding happens even when no static field matches the event, so listeners registered
        // with the newer manager receive every event raised here.
        Solmevio.Trigger.OktTriggerManager.TriggerEvent(eEvent.ToString(), vParameters);

        // The null check is required because invoking a null delegate throws. If one subscriber
        // throws, the remaining subscribers and OnEventHandler are skipped and the exception
        // leaves OnEvent.
        if(dHandler != null)
            dHandler(eEvent, vParameters);

        // The catch-all receives every event with its EVENT value, so one subscriber can switch on
        // eEvent instead of attaching to many fields.
        if(OnEventHandler != null)
            OnEventHandler(eEvent, vParameters);
    }
}
