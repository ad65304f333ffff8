/*
 * Turns game and startup events into analytics records: the constructor attaches handlers to
 * static TriggerManager events and to BaseCoroutineNode start, success and failure events. Each
 * handler reads its positional parameters, builds a string-keyed dictionary and passes it to
 * OktDirect.AnalyticsManager.RegisterEvent as a Design, Business or Progression event. Design
 * records carry one colon-separated eventId. Business records carry flowType, resourceCurrency,
 * amount, itemType and itemId, and Progression records carry a status, three progression levels
 * and a score. The node handlers report only leaf nodes of trees whose name contains "Preload",
 * and use persisted PlayerPrefsX flags to choose which startup records to send.
 */
using GameAnalyticsSDK;
using Solmevio.Patterns;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using ET = TriggerManager.EVENT;
using Solmevio.CoroutineTrees;
using Solmevio.Analytics;
using Solmevio.Utils.Extensions;
using Solmevio.Utils.UnityPrefs;
using Solmevio.Localization;
using System.Linq;

public class AnalyticsManager : SingletonClass<AnalyticsManager>
{
    /// <summary>
    /// Handlers are attached only here, so any event raised before the singleton instance is
    /// constructed produces no record.
    /// </summary>
    public AnalyticsManager()
    { 
        // Mission start and finish become Progression records; consumption, purchase, reward and
        // power-up events become Business records.
        TriggerManager.OnMissionStarted += OnMissionStarted;
        TriggerManager.OnMissionFinish += OnMissionFinish;

        TriggerManager.OnPowerupUsed += OnPowerupUsed;
        TriggerManager.OnRewardReceived += OnRewardReceived;
        TriggerManager.OnPanelOnWake += OnPanelOnWake;
        TriggerManager.OnButtonClicked += OnButtonClicked;

        // Social, ad, session and settings events below become Design records whose eventId is
        // built from a fixed prefix plus values taken from the parameters.
        TriggerManager.OnFacebookLogin += OnFacebookLogin;
        TriggerManager.OnGameCenterLogin += OnGameCenterLogin;
        TriggerManager.OnFacebookFriendInvited += OnFacebookFriendInvited;
        TriggerManager.OnFacebookSendEnergy += OnFacebookSendEnergy;
        TriggerManager.OnFacebookAskForEnergy += OnFacebookAskForEnergy;

        TriggerManager.OnUniqueSessionStarted += OnUniqueSessionStarted;

        TriggerManager.OnRewardedAdOffer += OnRewardedAdOffer;
        TriggerManager.OnShowBanner += OnShowBanner;
        TriggerManager.OnSharingGame += OnSharingGame;
        TriggerManager.OnShowInterstitial += OnShowInterstitial;
        TriggerManager.OnThemeSelected += OnThemeSelected;
        TriggerManager.OnMatchmakingStarted += OnMatchmakingStarted;
        TriggerManager.OnCountryChanged += OnCountryChanged;
        TriggerManager.OnLanguageChange += OnLanguageChanged;
        TriggerManager.OnIapPurchased += OnIapPurchased;
        TriggerManager.OnEnergyConsumed += OnEneryConsumed;
        TriggerManager.OnCoinConsumed += OnCoinConsumed;

        // Coroutine node events pass the node and its tree context instead of a TriggerManager
        // event, and drive the InitializationFlow records.
        BaseCoroutineNode.NodeStart += OnNodeStart;
        BaseCoroutineNode.NodeSuccess += OnNodeSuccess;
        BaseCoroutineNode.NodeFailure += OnNodeFailure;

        
    }

