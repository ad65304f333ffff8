// Stand-in for the Facebook SDK. Facebook can't be had here: the SDK starts, but no user is ever logged
// in. A login dialog always ends cancelled by the user, and every request that needs a logged-in user
// (Graph API calls, app requests, feed posts, app invites) ends with the error NOT_LOGGED_IN.
using System;

namespace OutsideServices
{
	public static class FacebookService
	{
		public const string CANCELLED = "cancelled";
		public const string NOT_LOGGED_IN = "not logged in";

		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn => false;
		public static string UserId => string.Empty;

		public static void Init(Action dOnInit)
		{
			IsInitialized = true;
			dOnInit?.Invoke();
		}

		public static void ActivateApp()
		{
		}

		public static void LogOut()
		{
		}

		/// <summary>Shows the login dialog for sPermissions; dOnDone gets (result, error): the user cancels.</summary>
		public static void LogIn(string sPermissions, Action<string, string> dOnDone)
		{
			dOnDone?.Invoke(null, CANCELLED);
		}

		/// <summary>Sends a request for the logged-in user to sPath; dOnDone gets (response, error).</summary>
		public static void Request(string sPath, Action<string, string> dOnDone)
		{
			dOnDone?.Invoke(null, NOT_LOGGED_IN);
		}
	}
}
