/*
 * Keeps the local player's PlayerData in one static field and applies changes to it: login or
 * account creation, session check-in and check-out, energy regeneration, coins, experience,
 * rewards, gifts, power-up spending, and world and mission saves. Init subscribes handlers to
 * TriggerManager events, and these handlers drive most of the changes: pause, mission start,
 * complete and fail, tutorial, challenge end, sync data and panel wake. Stored records are checked
 * against their hash through the storage manager before they are used. SavePlayerProgress writes
 * the player and inventory locally and pushes them to the server when the player is synched.
 * Changes that must persist set m_bChanged, so CheckIn and CheckOut save only when something
 * changed.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Collections;

using Solmevio.JSON;
using Solmevio.Localization;
using Solmevio.Social.GameCenter;
using Solmevio.Persistency;
using Solmevio.Patterns;
using Solmevio.Trigger;
using Solmevio.Gameplay;
using Solmevio.Crypto;

using CodeStage.AntiCheat.ObscuredTypes;

using IoC;

using SimpleSQL;

/// <summary>
/// Player data manager.
/// </summary>
public class PlayerDataManager : SingletonClass<PlayerDataManager>, IInitialize {

    //----------------------
    // Variables
    //----------------------
    /// <summary>
    /// The player data.
    /// </summary>
    private static PlayerData m_pData = null;

    /// <summary>
    /// Cached key/value data parsed from the JSON given to SetPlayerCustomData. It stays null until
    /// a parse succeeds, and GetPlayerCustomData then refills it from PlayerPrefs.
    /// </summary>
    private static Hashtable m_pPlayerCustomData;
    /// <summary>
    /// PlayerPrefs key under which the raw custom-data JSON is kept, so it can be parsed again
    /// after a restart.
    /// </summary>
    private static string PREFS_CUSTOM_DATA_JSON = "PlayerCustomDataJson";

    /// <summary>
    /// The data sync manager. Responsable for dealing with server data sync.
    /// </summary>
    protected GameDataSynchronizationManager m_pDataSyncManager;

    /// <summary>
    /// The inventory manager. 
    /// Allow player to gain/loose items such as PowerUps and Times.
    /// </summary>
    protected InventoryManager m_pInventoryManager;

    /// <summary>
    /// If player progress changed in game process. This is controlled by Check in then Check out calls.
    /// </summary>
    protected bool m_bChanged = false;

    /// <summary>
    /// Is fresh session.
    /// </summary>
    protected bool m_bFreshSession = false;

    /// <summary>
    /// Backing field for DailyQuestion. While it is true, OnMissionStarted does not spend energy on
    /// non-challenge missions.
    /// </summary>
    protected bool m_bDailyQuestion;

    /// <summary>
    /// IoC processed encyrpter provider.
    /// </summary>
    [Inject]
    public IEncryption m_pEncryptionProvider { private get; set; }

    /// <summary>
    /// IoC processed model factory utility.
    /// Needed to get data from data manager.
    /// </summary>
    [Inject]
    public ModelFactoryUtility m_pModelFactoryUtility { private get; set; }

    /// <summary>
    /// IoC processed data manager.
    /// </summary>
    [Inject]
    public IOktDataManager m_pDataManager { private get; set; }

    /// <summary>
    /// IoC processed storage manager.
    /// Still uses SQLite.
    /// </summary>
    [Inject]
    public GameDataStorageManager m_pDataStorageManager { private get; set; }
    /// <summary>
    /// Non-silent gifts that ScheduleGift holds until OnPanelAfterWake sees the HomeWindow and
    /// hands them to GiveGift.
    /// </summary>
    protected List<GiftData> m_lGiftList = new List<GiftData>();
    public bool DailyQuestion {
        get { return m_bDailyQuestion; }
        set { m_bDailyQuestion = value; }
    }

    //----------------------
    // Instance Methods
    //----------------------

    public PlayerDataManager() {
        //Must call the ResolveSingleton so the singleton is initialized properly
        ResolveSingleton();
    }

    /// <summary>
    /// Only the instance reference is dropped, and its event handlers are detached through Clear.
    /// The static m_pData is kept, so a later instance resolves with the same player data.
    /// </summary>
    public static void ClearInstance() {
        if (m_pInstance != null) m_pInstance.Clear();
        m_pInstance = null;
    }

    /// <summary>
    /// Init runs only for the instance that becomes the singleton. A later instance built while one
    /// exists subscribes to no events. m_pData is created once and then reused across instances.
    /// </summary>
    public void ResolveSingleton() {
        if (m_pInstance == null) {
            Init();
            m_pInstance = this;
        }
        if (m_pData == null) {
            m_pData = new PlayerData();
        }
    }

    /// <summary>
    /// Must run after the [Inject] properties are set, because it uses the storage manager, data
    /// manager and model factory. The sync manager is built around the m_pData object that exists
    /// at this point.
    /// </summary>
    public void OnInject() {
        m_pDataStorageManager.CheckPlayerDataIntegrity();
        m_pDataSyncManager = new GameDataSynchronizationManager(m_pData, m_pDataManager, m_pModelFactoryUtility);
    }

    public static PlayerData Data {
        get {
            return m_pData;
        }
        set {
            m_pData = value;
        }
    }

    /// <summary>
    /// Gets the data.
    /// </summary>
    /// <returns>The data.</returns>
    public static PlayerData GetData() {
        return m_pData;
    }

    /// <summary>
    /// Initialize this instance.
    /// </summary>
    private void Init() {
        // All three obscured types report tampering to the same handler, which quits the
        // application.
        ObscuredInt.onCheatingDetected += OnCheatDetected;
        ObscuredLong.onCheatingDetected += OnCheatDetected;
        ObscuredString.onCheatingDetected += OnCheatDetected;

        TriggerManager.OnApplicationPause += OnApplicationPause;
        TriggerManager.OnMissionStarted += OnMissionStarted;
        TriggerManager.OnMissionComplete += OnMissionComplete;
        TriggerManager.OnMissionFail += OnMissionFail;
        TriggerManager.OnPlayerDataReloaded += OnPlayerDataReloaded;
        TriggerManager.OnTutorialCompleted += OnTutorialCompleted;
        TriggerManager.OnChallengeFinish += OnChallengeFinish;
        TriggerManager.OnDataToSyncReceived += OnDataToSyncReceived;
        TriggerManager.OnPanelAfterWake += OnPanelAfterWake;
        // This event goes through OktTriggerManager rather than TriggerManager, so Clear removes
        // it with RemoveEvent(this) instead of with -=.
        OktTriggerManager.AddEvent(TriggerManager.EVENT.OnMinigameStart.ToString(), OnMinigameStart);
    }

    /// <summary>
    /// PlayerData's definitions are initialised only once data is loaded. Otherwise this call does
    /// nothing.
    /// </summary>
    protected void InitDefs() {
        if (IsLoaded()) {
            GetData().InitDefs();
        }
    }

    /// <summary>
    /// Detaches the handlers attached in Init, but OnPanelAfterWake: the gifts scheduled during the preload
    /// (NodeInitialRequests) are handed over by that instance when the main scene's Home wakes.
    /// </summary>
    public void Clear() {
        ObscuredInt.onCheatingDetected -= OnCheatDetected;
        ObscuredLong.onCheatingDetected -= OnCheatDetected;
        ObscuredString.onCheatingDetected -= OnCheatDetected;

        TriggerManager.OnApplicationPause -= OnApplicationPause;
        TriggerManager.OnMissionStarted -= OnMissionStarted;
        TriggerManager.OnMissionComplete -= OnMissionComplete;
        TriggerManager.OnMissionFail -= OnMissionFail;
        TriggerManager.OnPlayerDataReloaded -= OnPlayerDataReloaded;
        TriggerManager.OnTutorialCompleted -= OnTutorialCompleted;
        TriggerManager.OnChallengeFinish -= OnChallengeFinish;
        TriggerManager.OnDataToSyncReceived -= OnDataToSyncReceived;
        OktTriggerManager.RemoveEvent(this);
    }

    /// <summary>
    /// Returns false instead of throwing when no PlayerData exists yet, so event handlers can use
    /// it as a guard.
    /// </summary>
    public bool IsLoaded() {
        if (Data != null) {
            return Data.IsLoaded();
        }
        return false;
    }

    /// <summary>
    /// Gets the data sync manager.
    /// </summary>
    /// <returns>The data sync manager.</returns>
    public GameDataSynchronizationManager GetDataSyncManager() {
        return m_pDataSyncManager;
    }

    /// <summary>
    /// Gets the inventory.
    /// </summary>
    /// <returns>The inventory.</returns>
    public InventoryManager GetInventory() {
        // The inventory is loaded lazily. Because LoadInventory throws for an unloaded player,
        // this getter also throws in that case.
        if (m_pInventoryManager == null) {
            LoadInventory();
        }

        return m_pInventoryManager;
    }

    /// <summary>
    /// Loads the inventory to check hashes.
    /// </summary>
    public void LoadInventory() {
        // The inventory rows are looked up by player id, so a player must be loaded before any
        // inventory access.
        if (!Data.IsLoaded()) {
            throw new Exception("Trying to get inventory from non loaded player");
        }
        List<Inventory> lInventory = m_pModelFactoryUtility.GetInventoryFromPlayer(m_pData.GetId());
        foreach (Inventory pInventory in lInventory) {
            // Each row whose stored hash does not match its fields keeps its item but has its
            // quantity set to 0, so the rest of the inventory still loads.
            if (!m_pDataStorageManager.IsHashValid(pInventory.ToDictonary(), pInventory.hash)) {
                Debug.LogWarning("Inventory Save not valid. Set item to zero: " + pInventory.item);
                pInventory.quantity = 0;
            }
        }

        m_pInventoryManager = new InventoryManager(m_pData.GetId(), lInventory);
    }

    public void ConsumeGift(long iId) {
        // The key joins the player id and the gift id, so the same gift id is tracked separately
        // for each local player. The stored value is the UTC tick count at the moment of
        // consumption.
        string sKey = "QG" + Data.GetId() + "c" + iId;
        PlayerPrefs.SetString(sKey, System.DateTime.UtcNow.Ticks.ToString());

        // The server is told about the consumption with no callback, so its result is not checked
        // here.
        GameWebService.GetInstance().CallProcessConsumeGift(iId, null);
    }

    public bool IsGiftConsumed(long iId) {
        // A gift id of 0 never counts as consumed, so such gifts always pass the local check in
        // GiveGift.
        if (iId == 0) { return false; }
        string sKey = "QG" + Data.GetId() + "c" + iId;
        return PlayerPrefs.HasKey(sKey);
    }

    /// <summary>
    /// Applies one reward by type and returns whether the type was handled. Only Energy,
    /// EnergyRefill, Coin and PowerUp are handled. Any other type changes nothing, fires no event
    /// and returns false.
    /// </summary>
    public bool GiveReward(ITEM_TYPE eRewardType, string sReward, int iQuantity) {
        bool bSuccess = true;
        if (eRewardType == ITEM_TYPE.Energy) {
            AddEnergy(iQuantity);
        }
        else if (eRewardType == ITEM_TYPE.EnergyRefill) {
            // EnergyRefill writes the maximum straight into PlayerData. It skips SetEnergy, so no
            // energy-refill event fires.
            GetData().SetEnergy(GetMaxEnergy());
        }
        else if (eRewardType == ITEM_TYPE.Coin) {
            AddCoin(iQuantity);
        }
        else if (eRewardType == ITEM_TYPE.PowerUp) {
            // Power-ups go to the inventory. GetInventory throws if the player is not loaded.
            SingletonClass<PlayerDataManager>.GetInstance().GetInventory().AddPowerup(sReward, iQuantity);
        }
        else {
            bSuccess = false;
        }

        if (bSuccess) {
            // The reward-received event fires only after the reward has been applied, and only for
            // handled types.
            SingletonClass<TriggerManager>.GetInstance().TriggerOnRewardReceived(eRewardType, sReward, iQuantity);
        }
        return bSuccess;
    }

    public bool GiveReward(IRewardItem pRewardItem) {
        return GiveReward(pRewardItem.GetRewardType(), pRewardItem.GetRewardName(), pRewardItem.GetRewardQuantity());
    }

    /// <summary>
    /// Grants each gift that is not yet recorded as consumed in PlayerPrefs, then records it both
    /// locally and on the server. A gift already recorded locally is only reported to the server
    /// again. The player is saved once after the loop.
    /// </summary>
    public void GiveGift(params GiftData[] vGiftData) {
        if (vGiftData != null && vGiftData.Length > 0) {
            RewardPopup pPopup = UIPopupManager.GetPopup<RewardPopup>(false);
            bool bShouldOpenPopup = false;
            for (int i = 0; i < vGiftData.Length; i++) {
                if (!IsGiftConsumed(vGiftData[i].GetGiftId())) {
                    // A GiftData already marked consumed, such as the VIP coin gift from
                    // CheckRewards, is not paid again. It is still recorded and can still be shown
                    // in the popup.
                    if (!vGiftData[i].IsConsumed()) {
                        GetInstance().GiveReward(vGiftData[i]);
                        vGiftData[i].Consume();
                    }

                    ConsumeGift(vGiftData[i].GetGiftId());

                    // Silent gifts are granted and recorded but never shown. The popup opens only
                    // if at least one new, non-silent gift was added.
                    if (pPopup != null && !vGiftData[i].IsSilent()) {
                        bShouldOpenPopup = true;
                        pPopup.AddReward(vGiftData[i]);
                    }
                }
                else {
                    GameWebService.GetInstance().CallProcessConsumeGift(vGiftData[i].GetGiftId(), null);
                }
            }
            SavePlayerProgress();
            if (bShouldOpenPopup && pPopup != null) {
                pPopup.Queue();
            }
        }
    }

    public bool IsFreshSession() {
        return m_bFreshSession;
    }

    public static int GetMaxEnergy() {
        return GameManager.GetSettings().GetMaxEnergyAllowed();
    }

    /// <summary>
    /// Clamps the amount to the range from 0 to the settings maximum. The refill event fires only
    /// when energy actually changed and reached the maximum. Example with max 5: old 4, amount 7
    /// gives 5 and fires the event. Old 5, amount 6 gives 5 and fires nothing.
    /// </summary>
    public void SetEnergy(int iAmount) {
        int iMaxEnegy = GetMaxEnergy();
        int iOldEnegy = GetData().GetEnergy();
        iAmount = Mathf.Clamp(iAmount, 0, iMaxEnegy);
        GetData().SetEnergy(iAmount);
        if (iAmount != iOldEnegy && iAmount >= iMaxEnegy) {
            SingletonClass<TriggerManager>.GetInstance().TriggerOnEnergyRefill();
        }
    }

    public bool CanAddEnergy() {
        return (m_pData.Energy < GetMaxEnergy());
    }

    /// <summary>
    /// When energy was full before spending, the refill clock starts now. Otherwise the existing
    /// refill time is kept, so regeneration already under way is not reset. The result never drops
    /// below 0.
    /// </summary>
    public void ConsumeEnergy(int iAmount) {
        if (GetData().IsEnergyFull()) {
            GetData().SetLatestRefill(System.DateTime.UtcNow);
        }
        int iMaxEnegy = GetMaxEnergy();
        GetData().Energy = Mathf.Clamp(m_pData.Energy - iAmount, 0, iMaxEnegy);
        // Marked changed, so that CheckOut saves the energy spent.
        m_bChanged = true;

        SingletonClass<TriggerManager>.GetInstance().TriggerOnEnergyConsumedEvent(iAmount);
    }

    /// <summary>
    /// Adds through SetEnergy, so the sum is capped at the maximum and can fire the refill event.
    /// </summary>
    public void AddEnergy(int iAmount, bool bResetNextReward = false) {
        SetEnergy(GetData().GetEnergy() + iAmount);
    }

    /// <summary>
    /// Adds the experience, then asks ExperienceSystem for the level that matches the new total.
    /// The return value is the number of levels gained, 0 if none.
    /// </summary>
    public int AddExperience(int iExperience) {
        int iCurrentLevel = GetData().GetLevel();
        int iCurrentExperience = GetData().GetExperience() + iExperience;
        int iNewLevel = ExperienceSystem.GetLevelForExp(iCurrentExperience, iCurrentLevel);

        GetData().SetExperience(iCurrentExperience);
        int iGain = iNewLevel - iCurrentLevel;
        if (iGain > 0) {
            GetData().SetLevel(iNewLevel);
            SingletonClass<TriggerManager>.GetInstance().TriggerOnPlayerLevelUp(iCurrentLevel, iNewLevel);

            // Every level passed pays its own reward. Example: going from level 3 to level 5 gives
            // the rewards of levels 4 and 5, in that order.
            for (int i = iCurrentLevel + 1; i <= iNewLevel; i++) {
                LevelData pLevelData = ExperienceSystem.GetLevelData(i);
                if (pLevelData != null) {
                    GiveReward(pLevelData);
                }
            }
            LevelUpPopup pPopup = UIPopupManager.GetPopup<LevelUpPopup>(false);
            if (pPopup != null) {
                pPopup.SetPlayerData(GetData());
                pPopup.Queue(-4);
            }
            // A level-up fills energy to the maximum by writing PlayerData directly, so no
            // energy-refill event fires.
            GetData().SetEnergy(GetMaxEnergy());
        }
        return iGain;
    }

    /// <summary>
    /// Does nothing for 0 or negative amounts. The balance is floored at 0, so spending 50 from 30
    /// coins leaves 0. The currency-change event receives the old and new values before the new
    /// value is stored.
    /// </summary>
    public void ConsumeCoin(int iAmount) {
        if (iAmount > 0) {
            int iCurrentCoin = GetData().GetCoin();

            int iNewValue = iCurrentCoin - iAmount;
            iNewValue = Math.Max(0, iNewValue);

            SingletonClass<TriggerManager>.GetInstance().TriggerOnSoftCurrencyChange(iCurrentCoin, iNewValue);

            GetData().SetCoin(iNewValue);
            // Marked changed, so that CheckOut saves the coins spent.
            m_bChanged = true;
            OktAudioList.Play("button-buy");
        }
    }

    /// <summary>
    /// Non-positive amounts are ignored. Unlike ConsumeCoin, this does not set m_bChanged, so
    /// callers save on their own.
    /// </summary>
    public void AddCoin(int iAmount) {
        if (iAmount > 0) {
            int iCurrentCoin = GetData().GetCoin();
            int iNewValue = iCurrentCoin + iAmount;
            iNewValue = Math.Max(0, iNewValue);

            SingletonClass<TriggerManager>.GetInstance().TriggerOnSoftCurrencyChange(iCurrentCoin, iNewValue);

            GetData().SetCoin(iNewValue);
        }
    }

    /// <summary>
    /// Starts a fresh session when the time since the last logout is longer than the session length
    /// in the settings. The flag is cleared only by CheckOut. When no GameManager exists, nothing
    /// happens.
    /// </summary>
    public void CheckUniqueSession() {
        long m_lDelta = 0;
        m_lDelta = System.DateTime.UtcNow.Ticks - m_pData.LastLogout;
        TimeSpan pTimeSpan = new TimeSpan(m_lDelta);
        if (GameManager.GetInstance() != null && pTimeSpan.TotalSeconds > GameManager.GetInstance().GetSettingsData().GetSessionLenght()) {
            m_bFreshSession = true;
            SingletonClass<TriggerManager>.GetInstance().TriggerOnUniqueSessionStarted();
        }
    }

    /// <summary>
    /// Runs at load and whenever the app resumes. Session detection uses LastLogout, so it runs
    /// before LastLogin is overwritten. Energy regeneration and VIP rewards are then applied for
    /// the time spent away.
    /// </summary>
    public void CheckIn() {
        CheckUniqueSession();
        m_pData.LastLogin = System.DateTime.UtcNow.Ticks;

        // Adds the tick difference between this login and the last logout to PlayerData's play
        // time.
        GetData().AddPlayTime(GetData().LastLogin - GetData().LastLogout);
        CheckEnergyRefill();
        CheckRewards();

        if (QuizGameSaver.IsShowTrialExpired()) {
            if (GameManager.GetInstance().IsReady()) {
                ShowTrialExpiredPopup();
            } else {
                // If the game context is not ready yet, the popup is delayed until
                // OnGameContextLoaded, which unsubscribes itself so the popup is shown once.
                TriggerManager.OnGameContextLoaded += OnGameContextLoaded;
            }
        }

        // Saves only if this check-in changed something, such as regenerated energy or a paid VIP
        // reward.
        if (m_bChanged) {
            SavePlayerProgress();
        }
    }

    /// <summary>
    /// Runs when the app pauses. It ends the session flag and adds the ticks from the last login to
    /// this logout into play time.
    /// </summary>
    public void CheckOut() {
        m_bFreshSession = false;
        m_pData.LastLogout = System.DateTime.UtcNow.Ticks;

        GetData().AddPlayTime(GetData().LastLogout - GetData().LastLogin);

        if (m_bChanged) {
            SavePlayerProgress();
        }
    }

    public void CheckRepCountrySelected() {
        // A country id of 0 or less means none is chosen. The selection popup is queued with
        // priority 10.
        if (m_pData.RepresentingCountryId <= 0) {
            //Is ignored. This mean that this is the first time the player logged into the server
            //so there is no rep country selected yet.
            //Ask player to do so.
            SingletonClass<TriggerManager>.GetInstance().TriggerOnNoRepCountry();
            SelectCountryPopup pPopup = UIPopupManager.GetPopup<SelectCountryPopup>(false);
            pPopup.Queue(10);
        }
    }

    public void CheckSeasonRewards() {
        // SeasonReward holds a JSON object that may contain "coin" and "power_up" counts. It is
        // cleared and saved after payout, so the same season reward is granted only once.
        if (m_pData.SeasonReward != null && m_pData.SeasonReward != string.Empty) {
            JsonObjectHelper pJsonHelper = new JsonObjectHelper(m_pData.SeasonReward);

            List<GiftData> lGifts = new List<GiftData>();
            if (pJsonHelper.ContainsKey("coin")) {
                // A key present with a value GetInt cannot read yields -1. AddCoin ignores that,
                // and a power-up count of -1 runs the loop zero times.
                int iCoin = pJsonHelper.GetInt("coin", -1);
                GiftData pGift = new GiftData(ITEM_TYPE.Coin, ITEM_TYPE.Coin.ToString(), iCoin);
                lGifts.Add(pGift);
            }

            if (pJsonHelper.ContainsKey("power_up")) {
                int iPowerUp = pJsonHelper.GetInt("power_up", -1);
                Dictionary<POWER_UP, int> dPowerUpCount = new Dictionary<POWER_UP, int>();
                // Each power-up unit picks a random type (UNKNOWN is none), and the picks are grouped per
                // type. For example, 3 units could become two of one type and one of another.
                POWER_UP[] vPowerUps = Array.FindAll(UtilityScript.GetEnumValues<POWER_UP>(), e => e != POWER_UP.UNKNOWN);
                // Power-ups are drawn from the POWER_UP values except UNKNOWN, one random draw per
                // unit counted.
                for (int i = 0; i < iPowerUp; i++) {
                    POWER_UP ePowerUp = UtilityScript.GetRandomValue(vPowerUps);
                    if (dPowerUpCount.ContainsKey(ePowerUp)) {
                        dPowerUpCount[ePowerUp]++;
                    }
                    else {
                        dPowerUpCount.Add(ePowerUp, 1);
                    }
                }
                foreach(KeyValuePair<POWER_UP, int> pItem in dPowerUpCount){
                    GiftData pGift = new GiftData(ITEM_TYPE.PowerUp, pItem.Key.ToString(), pItem.Value);
                    lGifts.Add(pGift);
                }
            }
            //Give Rewards
            for (int i = 0; i < lGifts.Count; i++) {
                // Season gifts go through GiveReward directly, so they are not recorded through
                // ConsumeGift and are not checked against PlayerPrefs.
                GetInstance().GiveReward(lGifts[i]);
            }

            m_pData.SeasonReward = string.Empty;
            SavePlayerProgress();
            //Show Rewards
            RewardPopup pPopup = UIPopupManager.GetPopup<RewardPopup>(false);
            pPopup.AddReward(lGifts.ToArray());
            pPopup.Queue();
        }
    }

    /// <summary>
    /// Pays VIP coins for each full reward interval passed since the latest reward date. Normal
    /// subscriptions get nothing. A latest reward of 0 means none was ever paid, so exactly one
    /// reward is paid at once.
    /// </summary>
    public void CheckRewards() {
        //Only check for rewards on vip plans
        PLAYER_SUBSCRIPTION eSubscription = GetData().GetSubscription();
        if (eSubscription == PLAYER_SUBSCRIPTION.Normal) { return; }
        int iVipRewardCoolDown = GameManager.GetSettings().GetWeeklyVipRewardInterval();
        DateTime stNow = DateTime.UtcNow;
        DateTime stLatest = GetData().GetLatestRewardDate();
        float fCountReward;
        if (GetData().GetLatestReward() == 0) {
            fCountReward = 1;
        }
        else {
            fCountReward = CalculateRewardGain(stLatest, stNow, iVipRewardCoolDown);
        }
        if (fCountReward >= 1) {
            m_bChanged = true;
            // One reward is paid per whole interval passed. The fractional part of the elapsed
            // intervals is kept as progress toward the next one.
            int iNumber = Mathf.FloorToInt(fCountReward);
            float fRemainder = fCountReward - iNumber;     //The remainder must be restored as cooldown
            int iVipRewardCoin = GameManager.GetSettings().GetWeeklyVipRewardCoin();
            // The coin amount is the per-interval coin setting multiplied by the number of whole
            // intervals. Example: 1.5 intervals gives one payment.
            GiftData pGift = new GiftData(ITEM_TYPE.Coin, ITEM_TYPE.Coin.ToString(), iVipRewardCoin * iNumber);
            GiveReward(pGift);
            // Because the gift is paid here and then marked consumed, it is only shown later.
            // GiveGift skips GiveReward for an already-consumed GiftData.
            pGift.Consume();
            ScheduleGift(pGift);

            // The fraction is kept by moving the reward date back. Example: interval 604800 s and
            // 1.5 intervals passed, so the latest reward becomes now minus 302400 s, and the next
            // payment comes half an interval sooner.
            stLatest = stNow.Subtract(TimeSpan.FromSeconds(fRemainder * iVipRewardCoolDown));
            GetData().SetLatestReward(stLatest);

        }
        else {
        }
    }

    /// <summary>
    /// Adds one energy for each full cooldown passed since the last refill time. Without settings
    /// it does nothing.
    /// </summary>
    public void CheckEnergyRefill() {
        if (GameManager.GetSettings() == null) { return; }
        int iEnergyCoolDown = GameManager.GetSettings().GetEnergyCooldown();
        int iMaxEnergyAllowed = GameManager.GetSettings().GetMaxEnergyAllowed();

        DateTime stNow = DateTime.UtcNow;
        DateTime stLatest = GetData().GetLatestRefillDate();
        float fCountEnegy = CalculateRewardGain(stLatest, stNow, iEnergyCoolDown);
        if (fCountEnegy >= 1) {
            m_bChanged = true;
            int iNumber = Mathf.FloorToInt(fCountEnegy);
            float fRemainder = fCountEnegy - iNumber;     //The remainder must be restored as cooldown
            // Example: cooldown 300 s and 750 s elapsed gives 2.5, so 2 energy are added. The
            // refill time then becomes now minus 150 s, unless energy is now at the maximum.
            AddEnergy(iNumber);

            if (GetData().GetEnergy() >= iMaxEnergyAllowed) {
                //Player already got max energy no need for further cool down (As soon as he drops below max energy, he will start regenerating again)
                stLatest = stNow;
            }
            else {
                stLatest = stNow.Subtract(TimeSpan.FromSeconds(fRemainder * iEnergyCoolDown));
            }
            GetData().SetLatestRefill(stLatest);
        }
        else {
        }
    }

    /// <summary>
    /// Does nothing if a GenericPopup is already current, so repeated check-ins do not stack it.
    /// Closing the popup clears the saved flag, so the popup does not come back.
    /// </summary>
    public static void ShowTrialExpiredPopup() {
        if (UIPopupManager.GetInstance().GetCurrentPopup() is GenericPopup) {

            return;
        }
        GenericPopup pPopup = GenericPopup.Spawn();
        pPopup.SetDescription("(wip) Acabou a trial. Gostaria de ser VIP? (wip)");
        pPopup.SetTitle("(wip) Trial Expirado");
        pPopup.SetLabelConfirm("ok");
        pPopup.SetLabelCancel("cancel");
        pPopup.Open();
        pPopup.SetOnCloseDelegate(() => {
            QuizGameSaver.SetShowTrialExpired(false);
        });
    }

    /// <summary>
    /// Only when PlayerData reports that the trial started does this reset LastLogin, reinitialise
    /// definitions, fire the trial-start event and save.
    /// </summary>
    public void ActiveTrial() {
        if (GetData().ActiveTrial()) {
            GetData().LastLogin = System.DateTime.UtcNow.Ticks;

            GetData().InitDefs();
            SingletonClass<TriggerManager>.GetInstance().TriggerOnVipTrialStart();

            SavePlayerProgress();
        }
    }

    /// <summary>
    /// Only for a VIP player. Removing VIP also sets energy to the settings maximum through
    /// SetEnergy, which may fire the refill event.
    /// </summary>
    public void DeactiveVip() {
        if (Data.IsVIP()) {
            Data.SetVIP(false);
            SetEnergy(GameManager.GetSettings().GetMaxEnergyAllowed());

            SingletonClass<TriggerManager>.GetInstance().TriggerOnVipFinish();
        }
    }

    /// <summary>
    /// Returns how many cooldown periods fit between the two times, as a float. It returns 0 when
    /// now is not after the last fill or when the cooldown is 0 or negative. Example: 750 s elapsed
    /// with a 300 s cooldown gives 2.5.
    /// </summary>
    protected static float CalculateRewardGain(DateTime stLatestFill, DateTime stNow, int iCooldown) {
        float fCount = 0;
        if (stNow <= stLatestFill) {
            fCount = 0;
        }
        else if (iCooldown <= 0) {
            fCount = 0;
        }
        else {
            TimeSpan pDelta = stNow - stLatestFill;
            float fTotalSecs = (float)pDelta.TotalSeconds;
            fCount = (float)fTotalSecs / iCooldown;
        }
        return fCount;
    }

    /// <summary>
    /// True once at least DAILY_QUESTION_COOLDOWN seconds have passed since the last daily question
    /// was taken.
    /// </summary>
    public bool CanOfferDailyQuestion() {
        DateTime stNow = DateTime.UtcNow;
        DateTime stLatestDate = m_pData.GetLastDailyQuestionDate();

        TimeSpan pDelta = stNow - stLatestDate;
        float fTotalSecs = (float)pDelta.TotalSeconds;
        return ((float)Defs.DAILY_QUESTION_COOLDOWN - fTotalSecs) <= 0;
    }

    /// <summary>
    /// Records the time only. Nothing is saved here, so the time persists with the next
    /// SavePlayerProgress.
    /// </summary>
    public void ConsumeDailyQuestion() {
        GetData().LastDailyQuestion = System.DateTime.UtcNow.Ticks;
    }

    /// <summary>
    /// Gets the power up consume mode to inform usable method of PowerUp.
    /// </summary>
    /// <returns>The power up consume mode.</returns>
    /// <param name="ePowerUp">Power up type.</param>
    public POWER_UP_CONSUME_MODE GetPowerUpConsumeMode(POWER_UP ePowerUp) {
        // Checked in priority order: free during a running tutorial, then from inventory if one is
        // held, then bought with coins if the cost is affordable. Otherwise it is unavailable.
        POWER_UP_CONSUME_MODE eRet = POWER_UP_CONSUME_MODE.Unavailable;
        if (Tutorial.IsRunning()) {
            eRet = POWER_UP_CONSUME_MODE.Free;
        }
        if (eRet == POWER_UP_CONSUME_MODE.Unavailable && GetInventory() != null && GetInventory().GetPowerupAvailable(ePowerUp) > 0) {
            eRet = POWER_UP_CONSUME_MODE.Inventory;
        }
        if (eRet == POWER_UP_CONSUME_MODE.Unavailable) {
            int iCost = GameManager.GetSettings().GetPowerupCost(ePowerUp);
            if (GetData().GetCoin() >= iCost) {
                eRet = POWER_UP_CONSUME_MODE.Coin;
            }
        }
        return eRet;
    }

    /// <summary>
    /// Consumes the power up.
    /// </summary>
    /// <returns><c>true</c>, if power up was consumed, <c>false</c> otherwise.</returns>
    /// <param name="ePowerUp">Power up type.</param>
    public bool ConsumePowerUp(POWER_UP ePowerUp) {
        // Free mode returns true without spending anything. Coin mode goes through ConsumeCoin, so
        // the change is flagged for saving.
        bool bRet = true;
        POWER_UP_CONSUME_MODE eMode = GetPowerUpConsumeMode(ePowerUp);
        if (eMode == POWER_UP_CONSUME_MODE.Unavailable) {
            bRet = false;
        }
        else if (eMode == POWER_UP_CONSUME_MODE.Inventory) {
            GetInventory().ConsumePowerup(ePowerUp, 1);
        }
        else if (eMode == POWER_UP_CONSUME_MODE.Coin) {
            int iCost = GameManager.GetSettings().GetPowerupCost(ePowerUp);
            ConsumeCoin(iCost);
            SingletonClass<TriggerManager>.GetInstance().TriggerOnCoinConsumedEvent(iCost, "PowerUp", ePowerUp.ToString());
        }
        return bRet;
    }

    /// <summary>
    /// Gets the world save.
    /// </summary>
    /// <returns>The world save, or null if none exists or its hash is not valid.</returns>
    /// <param name="iWorldId">World identifier.</param>
    public Worldsave GetWorldSave(long iWorldId) {
        // A save whose stored hash does not match its fields is treated the same as a missing
        // save.
        Worldsave pSave = m_pModelFactoryUtility.GetPlayerWorldSave(m_pData.GetId(), iWorldId);
        if (pSave != null && m_pDataStorageManager.IsHashValid(pSave.ToDictonary(), pSave.hash)) {
            return pSave;
        }
        return null;
    }

    /// <summary>
    /// Gets the mission save.
    /// </summary>
    /// <returns>The mission save, or null if none exists or its hash is not valid.</returns>
    /// <param name="iMissinoId">Mission identifier.</param>
    public Missionsave GetMissionSave(long iMissinoId) {
        Missionsave pSave = m_pModelFactoryUtility.GetPlayerMissionSave(m_pData.GetId(), iMissinoId);
        if (pSave != null && m_pDataStorageManager.IsHashValid(pSave.ToDictonary(), pSave.hash)) {
            return pSave;
        }
        return null;
    }

    public List<Missionsave> GetMissionSaves() {
        // Unlike GetWorldSave and GetMissionSave, this list comes straight from the model factory,
        // without a hash check.
        List<Missionsave> pSaves = m_pModelFactoryUtility.GetPlayerMissionSaveList(m_pData.GetId(), false);
        return pSaves;
    }

    /// <summary>
    /// Save the new world data.
    /// </summary>
    /// <param name="pWorld">World to unlock.</param>
    public void UnlockWorld(WorldData pWorld) {
        // Builds a new record with 0 stars rather than reading the existing one, and hands it to
        // the storage manager marked as changed.
        Worldsave pSave = new Worldsave();
        pSave.player_id = m_pData.GetId();
        pSave.world_id = pWorld.GetWorldId();
        pSave.stars = 0;
        pSave.changed = 1;
        pSave = m_pDataStorageManager.SaveWorldProgress(pSave, true);
    }

    public void SetCanUnlockWorld(WorldData pWorld) {
        long iWorldId = pWorld.GetWorldId();
        // Reuses the existing record when it passes the hash check. Otherwise it starts a new one
        // for this player and world. CanUnlockWorld later reads the requisite_complete flag back.
        Worldsave pSave = GetWorldSave(iWorldId);
        if (pSave == null) {
            pSave = new Worldsave();
            pSave.player_id = m_pData.GetId();
            pSave.world_id = iWorldId;
        }
        pSave.requisite_complete = 1;
        m_pDataStorageManager.SaveWorldProgress(pSave, true);
    }

    public bool CanUnlockWorld(WorldData pWorld) {
        bool bCanUnlock = false;
        if (pWorld != null) {
            Worldsave pSave = GetWorldSave(pWorld.GetWorldId());
            if (pSave != null && pSave.requisite_complete == 1) {
                bCanUnlock = true;
            }

        }
        return bCanUnlock;
    }

    /// <summary>
    /// Saves the world progress.
    /// </summary>
    /// <returns>The world progress.</returns>
    /// <param name="iId">World ID.</param>
    /// <param name="iStars">Stars count.</param>
    public Worldsave SaveWorldProgress(long iId, int iStars) {
        // Reads the record straight from the model factory without a hash check, so an existing
        // row is updated in place. The stars value replaces the old one rather than keeping the
        // higher value.
        Worldsave pSave = m_pModelFactoryUtility.GetPlayerWorldSave(m_pData.GetId(), iId);
        if (pSave == null) {
            pSave = new Worldsave();
            pSave.player_id = m_pData.GetId();
            pSave.world_id = iId;
        }
        pSave.stars = iStars;
        pSave.changed = 1;
        pSave = m_pDataStorageManager.SaveWorldProgress(pSave, true);
        return pSave;
    }

    /// <summary>
    /// Saves the mission progress.
    /// </summary>
    /// <returns>The mission progress.</returns>
    /// <param name="iId">Mission Id.</param>
    /// <param name="iStars">Stars count.</param>
    /// <param name="iScore">Score.</param>
    public Missionsave SaveMissionProgress(long iId, int iStars, int iScore) {
        // The stars and score replace any stored values as given. The caller decides whether the
        // new result is better.
        Missionsave pSave = m_pModelFactoryUtility.GetPlayerMissionSave(m_pData.GetId(), iId);
        if (pSave == null) {
            pSave = new Missionsave();
            pSave.player_id = m_pData.GetId();
            pSave.mission_id = iId;
        }
        pSave.stars = iStars;
        pSave.score = iScore;
        pSave.changed = 1;
        pSave = m_pDataStorageManager.SaveMissionProgress(pSave, true);
        return pSave;
    }

    /// <summary>
    /// The flag is cleared first. Then the PlayerData is copied into a fresh Player model and
    /// stored, and the inventory is saved. A server push happens only for a player already synched
    /// with the server.
    /// </summary>
    public void SavePlayerProgress() {
        m_bChanged = false;

        Player pPlayer = new Player();
        m_pData.ToModel(pPlayer);
        pPlayer = m_pDataStorageManager.SavePlayerProgress(pPlayer, true);
        SaveInventory();
        if (m_pData.IsSynched()) {
            m_pDataSyncManager.SyncPlayerProgressWithServer(true);
        }
    }

    public void SaveInventory() {
        // If the inventory was never loaded, there is nothing to write and the call does nothing.
        if (m_pInventoryManager != null) {
            List<Inventory> lInventory = m_pInventoryManager.ToInventoryList();
            foreach (Inventory pInventory in lInventory) {
                m_pDataStorageManager.SavePlayerInventory(pInventory);
            }
        }
    }

    /// <summary>
    /// Gets the account user identifier.
    /// </summary>
	/// <returns>Account UID in string format.</returns>
    public string GetAccountUid() {
        // The account is the device's: its uid is the device's unique identifier.
        string sUid = SystemInfo.deviceUniqueIdentifier;
        return sUid;
    }

    /// <summary>
    /// The order matters. Definitions need loaded data, CheckIn applies the offline energy and VIP
    /// rewards, and the inventory is loaded afterwards. The final SetEnergy re-clamps the stored
    /// energy to the current maximum and can fire the refill event.
    /// </summary>
    private void LoadPlayerData(Player pData) {
        m_pData.FromModel(pData);
        m_pData.SetIsPlayer(true);
        InitDefs();
        CheckIn();
        LoadInventory();
        SetEnergy(m_pData.GetEnergy());
        QuizGameSaver.AddSessionCountToday();
    }

    /// <summary>
    /// Gets the player identity.
    /// </summary>
    /// <returns>The player identity.</returns>
    public Player GetPlayerIdentity() {
        Player pPlayer = new Player();
        pPlayer.device_uid = SystemInfo.deviceUniqueIdentifier;
        pPlayer.device_model = SystemInfo.deviceModel;
        pPlayer.device_os = SystemInfo.operatingSystem;

        // The identity uid is the device identifier, the same value GetAccountUid returns.
        pPlayer.uid = pPlayer.device_uid;

        pPlayer.current_version = Defs.GAME_VERSION_NUMBER + "." + Defs.VERSION_NAME;
        return pPlayer;
    }

    /// <summary>
    /// Creates the account with client data,
    /// </summary>
    /// <returns>The account.</returns>
    public PlayerData CreateAccount() {
        Player pPlayer = GetPlayerIdentity();
        pPlayer.sku_id = 1;
        pPlayer.title = "new";
        string sTimeTick = System.DateTime.UtcNow.Ticks.ToString();
        // The default name is the literal prefix plus three digits of the current tick count: the
        // three before the last digit. Example: ticks ending in 4567 give 456.
        pPlayer.name = "Convidado " + sTimeTick.Substring(sTimeTick.Length - 4, 3);
        pPlayer.install_version = Defs.GAME_VERSION_NUMBER + "." + Defs.VERSION_NAME;
        pPlayer.language = Lokaki.GetCurrentLanguage().ToString();
        pPlayer.synched = 0; //set not synched
        pPlayer.coins = GameManager.GetSettings().GetPlayerStartCoin();
        pPlayer.energy = GameManager.GetSettings().GetMaxEnergyAllowed();
        pPlayer.trialtimespan = 0;
        DateTime stNow = DateTime.UtcNow;
        string sTickNow = stNow.Ticks.ToString();
        pPlayer.last_login = sTickNow;
        pPlayer.first_login = sTickNow;
        pPlayer.last_refill = sTickNow;
        pPlayer.uid = GetAccountUid();
        if (m_pData.GetFacebookData() != null) {
            pPlayer.fb_id = m_pData.GetFacebookData().fbId;
            pPlayer.image_url = m_pData.GetFacebookData().url;
            pPlayer.name = m_pData.GetFacebookData().name;
        }
        OktSocialGameCenter pGameCenter = OktDirect.GameCenter;
        if (pGameCenter != null && pGameCenter.IsAuthenticated()) {
            // The Game Center name replaces the default name. It also replaces any name when no
            // Facebook data is present.
            if (pPlayer.name.Contains("Convidado") || m_pData.GetFacebookData() == null) {
                pPlayer.name = pGameCenter.GetPlayerName();
            }
        }
        //Generate the Hash
        pPlayer.hash = m_pDataStorageManager.GenerateHash(pPlayer.ToDictonaryAlternative());
        pPlayer = m_pDataStorageManager.SavePlayerData(pPlayer);
        LoadPlayerData(pPlayer);

        return m_pData;
    }

    /// <summary>
    /// Processes the login.
    /// </summary>
    /// <returns><c>true</c>, if login was processed, <c>false</c> otherwise.</returns>
    public bool ProcessLogin() {
        bool bIsLoginScucess = false;
        Player pPlayerIdentity = GetPlayerIdentity();
        // Looks up a stored player by the device identity. No match leaves the login failed, and
        // CreateAccount is the other way to get a loaded player.
        Player pStoredPlayer = m_pModelFactoryUtility.SearchPlayerByHisIdentity(pPlayerIdentity);
        if (pStoredPlayer != null) {
            if (m_pDataStorageManager.IsHashValid(pStoredPlayer.ToDictonaryAlternative(), pStoredPlayer.hash)) {
                bIsLoginScucess = true;
                pStoredPlayer.uid = pPlayerIdentity.uid;
                // LoadPlayerData already runs CheckIn, which includes this session check. The
                // extra call can fire the unique-session event a second time.
                LoadPlayerData(pStoredPlayer);
                CheckUniqueSession();
            }
            else {
                pStoredPlayer.uid = string.Empty;//Invalidates the UID, might not be valid for this user.
                pStoredPlayer.device_uid = string.Empty;//Invalidates device UID because of no match.   
                m_pDataStorageManager.SavePlayerData(pStoredPlayer);
                Debug.LogWarning("Player Hash Not Valid");
            }
        }
        return bIsLoginScucess;
    }

    public void Logout() {
        // The inventory is dropped, so the next GetInventory loads the rows of whichever player is
        // loaded next.
        Data.Unload();
        m_pInventoryManager = null;
    }

    public bool SyncAccount(GameDataSynchronizationManager.GameDataSynchronizationCallback pCallback = null) {
        return m_pDataSyncManager.VerifyAccount(m_pData, pCallback);
    }

    public void RequestServerData(GameDataSynchronizationManager.GameDataSynchronizationCallback pCallback = null) {
        m_pDataSyncManager.RequestPlayerProgress(m_pData, pCallback);
    }

    protected void OnGameContextLoaded(TriggerManager.EVENT eEvent, params object[] parameters) {
        TriggerManager.OnGameContextLoaded -= OnGameContextLoaded;
        ShowTrialExpiredPopup();
    }
    //--------------------
    // Protected Methods
    //--------------------
    protected void OnApplicationPause(TriggerManager.EVENT eEvent, params object[] parameters) {
        // The first parameter is the pause flag. Pausing checks out and resuming checks in, but
        // only while a player is loaded.
        bool bIsPaused = (bool)parameters[0];
        if (IsLoaded()) {
            if (bIsPaused) {
                CheckOut();
            }
            else {
                CheckIn();
            }
        }
    }

    protected void OnMissionStarted(TriggerManager.EVENT eEvent, params object[] parameters) {
        // Only the Start consume mode charges here. Challenges cost coins, and only when the
        // active challenge is new or is being set up as a rematch. Other missions cost one energy
        // unless a daily question is running.
        ENERGY_CONSUME_MODE eMode = GameManager.GetSettings().GetEnergyConsumeMode();
        if (eMode == ENERGY_CONSUME_MODE.Start) {
            MissionData pMissionData = (MissionData)parameters[0];
            if (pMissionData != null && pMissionData.GetMissionType() == MISSION_TYPE.Challenge) {
                CHALLENGE_STATE eChallengeState = MultiplayerManager.GetInstance().GetActiveChallenge().GetState();
                if (eChallengeState == CHALLENGE_STATE.NONE || eChallengeState == CHALLENGE_STATE.SETUP_REMATCH) {
                    int iCost = GameManager.GetSettings().GetMultiplayerPlayPrice();
                    SingletonClass<TriggerManager>.GetInstance().TriggerOnCoinConsumedEvent(iCost, "Challenge", "ChallengeCost");
                    ConsumeCoin(iCost);
                }
            } else {
                if (!DailyQuestion) {
                    ConsumeEnergy(1);
                }
            }
        }
    }

    protected void OnMissionComplete(TriggerManager.EVENT eEvent, params object[] parameters) {
        bool bSuccess = false;
        bool bShowReward = false;
        // The parameters are read by position: the mission data, a success flag and a show-reward
        // flag. Missing or mistyped entries fall back to false.
        if (parameters.Length > 1 && parameters[1] is bool) {
            bSuccess = (bool)parameters[1];
        }
        if (parameters.Length > 2 && parameters[2] is bool) {
            bShowReward = (bool)parameters[2];
        }

        if (parameters.Length > 0 && parameters[0] is MissionData) {
            MissionData pMission = (MissionData)parameters[0];
            // Challenge missions are settled in OnChallengeFinish, so they get no unlocks or
            // rewards here.
            if (pMission.GetMissionType() == MISSION_TYPE.Challenge) {
                return;
            }
            WorldData pWorldData = SinglePlayerModeManager.GetInstance().GetSelectedWorld();
            if (pWorldData != null) {
                MissionData pNextMissionData = pWorldData.GetNextMission(pMission);
                // The next mission is unlocked by giving it 0 stars, but only if it is still
                // locked. With no next mission and rewards shown, the world counts as completed.
                if (pNextMissionData != null && !pNextMissionData.IsUnlocked()) {
                    pNextMissionData.SetStars(0);
                    SingletonClass<TriggerManager>.GetInstance().TriggerOnMissionUnlocked(pNextMissionData);
                }
                if (OktDirect.GameCenter != null) {
                    OktDirect.GameCenter.PushAchievement("ACHIEVEMENT_ID_PLACEHOLDER", 1);
                }
                if (bShowReward && pNextMissionData == null) {
                    SingletonClass<TriggerManager>.GetInstance().TriggerOnWorldCompleteEvent(pWorldData);
                }
            }
            if (bShowReward && pMission.GetRewardQuantity() > 0) {
                bool bCanGiveReward = false;
                // Only PowerUp, Coin and Energy rewards with a positive quantity are paid and
                // shown. The popup is queued with priority -3.
                if ((pMission.GetRewardType() == ITEM_TYPE.PowerUp ||
                    pMission.GetRewardType() == ITEM_TYPE.Coin ||
                    pMission.GetRewardType() == ITEM_TYPE.Energy) &&
                    bShowReward) {
                    bCanGiveReward = true;
                }
                if (bCanGiveReward) {
                    bool bSuccessReward = GiveReward(pMission);
                    if (bSuccessReward) {
                        RewardPopup pRewardPopup = UIPopupManager.GetPopup<RewardPopup>(false);
                        if (pRewardPopup != null) {
                            pRewardPopup.AddReward(pMission);
                            pRewardPopup.Queue(-3);
                        }
                    }
                }
            }
        }
    }

    protected void OnMissionFail(TriggerManager.EVENT eEvent, params object[] parameters) {
        ENERGY_CONSUME_MODE eMode = GameManager.GetSettings().GetEnergyConsumeMode();
        // In Losing mode the energy is taken on failure instead of at mission start.
        if (eMode == ENERGY_CONSUME_MODE.Losing) {
            ConsumeEnergy(1); 
        }
    }

    protected void OnPlayerDataReloaded(TriggerManager.EVENT eEvent, params object[] parameters) {
        // The first parameter tells whether the reloaded data belongs to the local player. Only
        // then is the inventory reloaded.
        if (parameters != null && parameters.Length > 0 && parameters[0] is bool) {
            bool bIsPlayer = (bool)parameters[0];
            if (bIsPlayer) {
                LoadInventory();
            }
        }
    }

    protected void OnTutorialCompleted(TriggerManager.EVENT eEvent, params object[] parameters) {
        if (parameters != null && parameters.Length > 0 && parameters[0] is TUTORIAL_TYPE) {
            TUTORIAL_TYPE eType = (TUTORIAL_TYPE)parameters[0];
            GetData().GetTutorialData().SetCompleted(eType, true);
            SingletonClass<PlayerDataManager>.GetInstance().SavePlayerProgress();
        }
    }

    /// <summary>
    /// Always adds one challenge and one play, then records exactly one of win, lose or draw.
    /// Returns true only when this player is the winner of a non-draw.
    /// </summary>
    public bool UpdateChallengeStats(ChallengeData pChallenge){
        Data.PlayerStats.AddChallenge(1);
        Data.PlayerStats.AddPlayCount(1);

        if (!pChallenge.IsDraw()) {
            if (Data.GetId() == pChallenge.GetWinnerId()) {
                Data.PlayerStats.AddWin(1);
                return true;
            }else{
                Data.PlayerStats.AddLose(1);
            }
        }else{
            Data.PlayerStats.AddDraw(1);
        }
        return false;
    }

    protected void OnChallengeFinish(TriggerManager.EVENT eEvent, params object[] parameters) {
        if (parameters != null && parameters.Length > 0 && parameters[0] is ChallengeData) {
            ChallengeData pChallenge = (ChallengeData)parameters[0];

            int iScore = 0;
            // Score counts only for won challenges, and includes the previous challenge when it
            // was won too. Example: winning this one with 120 and losing the last one posts 120.
            // Nothing is posted when the total is 0.
            if (UpdateChallengeStats(pChallenge)) {
                iScore = pChallenge.GetScoreSum(pChallenge.GetPlayerSlot());
            }


            ChallengeData pLastChallenge = pChallenge.GetLastChallenge();
            if (pLastChallenge != null) {
                if (UpdateChallengeStats(pLastChallenge)) {
                    iScore += pLastChallenge.GetScoreSum(pLastChallenge.GetPlayerSlot());
                }
            }

            if (iScore > 0) {
                GameWebService.GetInstance().CallProcessMprankUpdate(iScore, false);
            }
            SavePlayerProgress();
        }
    }

    /// <summary>
    /// A silent gift is paid at once, without a popup and without being recorded through
    /// ConsumeGift. Other gifts wait in m_lGiftList until the home window wakes.
    /// </summary>
    public void ScheduleGift(GiftData pGift) {
        if (pGift.IsSilent()) {
            GiveReward(pGift);
        }
        else {
            m_lGiftList.Add(pGift);
        }
    }

    protected void OnDataToSyncReceived(TriggerManager.EVENT eEvent, params object[] parameters) {
        if (parameters != null && parameters.Length > 0 && parameters[0] is JsonObjectHelper) {
            JsonObjectHelper pJsonData = (JsonObjectHelper)parameters[0];
            // Each entry of "gift_list" is a hashtable that is turned into a GiftData. Silent
            // gifts are paid now and the rest are scheduled.
            ArrayList pGiftList = pJsonData.ToArray("gift_list");
            if (pGiftList != null) {
                foreach (Hashtable pGiftItem in pGiftList) {
                    GiftData pGift = new GiftData(pGiftItem);
                    if (pGift.IsSilent()) {
                        GiveReward(pGift);
                    }
                    else {
                        ScheduleGift(pGift);
                    }
                }
            }
        }
    }

    protected void OnPanelAfterWake(TriggerManager.EVENT eEvent, params object[] parameters) {
        // Gifts are handed out only when the panel that woke is the HomeWindow. The list is copied
        // before it is cleared.
        if (parameters != null && parameters.Length > 0 && parameters[0] is HomeWindow) {
            if (m_lGiftList.Count > 0) {
                GiveGift(m_lGiftList.ToArray());
                m_lGiftList.Clear();
            }
        }
    }

    /// <summary>
    /// Each minigame start costs one energy, whatever energy consume mode is set.
    /// </summary>
    protected void OnMinigameStart(OktTriggerEvent pEvent) {
        ConsumeEnergy(1);
    }

    /// <summary>
    /// Verify server requests and deal with them propperly.
    /// </summary>
    public void VerifyServerRequests() {
        // Data.Json may carry a one-time "request" from the server. The key is removed and the
        // JSON is re-encoded whatever the request was, so each request is handled once.
        JsonObjectHelper pJsonHelper = new JsonObjectHelper(Data.Json);
        if (pJsonHelper.IsInitialized() && pJsonHelper.ContainsKey("request")) {
            string sRequest = pJsonHelper.GetString("request");
            if (sRequest == SERVER_REQUESTS.SEND_LOGS.ToString()) {
                GameManager.GetInstance().SendLogToServer();
            }
            Hashtable hData = pJsonHelper.ToHashtable();
            hData.Remove("request");
            Data.Json = MiniJSON.JsonEncode(hData);
        }
    }

    /// <summary>
    /// Raises the cheat detected event.
    /// If cheating is detected. It will quit the app.
    /// </summary>
    private void OnCheatDetected() {
        Debug.Log("Gotcha Nasty Cheater!");
        Application.Quit();
    }

    /// <summary>
    /// Gets player card theme.
    /// </summary>
    /// <returns>Player card theme</returns>
    public static Theme[] GetAvailableThemes() {
        // Returns null when there is no instance or the model factory has not been injected yet.
        if (m_pInstance != null && m_pInstance.m_pModelFactoryUtility != null) {
            return m_pInstance.m_pModelFactoryUtility.GetAvailableThemes().ToArray();
        }
        return null;
    }

    /// <summary>
    /// Replaces the cache and the stored copy only when the JSON parses. On a parse failure the
    /// error is logged and both stay as they were.
    /// </summary>
    public static void SetPlayerCustomData(string sJsonData) {
        try {
            JsonObjectHelper pJsonData = new JsonObjectHelper(sJsonData);
            if (pJsonData.IsInitialized()) {
                m_pPlayerCustomData = pJsonData.ToHashtable();
                PlayerPrefs.SetString(PREFS_CUSTOM_DATA_JSON, sJsonData);
            }
        }catch (Exception) {
            Debug.LogError("Error parsing PlayerCustomData:" + sJsonData);
        }
    }

    /// <summary>
    /// Returns the value's string form, or an empty string when the key is missing. With no cache,
    /// it loads the stored JSON once and retries. After a successful load the cache is set, so the
    /// retry does not recurse again.
    /// </summary>
    public static string GetPlayerCustomData(string sKey) {
        if (m_pPlayerCustomData != null) {
            if (m_pPlayerCustomData.ContainsKey(sKey)) {
                return m_pPlayerCustomData[sKey].ToString();
            }
        }
        else if(PlayerPrefs.HasKey(PREFS_CUSTOM_DATA_JSON)){
            SetPlayerCustomData(PlayerPrefs.GetString(PREFS_CUSTOM_DATA_JSON));
            if (m_pPlayerCustomData != null) {
                return GetPlayerCustomData(sKey);
            }
            else {
                // Stored JSON that can no longer be parsed is deleted, so the failed load is not
                // repeated on every lookup.
                PlayerPrefs.DeleteKey(PREFS_CUSTOM_DATA_JSON);
            }
        }
        return string.Empty;
    }
}