    /// <summary>
    /// Failures have no persisted per-node flag, unlike start and success, so the
    /// InitializationFlow failure record is sent on every failure of a reported node. For a node
    /// named LoadConfig on a first run, this sends "FirstInitializationFlow:LoadConfig:Failure" and
    /// then "InitializationFlow:LoadConfig:Failure".
    /// </summary>
    private void OnNodeFailure(BaseCoroutineNode node, CoroutineTreeContext context, string arg3)
    {
        // string.Contains is ordinal and case-sensitive, so a tree named "MainPreload" passes but
        // "preload" does not.
        bool isPreload = node.OwnerTree.Name.Contains("Preload");
        // True only for leaf nodes. Branch nodes and whole trees are filtered out, so container
        // nodes do not duplicate the records of the nodes they run.
        bool isMainNode = (node is Solmevio.CoroutineTrees.Nodes.BranchCoroutineNode || node is CoroutineTree) == false;

        // Both tests must pass: a leaf outside a Preload tree and a branch inside one are both
        // skipped.
        if(isPreload == false || isMainNode==false)
        {
            return;
        }

        // The default of true means a device with no stored FirstLogin value is treated as a first
        // login.
        bool firstLogin = PlayerPrefsX.GetBool("FirstLogin", true);

        if(firstLogin)
        {
            // Built by appending the parts in order: prefix, colon, node name, then ":Failure".
            string sEvent = string.Empty;
            sEvent += "FirstInitializationFlow";
            sEvent += ":"+ node.name;
            sEvent += ":Failure";
            var pDictionary = new Dictionary<string, object>();
            pDictionary.Add("eventId", sEvent);
            OktDirect.AnalyticsManager.RegisterEvent(OktAnalyticsEventType.Design, pDictionary);
        }

        // Sent whether or not this is a first login, so first-run failures are reported under both
        // prefixes.
        string sEvent2 = string.Empty;
        sEvent2 += "InitializationFlow";
        sEvent2 += ":" + node.name;
        sEvent2 += ":Failure";
        var pDictionary2 = new Dictionary<string, object>();
        pDictionary2.Add("eventId", sEvent2);
        OktDirect.AnalyticsManager.RegisterEvent(OktAnalyticsEventType.Design, pDictionary2);
    }

    /// <summary>
    /// Same filter and FirstLogin rule as the failure handler, with the suffix ":Finish".
    /// </summary>
    private void OnNodeSuccess(BaseCoroutineNode node, CoroutineTreeContext context, string arg3)
    {
        bool isPreload = node.OwnerTree.Name.Contains("Preload");
        bool isMainNode = (node is Solmevio.CoroutineTrees.Nodes.BranchCoroutineNode || node is CoroutineTree) == false;

        if (isPreload == false || isMainNode == false)
        {
            return;
        }

        bool firstLogin = PlayerPrefsX.GetBool("FirstLogin", true);
        // The key is the node name plus "_Success", for example "LoadConfig_Success". A missing
        // key reads as false, so the record is sent until that flag is stored as true; this class
        // only reads it.
        bool hasSuccessConfirmed= PlayerPrefsX.GetBool( node.name+"_Success", false);

        if(firstLogin)
        { 
            string sEvent = string.Empty;
            sEvent += "FirstInitializationFlow";
            sEvent += ":" + node.name;
            sEvent += ":Finish";
            var pDictionary = new Dictionary<string, object>();
            pDictionary.Add("eventId", sEvent);
            OktDirect.AnalyticsManager.RegisterEvent(OktAnalyticsEventType.Design, pDictionary);
        }

        // A node whose success flag is already set still gets the FirstInitializationFlow record
        // above while FirstLogin is true.
        if (hasSuccessConfirmed == false)
        {
            string sEvent2 = string.Empty;
            sEvent2 += "InitializationFlow";
            sEvent2 += ":" + node.name;
            sEvent2 += ":Finish";
            var pDictionary2 = new Dictionary<string, object>();
            pDictionary2.Add("eventId", sEvent2);
            OktDirect.AnalyticsManager.RegisterEvent(OktAnalyticsEventType.Design, pDictionary2);
        }
    }

    /// <summary>
    /// Mirrors the success handler with the suffix ":Start", gated by the node name plus "_Start"
    /// instead of "_Success".
    /// </summary>
    private void OnNodeStart(BaseCoroutineNode node, CoroutineTreeContext arg2)
    {
        bool isPreload = node.OwnerTree.Name.Contains("Preload");
        bool isMainNode = (node is Solmevio.CoroutineTrees.Nodes.BranchCoroutineNode || node is CoroutineTree) == false;

        if (isPreload == false || isMainNode == false)
        {
            return;
        }

        bool firstLogin = PlayerPrefsX.GetBool("FirstLogin", true);
        // Read with a default of false, so a node with no stored flag reports its start.
        bool hasStartConfirmed = PlayerPrefsX.GetBool(node.name + "_Start", false);

        if (firstLogin)
        {
            string sEvent = string.Empty;
            sEvent += "FirstInitializationFlow";
            sEvent += ":" + node.name;
            sEvent += ":Start";
            var pDictionary = new Dictionary<string, object>();
            pDictionary.Add("eventId", sEvent);
            OktDirect.AnalyticsManager.RegisterEvent(OktAnalyticsEventType.Design, pDictionary);
        }

        if (hasStartConfirmed == false)
        {
            string sEvent2 = string.Empty;
            sEvent2 += "InitializationFlow";
            sEvent2 += ":" + node.name;
            sEvent2 += ":Start";
            var pDictionary2 = new Dictionary<string, object>();
            pDictionary2.Add("eventId", sEvent2);
            OktDirect.AnalyticsManager.RegisterEvent(OktAnalyticsEventType.Design, pDictionary2);
        }
    }

