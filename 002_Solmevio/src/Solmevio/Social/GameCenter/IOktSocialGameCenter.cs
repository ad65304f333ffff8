/*
 * Declares a player service: name and identifier queries, login and logout with string callbacks,
 * score and achievement reporting with a float percent, and achievement lookup by id.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace Solmevio.Social.GameCenter {
	public interface IOktSocialGameCenter{
    	string GetPlayerName();
    	string GetPlayerIdentifier();
		void LogIn (System.Action<string> pOnResponse);
    	void LogOut(System.Action<string> pOnResponse);
    	bool IsAuthenticated();
		void PushScore(string sLeaderboardId, long iScore);
    	void PushAchievement(string sAchievementIdentifier, float fPercent);
    	void ShowAchievements();
    	IAchievement GetAchievementById(string sId);
	};
}
