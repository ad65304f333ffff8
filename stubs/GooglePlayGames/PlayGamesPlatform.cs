// Stand-in for the Google Play Games plug-in (namespace GooglePlayGames), written from the game's
// calls. The service can't be had here: the platform activates, but nobody is ever signed in.
using UnityEngine;

namespace GooglePlayGames
{
	public static class PlayGamesPlatform
	{
		public static bool DebugLogEnabled { get; set; }

		public static void Activate()
		{
			if (DebugLogEnabled)
			{
				Debug.Log("[PlayGamesPlatform] activated; sign-in is not available here");
			}
		}
	}
}