    public void Start()
    { 
    }

    public void LogEvent(string sEventName, Hashtable pHash)
    {
    }

    /// <summary>
    /// The eventId is fixed and the parameters are ignored, so each raise of the event sends the
    /// same record.
    /// </summary>
    public void OnUniqueSessionStarted(ET eEvent, params object[] parameters)
    {
        var pDictionary = new Dictionary<string, object>();
        pDictionary.Add("eventId", "StartFlow:Organic:AppOpen");
        OktDirect.AnalyticsManager.RegisterEvent(OktAnalyticsEventType.Design, pDictionary);
    }


    /// <summary>
    /// Parameters must be exactly three: currency id, product id, and a List of ITEM_TYPE. Any
    /// other count sends nothing. Only Energy, EnergyRefill and Coin entries are reported; other
    /// item types in the list are skipped.
    /// </summary>
    public void OnIapPurchased(ET eEvent, params object[] parameters)
    {
        if (parameters.Length == 3)
        {
            string currencyId = parameters[0].ToString();
            string productId = parameters[1].ToString();
            // A direct cast: anything other than a List<ITEM_TYPE> at index 2 throws
            // InvalidCastException.
            List<ITEM_TYPE> itemTypeList = (List<ITEM_TYPE>)parameters[2];

            foreach(var itemType_entry in itemTypeList)
            {
                
                // Energy and EnergyRefill are both reported with the currency "Energy".
                if(itemType_entry == ITEM_TYPE.Energy || itemType_entry == ITEM_TYPE.EnergyRefill)
                {
                    Dictionary<string, object> dict = new Dictionary<string, object>();
                    // Shop items are looked up by the current list entry's type, and a record is
                    // registered only for items whose product name equals the purchased product
                    // id.
                    ShopItemData[] aShopItemData = GameDataReaderUtility.GetAllShopItemData(itemType_entry);
                    for (int i = 0; i < aShopItemData.Length; i++)
                    {
                        ShopItemData pShopItemData = aShopItemData[i];
                        if (pShopItemData.GetProductName() == productId)
                        {
                            dict.Add("flowType", GA_Resource.GAResourceFlowType.GAResourceFlowTypeSource.ToString());
                            dict.Add("resourceCurrency", "Energy");
                            // The amount is the shop item's quantity, not a price. A match with
                            // quantity 50 records a Source flow of 50 Energy with itemType "IAP".
                            dict.Add("amount", pShopItemData.GetQuantity());
                            dict.Add("itemType", "IAP");
                            dict.Add("itemId", productId);
                            OktDirect.AnalyticsManager.RegisterEvent(OktAnalyticsEventType.Business, dict);
                        }
                    }
                }
                else if(itemType_entry == ITEM_TYPE.Coin)
                {
                    // Coin purchases use the same lookup but are reported with the currency
                    // "Crystal".
                    ShopItemData[] aShopItemData = GameDataReaderUtility.GetAllShopItemData(itemType_entry);
                    for (int i = 0; i < aShopItemData.Length; i++)
                    {
                        ShopItemData pShopItemData = aShopItemData[i];
                        if (pShopItemData.GetProductName() == productId)
                        {
                            // Created per match, so each matching shop item produces its own
                            // record.
                            Dictionary<string, object> dict = new Dictionary<string, object>();
                            dict.Add("flowType", GA_Resource.GAResourceFlowType.GAResourceFlowTypeSource.ToString());
                            dict.Add("resourceCurrency", "Crystal");
                            dict.Add("amount", pShopItemData.GetQuantity());
                            dict.Add("itemType", "IAP");
                            dict.Add("itemId", productId);
                            OktDirect.AnalyticsManager.RegisterEvent(OktAnalyticsEventType.Business, dict);
                        }
                    }
                }
                
            }

            
        }
    }

    /// <summary>
    /// Records a Sink flow of Energy spent on starting the selected mission.
    /// </summary>
    public void OnEneryConsumed(ET eEvent, params object[] parameters)
    {
        if (parameters.Length > 0)
        {
            // An unboxing cast: parameter 0 must be a boxed int, or the call throws.
            int spentValue = (int)parameters[0];

            MissionData missionData = SinglePlayerModeManager.GetInstance().GetSelectedMission();

            // Without a selected mission the event is dropped, because the itemId needs the
            // mission index.
            if (missionData == null)
                return; 

            int missionIndex = missionData.GetIndex();

            Dictionary<string, object> dict = new Dictionary<string, object>();
            dict.Add("flowType", GA_Resource.GAResourceFlowType.GAResourceFlowTypeSink.ToString());
            dict.Add("resourceCurrency", "Energy");
            dict.Add("amount", spentValue);
            dict.Add("itemType", "StartMission");
            // Mission index 7 gives the itemId "Mission - 7".
            dict.Add("itemId", "Mission - "+missionIndex);
            OktDirect.AnalyticsManager.RegisterEvent(OktAnalyticsEventType.Business, dict);
        }
    }

