using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using UnityStandIn;
using Xunit;

/// <summary>
/// Jobs J9 (an Olympic minigame), J24 (tutorials) and J25 (ads), from the host's boot of a new device
/// through typed commands.
/// </summary>
public class MinigameJobsTests
{
	/// <summary>A new device started against an in-process server (whose ServerDefs has sDefs' replacements made),
	/// signed in as a guest, at HomeWindow with the country question and the login offer closed.</summary>
	private static GameServer.Server Boot(params (string sOld, string sNew)[] vDefs)
	{
		var pServer = TestEngine.StartServer(vDefs);
		TestEngine.StartDevice(pServer);
		Assert.True(PlayerHost.Host.RunUntil(() => UIWindowManager.IsOpen<LoginWindow>(), 60));
		Run("tap LoginWindow.OnClickGuest");
		Assert.True(PlayerHost.Host.RunUntil(() => UIWindowManager.GetCurrentWindow() is HomeWindow, 60));
		SelectCountryPopup pCountry = UIPopupManager.GetPopup<SelectCountryPopup>(false);
		Assert.True(PlayerHost.Host.RunUntil(() => pCountry.IsOpen() && !pCountry.IsAnimating(), 10));
		Run("tap SelectCountryPopup.OnClickClose");
		OfferPopup pOffer = UIPopupManager.GetPopup<OfferPopup>(false);
		Assert.True(PlayerHost.Host.RunUntil(() => pOffer.IsOpen() && !pOffer.IsAnimating(), 10));
		Run("tap OfferPopup.OnClickClose");
		Assert.True(PlayerHost.Host.RunUntil(() => !pOffer.IsAnimating(), 10));
		Assert.StartsWith("window HomeWindow (current)", Run("screen"));
		return pServer;
	}

	private static string Run(params string[] vLines) => TestEngine.Run(vLines);

	[Fact]
	public void TheRaceMissionIsRunToAVictoryAndTheSummaryShowsItsTime()
	{
		using (Boot())
		{
			Run("tap HomeWindow.OnClickSinglePlayer", "wait 2", "tap StageSelectWindow.OnClickWorldItem \"Stage 1\"", "wait 3");
			// Mission 3 (MG_Race) as winning mission 2 leaves it: unlocked, no stars yet.
			MissionData pRace = SinglePlayerModeManager.GetInstance().GetSelectedWorld().GetMissions()[2];
			pRace.SetStars(0);
			int iEnergy = PlayerDataManager.GetData().GetEnergy();
			Run("tap MissionMapWindow.OnClickMissionItem 3", "wait 2", "tap PreMissionPopup.OnClickPlay", "wait 3");
			Assert.Contains("m_labelTitle: 100 m Sprint", Run("screen"));
			Assert.Equal(iEnergy - 1, PlayerDataManager.GetData().GetEnergy());

			// The intro closes, 3-2-1-go, then the runner speeds up with each tap of action button 1.
			Run("tap MinigameIntroPopup.OnClickClose", "wait 4.5");
			for (int i = 0; i < 300 && UIWindowManager.IsOpen<BaseMinigameWindow>(); i++)
			{
				Run("press BaseMinigameWindow m_buttonAction1", "press BaseMinigameWindow m_buttonAction1", "wait 0.1");
			}
			Run("wait 5", "tap LevelUpPopup.OnClickClose", "wait 3");
			string sScreen = Run("screen");
			Assert.StartsWith("window MissionMapWindow (current)", sScreen);
			Assert.Contains("m_labelTitle: Victory!", sScreen);
			Assert.Matches("m_labelMinigameResult: Your time: [0-9]+\\.[0-9]{2} s", sScreen);
			Assert.Equal(3, pRace.GetStars());
		}
	}

	[Fact]
	public void TheBonusTimeTutorialShowsWhenTimeRunsOutAndItsFreeUseCompletesIt()
	{
		// The server's settings give 1 s to read a question and 5 s to answer it.
		using (Boot(("<QuestionPrepareDuration>5<", "<QuestionPrepareDuration>1<"), ("<QuestionAnswerDuration>15<", "<QuestionAnswerDuration>5<")))
		{
			Run("tap HomeWindow.OnClickSinglePlayer", "wait 2", "tap StageSelectWindow.OnClickWorldItem \"Stage 1\"", "wait 3",
				"tap MissionMapWindow.OnClickMissionItem 1", "wait 1", "tap GameplayRulesPopup.OnClickOk", "wait 1", "tap PreMissionPopup.OnClickPlay");
			// A question's clock is the system's: frames at the pace of real time until under 3 s are left.
			TutorialPopup pTutorial = UIPopupManager.GetPopup<TutorialPopup>(false);
			for (var pClock = Stopwatch.StartNew(); !pTutorial.IsOpen() && pClock.Elapsed.TotalSeconds < 10; Thread.Sleep(30)) Engine.Step();
			Assert.Contains("m_labelDescription: Use [ffffff]Bonus time[-] to get more seconds to answer.", Run("wait 1", "screen"));

			Run("tap GameplayQuestionPopup.OnClickPowerup BonusTime", "wait 1");
			Assert.False(pTutorial.IsOpen());
			Assert.Matches("m_labelRemainingTime: 1[0-9]s", Run("screen"));
			Assert.Equal(500, PlayerDataManager.GetData().GetCoin());
			Assert.True(PlayerDataManager.GetData().GetTutorialData().IsCompleted(TUTORIAL_TYPE.PowerUpBonusTime));
		}
	}

	[Fact]
	public void WithNoAdFillTheFreeCoinsVideoGivesNothing()
	{
		using (Boot())
		{
			// Home asked for its welcome interstitial and its banner: neither showed.
			Assert.DoesNotContain("QuizAdsNetwork", Run("screen"));
			Run("tap HeaderFrame.OnClickMoreCoin", "wait 2");
			Assert.Contains("m_labelPrice: Watch", Run("screen"));
			Assert.False(OktDirect.AdSystem.CanShowEvent("FreeCoinEvent"));

			Run("tap ShopItemDataView.OnClickBuy Watch", "wait 2");
			Assert.StartsWith("window ShopWindow (current)", Run("screen"));
			Assert.Equal(500, PlayerDataManager.GetData().GetCoin());
		}
	}
}
