using System;

// The game's enums and key tables. Where a value's name reaches data (the database, the settings
// files, a server request or a text key) its spelling is the contract.

public enum MISSION_TYPE
{
	Standard,
	Random,
	Choice,
	RandomMinigame,
	ChoiceMinigame,
	Challenge,
	// One kind under two names: the data and SinglePlayerModeManager say Single, the popup and map view say Standard.
	Single = Standard,
	Multi = 7
}

public enum ITEM_TYPE
{
	None,
	[LokakiID(911)] Coin,
	[LokakiID(912)] Energy,
	[LokakiID(913)] EnergyRefill,
	[LokakiID(914)] PowerUp
}

/// <summary>
/// Power-ups; the helper buttons and the tutorial texts (164 on) follow this order, UNKNOWN is outside it.
/// </summary>
public enum POWER_UP
{
	UNKNOWN = -1,
	[LokakiID(921)] Skip,
	[LokakiID(922)] BonusTime,
	[LokakiID(923)] Eliminate,
	[LokakiID(924)] Tip
}

public enum POWER_UP_CONSUME_MODE
{
	Unavailable,
	Free,
	Inventory,
	Coin
}

public enum POWER_UP_LIMIT_TYPE
{
	Question,
	Match
}

public enum ENERGY_CONSUME_MODE
{
	Always,
	Losing,
	Start
}

public enum TUTORIAL_TYPE
{
	None,
	PowerUpSkip,
	PowerUpBonusTime,
	PowerUpEliminate,
	PowerUpTip,
	CollectionItem,
	ShopCoin,
	ShopEnergy
}

public enum CHALLENGE_STATE
{
	UNDEFINED,
	NONE,
	FIRST_MATCH,
	SETUP_REMATCH,
	REMATCH,
	REMATCH_STARTED
}

public enum CHALLENGE_VIEW_STATE
{
	NONE,
	SELECT_OPPONENT,
	SELECT_THEME,
	QUIZ,
	PARTIAL_RESULT,
	MY_RESULTS,
	CHALLENGE_RESULTS,
	FINISHING
}

public enum MESSAGE_CATEGORY
{
	UNDEFINED,
	REQUEST_ENERGY,
	ENERGY_SENT
}

public enum MESSAGE_STATE
{
	NOT_READ,
	READ,
	ACCEPTED,
	NOT_ACCEPTED
}

public enum SHOP_ITEM_CURRENCY
{
	IAP,
	ADS
}

public enum SHOP_ITEM_CLASS
{
	POWER_UP
}

public enum PLAYER_SUBSCRIPTION
{
	Normal,
	Trial,
	Vip
}

public enum SOUND_GROUP
{
	Music,
	Sfx
}

public enum TRACKED_BUTTONS
{
	SINGLE_PLAYER,
	MULTIPLAYER,
	DAILY_QUESTION,
	MORE_COIN,
	MORE_ENERGY,
	FACEBOOK_ON,
	FACEBOOK_OFF,
	MUSIC_ON,
	MUSIC_OFF,
	SFX_ON,
	SFX_OFF,
	PUSH_ON,
	PUSH_OFF,
	FRIENDS_RANKING,
	GLOBAL_RANKING,
	SUMARY_SHARE,
	WORLD_ITEM,
	Home,
	Gift,
	Profile,
	Ranking,
	Settings,
	PreChallengeFriend
}

public enum TRIGGER_CONTEXT
{
	Theme,
	Out_of_Coins
}

public enum TRIGGER_SCREEN
{
	ThemeSelection
}

public enum WORLD_UNLOCK_MODE
{
	SUBSCRIPTION
}

public enum WS_MESSAGES
{
	NoActionNeeded,
	LocalDataUpdated,
	ShowSyncAccountDialog,
	HandleResponseError,
	Offline
}

public enum PEDING_ACTION_TYPE
{
	WsCall
}

public enum SERVER_REQUESTS
{
	SEND_LOGS
}

[Flags]
public enum OfferTriggerDefs
{
	None = 0,
	OnLogin = 1 << 0,
	OnBalanceChange = 1 << 1,
	OnBattleFinish = 1 << 2,
	OnCancelPurchase = 1 << 3,
	OnCancelSpeedup = 1 << 4,
	OnClosePopup = 1 << 5,
	OnColonyAttacked = 1 << 6,
	OnHeroLevelUp = 1 << 7,
	OnIAPCancel = 1 << 8,
	OnWarFinish = 1 << 9,
	OnWorldUnlock = 1 << 10
}

[Flags]
public enum OffersTypeDef
{
	None = 0,
	Reward = 1 << 0
}

[Flags]
public enum ANALYTIC_TYPE
{
	Start = 1 << 0,
	Finish = 1 << 1,
	OnStepStart = 1 << 2,
	OnStepEnd = 1 << 3
}

public static class AnalyticTypeExtensions
{
	/// <summary>
	/// Whether the value carries the flag.
	/// </summary>
	public static bool Has(this ANALYTIC_TYPE eType, ANALYTIC_TYPE eFlag)
	{
		return (eType & eFlag) == eFlag;
	}
}

/// <summary>
/// Text keys of the Lokaki database.
/// </summary>
public static class SaredaKeys
{
	public const string BLOCKED_TEXT_STAGE = "BLOCKED_TEXT_STAGE";
	public const string BUTTON_CONNECT = "BUTTON_CONNECT";
	public const string BUTTON_DISCONNECT = "BUTTON_DISCONNECT";
	public const string CANCEL = "CANCEL";
	public const string CONNECTION_ACCOUNT_FAILED = "CONNECTION_ACCOUNT_FAILED";
	public const string CONNECTION_FAILED = "CONNECTION_FAILED";
	public const string CONNECT_LABEL = "CONNECT_LABEL";
	public const string DECSRIPTION_OFFLINE_FACEBOOK = "DECSRIPTION_OFFLINE_FACEBOOK";
	public const string DISCONNECT_ACC_TEXT = "DISCONNECT_ACC_TEXT";
	public const string DISCONNECT_ACC_TITLE = "DISCONNECT_ACC_TITLE";
	public const string LOGOUT_FACEBOOK = "LOGOUT_FACEBOOK";
	public const string OK_TEXT = "OK_TEXT";
	public const string REGULAR_PROGRESS = "REGULAR_PROGRESS";
	public const string STAGE_TEXT = "STAGE_TEXT";
	public const string TEXT_CONNECTION_FAILED = "TEXT_CONNECTION_FAILED";
	public const string TITLE_OFFLINE = "TITLE_OFFLINE";
	public const string VIP_NEED_UNLOCK_STAGE = "VIP_NEED_UNLOCK_STAGE";
}

/// <summary>
/// Text keys of the Lokaki database for the message screens.
/// </summary>
public static class TextId
{
	public const string button_ok = "button_ok";
	public const string data_message_button_send_energy = "data_message_button_send_energy";
	public const string data_message_button_take_energy = "data_message_button_take_energy";
	public const string data_message_request_message_energy = "data_message_request_message_energy";
	public const string data_message_requested_you_energy = "data_message_requested_you_energy";
	public const string data_message_sent_you_energy = "data_message_sent_you_energy";
}

/// <summary>
/// Text keys of the Lokaki database for the multiplayer screens.
/// </summary>
public static class ID
{
	public const string TEXT_RANDOM_TRY_AGAIN = "TEXT_RANDOM_TRY_AGAIN";
}