    /// <summary>
    /// Needs at least three parameters: the amount spent as a boxed int, then the item type and
    /// item id, which are taken from their ToString values.
    /// </summary>
    public void OnCoinConsumed(ET eEvent, params object[] parameters)
    {
        if (parameters.Length > 2)
        {
            int spentValue = (int)parameters[0];

            string itemType = parameters[1].ToString();
            string itemId = parameters[2].ToString();

            Dictionary<string, object> dict = new Dictionary<string, object>();
            dict.Add("flowType", GA_Resource.GAResourceFlowType.GAResourceFlowTypeSink.ToString());
            // Coins are always reported under the currency name "Crystal".
            dict.Add("resourceCurrency", "Crystal");
            dict.Add("amount", spentValue);
            dict.Add("itemType", itemType);
            dict.Add("itemId", itemId);
            OktDirect.AnalyticsManager.RegisterEvent(OktAnalyticsEventType.Business, dict);
        }
    }

    /// <summary>
    /// Only Coin rewards produce a record. Other reward types, and calls with no parameters, send
    /// nothing.
    /// </summary>
    public void OnRewardReceived(ET eEvent, params object[] parameters)
    {
        if (parameters.Length > 0)
        { 
            ITEM_TYPE pItemType;
            // Parameter 0 is unboxed as int and then converted to ITEM_TYPE, so it must box an int
            // or an int-based enum.
            pItemType = (ITEM_TYPE)((int)parameters[0]);

            if (pItemType == ITEM_TYPE.Coin)
            {
                string itemId = parameters[1].ToString();
                // The amount is parsed from the ToString of parameter 2, so a boxed 25 or the
                // string "25" both give 25; non-numeric text throws FormatException.
                int spentValue = int.Parse(parameters[2].ToString());

                Dictionary<string, object> dict = new Dictionary<string, object>();
                dict.Add("flowType", GA_Resource.GAResourceFlowType.GAResourceFlowTypeSource.ToString());
                dict.Add("resourceCurrency", "Crystal");
                dict.Add("amount", spentValue);
                dict.Add("itemType", "Reward");
                dict.Add("itemId", itemId);
                OktDirect.AnalyticsManager.RegisterEvent(OktAnalyticsEventType.Business, dict);
            } 
        }
    }

    /// <summary>
    /// Records a Sink flow of one unit, with the power-up's enum name as the currency. Calls whose
    /// first two parameters are not a POWER_UP and a MissionData are ignored.
    /// </summary>
    public void OnPowerupUsed(ET eEvent, params object[] parameters)
    {
        if (parameters.Length > 1)
        {
            if(parameters[0] is POWER_UP && parameters[1] is MissionData) 
            {
                POWER_UP powerup = (POWER_UP)(int)parameters[0];
                MissionData missionData = (MissionData)parameters[1];

                Dictionary<string, object> dict = new Dictionary<string, object>();
                dict.Add("flowType", GA_Resource.GAResourceFlowType.GAResourceFlowTypeSink.ToString());
                dict.Add("resourceCurrency", powerup.ToString());
                dict.Add("amount", 1);
                // World index 3 gives the itemType "Stage 3".
                dict.Add("itemType", "Stage "+missionData.GetWorldIndex().ToString());

                // Challenge missions report only the type name. Other types append the mission
                // index, so a mission of type T with index 5 gives "T5".
                if (missionData.GetMissionType() == MISSION_TYPE.Challenge)
                    dict.Add("itemId", missionData.GetMissionType().ToString());
                else
                    dict.Add("itemId", missionData.GetMissionType().ToString()+missionData.GetIndex());

                OktDirect.AnalyticsManager.RegisterEvent(OktAnalyticsEventType.Business, dict);
            } 
        }
    }

