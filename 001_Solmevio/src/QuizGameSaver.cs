/*
 * Stores small per-device values in PlayerPrefs: a trial-expired flag, a gift cooldown time and
 * session counters. The session keys include the current player id, so each player on a device is
 * counted separately. The daily counter resets itself when it is read on a new local day.
 */
using UnityEngine;
using System;


public class QuizGameSaver : GameSaverUtility
{
	public enum SAVE_LIST {ShowTrialExpired, SessionCount, SessionLatestAttack, SessionCountToday, GiftCooldownDate};
	
	public static string GetKeyName( string sKey )
	{
		// For example, ShowTrialExpired gives "Quiz.ShowTrialExpired"; the session keys do not use
		// this prefix.
		return ("Quiz." + sKey);
	}
	
	public static string GetKeyName( SAVE_LIST eKey )
	{
		return GetKeyName(eKey.ToString());
	}
	
	public static void SetShowTrialExpired( bool bExpired )
	{
		Debug.Log("SetShowTrialExpired " + bExpired);
		int iExpired = 0;
		
		if(bExpired)
			iExpired = 1;
		else
			iExpired = 0;

		// Stored as 1 or 0 because PlayerPrefs has no bool type.
		PlayerPrefs.SetInt (GetKeyName(SAVE_LIST.ShowTrialExpired), iExpired);
	}
	
	public static bool IsShowTrialExpired()
	{
		int value = PlayerPrefs.GetInt (GetKeyName(SAVE_LIST.ShowTrialExpired), 0);
		return (value == 1);
	}
	
	/// <summary>
	/// Returns 0 when no player data is loaded, so sessions counted before that share the key
	/// suffix "0".
	/// </summary>
	protected static long GetPlayerId()
	{
		if(PlayerDataManager.GetData() != null)
		{
			return PlayerDataManager.GetData().GetId();
		}
		
		return 0;
	}
	
	public static void SetSessionCount(int iCount)
	{
		PlayerPrefs.SetInt (GetSessionCountKey(), iCount);
	}
	
	public static int GetSessionCount()
	{
		return PlayerPrefs.GetInt (GetSessionCountKey(), 0);
	}
	
	public static void AddSessionCount()
	{
		int lastCount = GetSessionCount();
		lastCount++;
		SetSessionCount(lastCount);
	}
	
	protected static string GetSessionCountKey()
	{
		// For example, player 42 gives "SessionCount42".
		string key = SAVE_LIST.SessionCount.ToString() + GetPlayerId().ToString();
		return key;
	}

	protected static void SetSessionCountToday(int iCount)
	{
		PlayerPrefs.SetInt (GetSessionCountTodayKey(), iCount);
	}
	
	public static int GetSessionCountToday()
	{
		string dayKey = GetSessionCountTodayKey() + "DayId";
		int count = 0;
		// The default of -1 never matches a day number, so the first read ever starts the count at
		// 0.
		int dayValue = PlayerPrefs.GetInt (dayKey, -1);
		int todayValue = GetSessionCountTodayDayCount();

		// On a new day the count and the stored day are reset during the read, so
		// AddSessionCountToday then stores 1.
		if(dayValue != todayValue)
		{
			SetSessionCountToday(0);
			PlayerPrefs.SetInt(dayKey, todayValue);
			count =  0;
		}
		else
		{
			count = PlayerPrefs.GetInt (GetSessionCountTodayKey(), 0);
		}
		
		return count;
	}
	
	public static void AddSessionCountToday()
	{
		int lastCount = GetSessionCountToday();
		lastCount++;
		SetSessionCountToday(lastCount);
	}
	
	protected static string GetSessionCountTodayKey()
	{
		string key = SAVE_LIST.SessionCountToday.ToString() + GetPlayerId().ToString();
		return key;
	}
	
	/// <summary>
	/// The whole local date as a day number, so the same day a year apart is a new day.
	/// </summary>
	protected static int GetSessionCountTodayDayCount()
	{
		return (int)(DateTime.Now.Date.Ticks / TimeSpan.TicksPerDay);
	}
	
	
	public static DateTime GetGiftCooldownDate()
	{
		string key = GetKeyName(SAVE_LIST.GiftCooldownDate);
		// A missing value parses as 0 ticks, which gives DateTime.MinValue; a stored string that
		// is not a number makes long.Parse throw.
		string dateLong = PlayerPrefs.GetString (key, "0");
		long longdate = long.Parse(dateLong);
		return new DateTime(longdate);
	}

	public static void SetGiftCooldownDate(DateTime date)
	{
		string key = GetKeyName(SAVE_LIST.GiftCooldownDate);
		// Saved as tick text because PlayerPrefs has no long or date type.
		long dateToLong = date.Ticks;
		PlayerPrefs.SetString (key, dateToLong.ToString());
	}


}
