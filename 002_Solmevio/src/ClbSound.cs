using Solmevio.Utils.UnityPrefs;

/// <summary>
/// Turns sound groups on and off; the state is kept in the player prefs ("ClbSound.&lt;group&gt;"),
/// and a group that was never set is on. Turning the Music group changes the music's volume at
/// once (MusicPlayer); sound players ask IsSoundGroupEnabled before playing.
/// </summary>
public static class ClbSound
{
	#region Methods
	public static bool IsSoundGroupEnabled(SOUND_GROUP eGroup)
	{
		return PlayerPrefsX.GetBool(PrefsKey(eGroup), true);
	}

	public static void SetSoundGroupEnabled(SOUND_GROUP eGroup, bool bEnabled)
	{
		PlayerPrefsX.SetBool(PrefsKey(eGroup), bEnabled);
		if (eGroup == SOUND_GROUP.Music)
		{
			MusicPlayer.UpdateVolume();
		}
	}

	private static string PrefsKey(SOUND_GROUP eGroup)
	{
		return "ClbSound." + eGroup;
	}
	#endregion
}