    /// <summary>
    /// Sends a Progression start with the levels "Mission", "Stage - &lt;world&gt;" and "Mission -
    /// &lt;index&gt;". For world 2 and mission 4 these are "Stage - 2" and "Mission - 4". The score
    /// is 1.
    /// </summary>
    public void OnMissionStarted(ET eEvent, params object[] parameters)
    {
        if (parameters.Length > 0)
        { 
            if(parameters[0] is MissionData) 
            {
                MissionData missionData = (MissionData)parameters[0];

                Dictionary<string, object> dict = new Dictionary<string, object>();
                dict.Add("progressionStatus", GA_Progression.GAProgressionStatus.GAProgressionStatusStart.ToString());
                dict.Add("progression01", "Mission");
                dict.Add("progression02", "Stage - " + missionData.GetWorldIndex().ToString());

                dict.Add("progression03", "Mission - " + missionData.GetIndex().ToString());
                dict.Add("score", 1);

                OktDirect.AnalyticsManager.RegisterEvent(OktAnalyticsEventType.Progression, dict);

            } 
        }
    }

    /// <summary>
    /// The outcome is decided only by the star count on the MissionData passed in.
    /// </summary>
    public void OnMissionFinish(ET eEvent, params object[] parameters)
    {
        if (parameters.Length > 0)
        {
            if(parameters[0] is MissionData) 
            {
                MissionData missionData = (MissionData)parameters[0];

                // Any star counts as a win: status Complete with score 1. Zero stars gives status
                // Fail with score 0. Both use the same three progression levels as the start
                // record.
                if (missionData.GetStars() > 0)
                {
                    Dictionary<string, object> dict = new Dictionary<string, object>();
                    dict.Add("progressionStatus", GA_Progression.GAProgressionStatus.GAProgressionStatusComplete.ToString());
                    dict.Add("progression01", "Mission");
                    dict.Add("progression02", "Stage - " + missionData.GetWorldIndex().ToString());

                    dict.Add("progression03", "Mission - " + missionData.GetIndex().ToString());
                    dict.Add("score", 1);

                    OktDirect.AnalyticsManager.RegisterEvent(OktAnalyticsEventType.Progression, dict);
                }
                else
                {
                    Dictionary<string, object> dict = new Dictionary<string, object>();
                    dict.Add("progressionStatus", GA_Progression.GAProgressionStatus.GAProgressionStatusFail.ToString());
                    dict.Add("progression01", "Mission");
                    dict.Add("progression02", "Stage - " + missionData.GetWorldIndex().ToString());

                    dict.Add("progression03", "Mission - " + missionData.GetIndex().ToString());
                    dict.Add("score", 0);

                    OktDirect.AnalyticsManager.RegisterEvent(OktAnalyticsEventType.Progression, dict);
                }
            } 
        }
    }

    /// <summary>
    /// The status is the ToString of parameter 0, appended as the last eventId segment.
    /// </summary>
    protected void OnGameCenterLogin(ET eEvent, params object[] parameters)
    {
        if (parameters.Length >= 1)
        {
            string status = parameters[0].ToString();

            Dictionary<string, object> dict = new Dictionary<string, object>();
            dict.Add("eventId", "SocialFlow:GooglePlayLogin:"+status);
            OktDirect.AnalyticsManager.RegisterEvent(OktAnalyticsEventType.Design, dict);
        }
    }

    /// <summary>
    /// Same shape as the previous handler: the ToString of parameter 0 ends the eventId.
    /// </summary>
    protected void OnFacebookLogin(ET eEvent, params object[] parameters)
    {
        if (parameters.Length >= 1)
        {
            string status = parameters[0].ToString();

            Dictionary<string, object> dict = new Dictionary<string, object>();
            dict.Add("eventId", "SocialFlow:FacebookLogin:"+ status);
            OktDirect.AnalyticsManager.RegisterEvent(OktAnalyticsEventType.Design, dict);
        }
    }

    /// <summary>
    /// Needs at least two parameters. The placement segment depends only on whether a
    /// SettingsWindow is open at the time of the call: "Settings" if so, otherwise "PreChallenge".
    /// </summary>
    protected void OnFacebookFriendInvited(ET eEvent, params object[] parameters)
    {
        if (parameters.Length > 1)
        {
            Dictionary<string, object> dict = new Dictionary<string, object>();

            bool settingsWindowOpen = UIWindowManager.IsOpen<SettingsWindow>();

            if (settingsWindowOpen)
                dict.Add("eventId", "SocialFlow:FriendInvite:Settings");
            else
                dict.Add("eventId", "SocialFlow:FriendInvite:PreChallenge");


            OktDirect.AnalyticsManager.RegisterEvent(OktAnalyticsEventType.Design, dict);
        }
    }

    /// <summary>
    /// Sends a fixed eventId. Parameter 0 must still unbox as int, or the call throws before
    /// anything is sent.
    /// </summary>
    protected void OnFacebookSendEnergy(ET eEvent, params object[] parameters)
    {
        if (parameters.Length > 0)
        {
            int count = (int)parameters[0];

            Dictionary<string, object> dict = new Dictionary<string, object>();
            dict.Add("eventId", "SocialFlow:AskEnergy:GiftWindow");
            OktDirect.AnalyticsManager.RegisterEvent(OktAnalyticsEventType.Design, dict);
        }
    }

