// Stand-in for Apple Game Center. Game Center can't be had here: it is unavailable, no player is ever
// signed in, a sign-in ends with the error UNAVAILABLE, and no score or achievement is sent.
using System;

namespace OutsideServices
{
	public static class GameCenterService
	{
		public const string UNAVAILABLE = "Game Center unavailable";

		public static bool IsAvailable => false;
		public static bool IsSignedIn => false;
		public static string PlayerId => null;
		public static string PlayerName => null;

		/// <summary>dOnDone gets null when signed in, else the error.</summary>
		public static void SignIn(Action<string> dOnDone)
		{
			dOnDone?.Invoke(UNAVAILABLE);
		}

		/// <summary>dOnDone gets null when signed out, else the error. No one is signed in.</summary>
		public static void SignOut(Action<string> dOnDone)
		{
			dOnDone?.Invoke(null);
		}

		/// <summary>Sends a score or an achievement's progress: false, nothing is sent.</summary>
		public static bool Report(string sId, double fValue)
		{
			return false;
		}

		public static void ShowAchievements()
		{
		}
	}
}
