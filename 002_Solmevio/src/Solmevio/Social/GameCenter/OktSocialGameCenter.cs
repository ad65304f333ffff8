using System;
using UnityEngine.SocialPlatforms;
using OutsideServices;

namespace Solmevio.Social.GameCenter
{
	/// <summary>
	/// Game Center through the platform's service (GameCenterService): sign-in, the player's
	/// identity, scores and achievements. Login and logout report null on success, else the error.
	/// </summary>
	public class OktSocialGameCenter : IOktSocialGameCenter
	{
		#region Methods
		/// <summary>
		/// Whether Game Center can be offered at the first login (the service is available).
		/// </summary>
		public bool IsGameCenterAvailableFirstLogin()
		{
			return GameCenterService.IsAvailable;
		}

		public bool IsAuthenticated()
		{
			return GameCenterService.IsSignedIn;
		}

		public string GetPlayerIdentifier()
		{
			return GameCenterService.PlayerId;
		}

		public string GetPlayerName()
		{
			return GameCenterService.PlayerName;
		}

		public void LogIn(Action<string> pOnResponse)
		{
			GameCenterService.SignIn(pOnResponse);
		}

		public void LogOut(Action<string> pOnResponse)
		{
			GameCenterService.SignOut(pOnResponse);
		}

		public void PushScore(string sLeaderboardId, long iScore)
		{
			if (IsAuthenticated())
			{
				GameCenterService.Report(sLeaderboardId, iScore);
			}
		}

		public void PushAchievement(string sAchievementIdentifier, float fPercent)
		{
			if (IsAuthenticated())
			{
				GameCenterService.Report(sAchievementIdentifier, fPercent);
			}
		}

		public void ShowAchievements()
		{
			GameCenterService.ShowAchievements();
		}

		/// <summary>
		/// No achievement is loaded from the service: null.
		/// </summary>
		public IAchievement GetAchievementById(string sId)
		{
			return null;
		}
		#endregion
	}
}