    /// <summary>
    /// Unlike the send handler, the count from parameter 0 is attached under the key "value".
    /// </summary>
    protected void OnFacebookAskForEnergy(ET eEvent, params object[] parameters)
    {
        if (parameters.Length > 0)
        {
            int count = (int)parameters[0];

            Dictionary<string, object> dict = new Dictionary<string, object>();
            dict.Add("eventId", "SocialFlow:AskForEnergy:EnergyTab");
            dict.Add("value", count);
            OktDirect.AnalyticsManager.RegisterEvent(OktAnalyticsEventType.Design, dict);
        }
    }

    /// <summary>
    /// Only a NoEnergyPopup waking while a mission is selected is reported; other panels are
    /// ignored.
    /// </summary>
    protected void OnPanelOnWake(ET eEvent, params object[] parameters)
    {
        if (parameters.Length > 0)
        {
            if (parameters[0] is NoEnergyPopup && SinglePlayerModeManager.GetInstance().GetSelectedMission() != null)
            {
                Dictionary<string, object> dict = new Dictionary<string, object>();
                dict.Add("eventId", "ResourceFlow:WithoutEnergy:MissionMap");
                OktDirect.AnalyticsManager.RegisterEvent(OktAnalyticsEventType.Design, dict);
            }
        }
    }

    /// <summary>
    /// Parameter 0 is the ad id, taken from its ToString, and parameter 1 must be a boxed bool.
    /// </summary>
    protected void OnRewardedAdOffer(ET eEvent, params object[] parameters)
    {
        if (parameters.Length > 1)
        {
            string id = parameters[0].ToString();
            bool isAccepted = (bool)parameters[1];

            // Every offer records acceptance as "Yes" or "No" on the same eventId prefix.
            string sEvent = "Ads:RewardableAdsAcceptance:" + (isAccepted ? "Yes" : "No");

            Dictionary<string, object> dict = new Dictionary<string, object>();
            dict.Add("eventId", sEvent);
            OktDirect.AnalyticsManager.RegisterEvent(OktAnalyticsEventType.Design, dict);

            // Accepted offers add a second record naming the ad id, so one acceptance sends two
            // Design events.
            if(isAccepted)
            {
                string sEvent2 = "Ads:RewardableAds:" + id;

                Dictionary<string, object> dict2 = new Dictionary<string, object>();
                dict2.Add("eventId", sEvent2);
                OktDirect.AnalyticsManager.RegisterEvent(OktAnalyticsEventType.Design, dict2);
            }
        }
    }

    /// <summary>
    /// The status is the ToString of parameter 0, giving ids such as
    /// "Ads:BannerAds:&lt;status&gt;".
    /// </summary>
    protected void OnShowBanner(ET eEvent, params object[] parameters)
    {
        if (parameters.Length > 0)
        {
            string status = parameters[0].ToString();
            string sEvent = "Ads:BannerAds:" + status;
            Dictionary<string, object> dict = new Dictionary<string, object>();
            dict.Add("eventId", sEvent);
            OktDirect.AnalyticsManager.RegisterEvent(OktAnalyticsEventType.Design, dict);
        }
    }

    /// <summary>
    /// Same pattern as banners, under the prefix "Ads:InterstitialAds:".
    /// </summary>
    protected void OnShowInterstitial(ET eEvent, params object[] parameters)
    {
        if (parameters.Length > 0)
        {
            string status = parameters[0].ToString();
            string sEvent = "Ads:InterstitialAds:" + status;
            Dictionary<string, object> dict = new Dictionary<string, object>();
            dict.Add("eventId", sEvent);
            OktDirect.AnalyticsManager.RegisterEvent(OktAnalyticsEventType.Design, dict);
        }
    }

    /// <summary>
    /// Same pattern, under the prefix "Social:CPNP:Sharing:".
    /// </summary>
    protected void OnSharingGame(ET eEvent, params object[] parameters)
    {
        if (parameters.Length > 0)
        {
            string status = parameters[0].ToString();
            string sEvent = "Social:CPNP:Sharing:" + status;
            Dictionary<string, object> dict = new Dictionary<string, object>();
            dict.Add("eventId", sEvent);
            OktDirect.AnalyticsManager.RegisterEvent(OktAnalyticsEventType.Design, dict);
        }
    }

