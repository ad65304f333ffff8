/*
 * Game-wide constants: social-login placeholders and preference keys, audio clip names, loading
 * timeouts, the default animation time, and gameplay tuning values. Several tuning values use the
 * anti-cheat library's ObscuredInt and ObscuredString types, which keep the value masked in memory
 * and are set here from plain literals through implicit conversion. The static fields that are not
 * readonly can be reassigned at runtime, unlike the const ones.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using Solmevio.Localization;

public static class Defs
{
	public const string FB_DEFAULT_PERMISSIONS = "publish_actions";
	public const string FB_ENERGY_OBJECT_ID = "YOUR_FB_ENERGY_OBJECT_ID";
	public const string FB_INVITE_OBJECT_ID = "YOUR_FB_INVITE_OBJECT_ID";
	
	/// <summary>
	/// TutorialSettings halves this value, so tutorial arrows fade in and out over 0.3.
	/// </summary>
	public const float DEFAULT_ANIM_DUR = 0.6f;
	
	public const string LAST_FB_GET_KEY = "FacebookLastGetFriendsKey";
	
	public const string FB_CONNECTION_KEY = "FacebookConnectionStatus";
	
	public const string AUDIO_CLICK_POSITIVE_1 = "click-positive1";
	public const string AUDIO_CLICK_POSITIVE_2 = "click-positive2";
	public const string AUDIO_CLICK_NEGATIVE_1 = "click-negative3";
	public const string AUDIO_CLICK_NEGATIVE_2 = "click-negative4";
	public const string AUDIO_CLICK_SELECT = "click-select";
	public const string AUDIO_CARDS_LEAVE = "item_cut_02";
	public const string AUDIO_POPUP_OPEN = "cards-enter";
	/// <summary>
	/// This uses the same clip as AUDIO_CARDS_LEAVE.
	/// </summary>
	public const string AUDIO_POPUP_DISMISS = "item_cut_02";
	public const string AUDIO_LEVELUP = "victory-sound1";
	public const string AUDIO_SPEND_COIN = "button-buy";
	
	public const float LOADING_SHOP_TIMEOUT = 10.0f;
	public const float LOADING_DEFAULT_TIMEOUT = 5.0f;
	
	public const string ANDROID_GCM = "YOUR_GCM_SENDER_ID";
	
	public static string SERVER_RESPONSE_ERROR_NO_DATA = "ERROR_NO_DATA";

    public static Vector3 VECTOR3_ALMOST_ZERO = new Vector3(0.0001f, 0.0001f, 0.0001f);

    public static int DOWNLOAD_MAX_ATTEMPTS_XML = 5;

    // SETTINGS
    public const int GAME_ID = 30;

    public static readonly CodeStage.AntiCheat.ObscuredTypes.ObscuredInt GAME_VERSION_NUMBER = 4;

    public static readonly Lokaki.LANGUAGES LOKAKI_DEFAULT_LANGUAGE = Lokaki.LANGUAGES.EN;

    public static readonly ObscuredString VERSION_NAME = "1.0.0"; 

    /// <summary>
    /// 600 seconds is ten minutes.
    /// </summary>
    public static readonly ObscuredInt SESSION_LENGHT = 600;                // In seconds

    /// <summary>
    /// 5 * 60 gives 300 seconds.
    /// </summary>
    public static readonly ObscuredInt ENERGY_COOLDOWN = 5 * 60;            // In seconds

    public static readonly ObscuredInt MAX_ENERGY = 10;                     // In absolute number

    /// <summary>
    /// 60 * 60 * 24 is 86400 seconds, one day.
    /// </summary>
    public static readonly ObscuredInt DAILY_QUESTION_COOLDOWN = 60 * 60 * 24;  // In seconds

    public static readonly int NUMBER_OF_QUESTIONS_PER_MISSION = 5;          

    public static readonly int MISSION_MAX_STAR = 3;
}
