using System;
using UnityEngine;

/// <summary>
/// Cooldowns by key that outlast the session: SetCooldown stores the current UTC time in the
/// player prefs ("Cooldown.&lt;key&gt;"), IsInCooldown compares against it.
/// </summary>
public static class CooldownPrefs
{
	#region Methods
	/// <summary>
	/// Starts the cooldown of sKey now.
	/// </summary>
	public static void SetCooldown(string sKey)
	{
		PlayerPrefs.SetString(PrefsKey(sKey), DateTime.UtcNow.Ticks.ToString());
	}

	/// <summary>
	/// Whether less than iSeconds passed since SetCooldown(sKey); false when it was never set.
	/// </summary>
	public static bool IsInCooldown(string sKey, int iSeconds)
	{
		long iTicks;
		if (!long.TryParse(PlayerPrefs.GetString(PrefsKey(sKey), string.Empty), out iTicks))
		{
			return false;
		}
		return (DateTime.UtcNow - new DateTime(iTicks, DateTimeKind.Utc)).TotalSeconds < iSeconds;
	}

	private static string PrefsKey(string sKey)
	{
		return "Cooldown." + sKey;
	}
	#endregion
}