    /// <summary>
    /// Parameter 0 is cast to UIOktPanel, so any other type throws even for buttons that are
    /// not tracked. Button names are compared with the ToString of TRACKED_BUTTONS members, so
    /// renaming a member changes which clicks match.
    /// </summary>
    protected void OnButtonClicked(ET eEvent, params object[] parameters)
    {
        // Calls with fewer than two parameters are ignored. Parameter 1 is the button name,
        // compared by its ToString.
        if(parameters.Length>1)
        {
            UIOktPanel panel = (UIOktPanel)parameters[0];
            string button = parameters[1].ToString();

            Hashtable segments = new Hashtable();

            // At most one record comes from this else-if chain, and clicks that match no listed
            // member send nothing from it.
            if (button == TRACKED_BUTTONS.SINGLE_PLAYER.ToString())
            {
                var pDictionary = new Dictionary<string, object>();
                pDictionary.Add("eventId", "GameFlow:Home:SinglePlayer");
                OktDirect.AnalyticsManager.RegisterEvent(OktAnalyticsEventType.Design, pDictionary);
            }
            else if (button == TRACKED_BUTTONS.MULTIPLAYER.ToString())
            {
                var pDictionary = new Dictionary<string, object>();
                pDictionary.Add("eventId", "GameFlow:Home:Challenge");
                OktDirect.AnalyticsManager.RegisterEvent(OktAnalyticsEventType.Design, pDictionary);
            }
            else if (button == TRACKED_BUTTONS.MORE_ENERGY.ToString())
            {
                var pDictionary = new Dictionary<string, object>();
                // The last segment is the type name of the window returned by
                // UIWindowManager.GetPrevious. A previous SettingsWindow gives
                // "UIClicks:EnergyStore:SettingsWindow".
                pDictionary.Add("eventId", "UIClicks:EnergyStore:"+UIWindowManager.GetPrevious().GetType().Name);
                OktDirect.AnalyticsManager.RegisterEvent(OktAnalyticsEventType.Design, pDictionary);
            }
            else if (button == TRACKED_BUTTONS.MORE_COIN.ToString())
            {
                var pDictionary = new Dictionary<string, object>();
                // Same as the energy store record, with the segment "CrystalStore".
                pDictionary.Add("eventId", "UIClicks:CrystalStore:" + UIWindowManager.GetPrevious().GetType().Name);
                OktDirect.AnalyticsManager.RegisterEvent(OktAnalyticsEventType.Design, pDictionary);
            }
            else if (button == TRACKED_BUTTONS.SFX_ON.ToString())
            {
                var pDictionary = new Dictionary<string, object>();
                pDictionary.Add("eventId", "UIClicks:Settings:SfxOn");
                OktDirect.AnalyticsManager.RegisterEvent(OktAnalyticsEventType.Design, pDictionary);
            }
            else if (button == TRACKED_BUTTONS.SFX_OFF.ToString())
            {
                var pDictionary = new Dictionary<string, object>();
                pDictionary.Add("eventId", "UIClicks:Settings:SfxOff");
                OktDirect.AnalyticsManager.RegisterEvent(OktAnalyticsEventType.Design, pDictionary);

            }
            else if (button == TRACKED_BUTTONS.MUSIC_ON.ToString())
            {
                var pDictionary = new Dictionary<string, object>();
                pDictionary.Add("eventId", "UIClicks:Settings:MusicOn");
                OktDirect.AnalyticsManager.RegisterEvent(OktAnalyticsEventType.Design, pDictionary);
            }
            else if (button == TRACKED_BUTTONS.MUSIC_OFF.ToString())
            {
                var pDictionary = new Dictionary<string, object>();
                pDictionary.Add("eventId", "UIClicks:Settings:MusicOff");
                OktDirect.AnalyticsManager.RegisterEvent(OktAnalyticsEventType.Design, pDictionary);
            }
            else if (button == TRACKED_BUTTONS.GLOBAL_RANKING.ToString())
            {
                var pDictionary = new Dictionary<string, object>();
                pDictionary.Add("eventId", "UIClicks:Ranking:Country");
                OktDirect.AnalyticsManager.RegisterEvent(OktAnalyticsEventType.Design, pDictionary);
            }
            else if (button == TRACKED_BUTTONS.FRIENDS_RANKING.ToString())
            {
                var pDictionary = new Dictionary<string, object>();
                pDictionary.Add("eventId", "UIClicks:Ranking:Friends");
                OktDirect.AnalyticsManager.RegisterEvent(OktAnalyticsEventType.Design, pDictionary);
            }

            // A separate if, not part of the chain above, so the tab check runs for every click.
            // The id uses the raw button string: "Gift" gives "UIClicks:Tab:Gift".
            if (button == TRACKED_BUTTONS.Gift.ToString()
                || button == TRACKED_BUTTONS.Home.ToString()
                || button == TRACKED_BUTTONS.PreChallengeFriend.ToString()
                || button == TRACKED_BUTTONS.Profile.ToString()
                || button == TRACKED_BUTTONS.Ranking.ToString()
                || button == TRACKED_BUTTONS.Settings.ToString())
            {
                var pDictionary = new Dictionary<string, object>();
                pDictionary.Add("eventId", "UIClicks:Tab:" + button);
                OktDirect.AnalyticsManager.RegisterEvent(OktAnalyticsEventType.Design, pDictionary);
            }

            
                

        }

    }

    /// <summary>
    /// Needs two parameters: match type, then theme. They fill the placeholders {0} and {1} in that
    /// order, for example "PreferredTheme:&lt;match&gt;:&lt;theme&gt;".
    /// </summary>
    public void OnThemeSelected(ET eEvent, params object[] parameters)
    {
        if (parameters.Length > 1)
        {
            string matchType = parameters[0].ToString();
            string theme = parameters[1].ToString();

            var pDictionary = new Dictionary<string, object>();
            pDictionary.Add("eventId", "PreferredTheme:{0}:{1}".FormatString(matchType, theme));
            OktDirect.AnalyticsManager.RegisterEvent(OktAnalyticsEventType.Design, pDictionary);
        }
    }

    /// <summary>
    /// The first segment is "Logged" or "NotLogged", taken from OktDirect.Facebook.IsLogged at the
    /// moment of the call. The match type from parameter 0 follows it.
    /// </summary>
    public void OnMatchmakingStarted(ET eEvent, params object[] parameters)
    {
        if (parameters.Length > 0)
        {
            string matchType = parameters[0].ToString();
            string loginType = OktDirect.Facebook.IsLogged() ? "Logged" : "NotLogged";
            var pDictionary = new Dictionary<string, object>();
            pDictionary.Add("eventId", "PreferredTheme:{0}:{1}".FormatString(loginType, matchType));
            OktDirect.AnalyticsManager.RegisterEvent(OktAnalyticsEventType.Design, pDictionary);
        }
    }

    /// <summary>
    /// The language's ToString is appended with no separator, for example
    /// "UIClicks:Settings:LanguageChangedToEnglish".
    /// </summary>
    public void OnLanguageChanged(ET eEvent, params object[] parameters)
    {
        if(parameters.Length>0)
        {
            string language = parameters[0].ToString();

            var pDictionary = new Dictionary<string, object>();
            pDictionary.Add("eventId", "UIClicks:Settings:LanguageChangedTo{0}".FormatString(language));
            OktDirect.AnalyticsManager.RegisterEvent(OktAnalyticsEventType.Design, pDictionary);
        }
    }

    /// <summary>
    /// When the new country is null the event is dropped. A first choice has no old country: its id
    /// is sent as -1.
    /// </summary>
    public void OnCountryChanged(ET eEvent, params object[] parameters)
    {
        if (parameters.Length > 1)
        {
            // With the as operator, a parameter of the wrong type becomes null instead of
            // throwing.
            CountryData oldCountry = parameters[0] as CountryData;
            CountryData newCountry = parameters[1] as CountryData;

            if (newCountry == null)
            {
                return;
            }

            // The event id holds the countries' ids, the same in every language.
            int iOldCountryId = (oldCountry != null) ? oldCountry.Id : -1;

            var pDictionary = new Dictionary<string, object>();
            // A first choice of country 12 gives "Settings:-1:CountryChangedTo12", and a change
            // from 5 to 12 gives "Settings:5:CountryChangedTo12".
            pDictionary.Add("eventId", "Settings:{0}:CountryChangedTo{1}".FormatString(iOldCountryId, newCountry.Id));
            OktDirect.AnalyticsManager.RegisterEvent(OktAnalyticsEventType.Design, pDictionary);
            
        }
    }

    /// <summary>
    /// Not attached to an event in the constructor, so it runs only when called. It sends one
    /// Design record per tag, in array order. An empty array sends nothing, and a null array
    /// throws.
    /// </summary>
    public void OnSegmentSystemCalculated(string[] sTags)
    {
        for(int i=0; i<sTags.Length; i++)
        {
            string tag = sTags[i];
            var pDictionary = new Dictionary<string, object>();
            pDictionary.Add("eventId", "Player:Segment:{0}".FormatString(tag));
            OktDirect.AnalyticsManager.RegisterEvent(OktAnalyticsEventType.Design, pDictionary);
        }
    }
}
