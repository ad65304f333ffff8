using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityStandIn;
using Xunit;

/// <summary>
/// The Olympic minigames, tutorials and ads, from the host's boot of a new device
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

	/// <summary>From HomeWindow (Stage 2 open, as after Stage 1) to the fourth node of Stage 2, where the player chooses a
	/// minigame.</summary>
	private static void OpenChoice()
	{
		SinglePlayerModeManager pManager = SinglePlayerModeManager.GetInstance();
		pManager.UnlockWorld(pManager.GetAvailableWorlds()[1]);
		Run("tap HomeWindow.OnClickSinglePlayer", "wait 2", "tap StageSelectWindow.OnClickWorldItem \"Stage 2\"", "wait 3");
		pManager.GetSelectedWorld().GetMissions()[3].SetStars(0);
		Run("tap MissionMapWindow.OnClickMissionItem 4", "wait 2");
	}

	/// <summary>At the open PreMissionPopup of a choice, swipes to the minigame sTheme (its card centred), plays it and lets
	/// the intro and the countdown pass.</summary>
	private static void Choose(string sTheme)
	{
		ThemeSelectButton pCard = UIPopupManager.GetPopup<PreMissionPopup>(false).GetComponentsInChildren<ThemeSelectButton>().First(b => b.ThemeName == sTheme);
		UICenterOnChild pCenter = pCard.transform.parent.GetComponent<UICenterOnChild>();
		float fSwipe = pCenter.centeredObject.transform.localPosition.x - pCard.transform.localPosition.x;
		Run("drag PreMissionPopup m_scrollThemeList " + fSwipe.ToString(System.Globalization.CultureInfo.InvariantCulture));
		Assert.Same(pCard.gameObject, pCenter.centeredObject);
		Run("tap PreMissionPopup.OnClickPlay", "wait 3", "tap MinigameIntroPopup.OnClickClose", "wait 4.5");
	}

	/// <summary>Runs frames (pInput before each) until the minigame ends, within 100 s; returns the screen once its
	/// summary shows (after a level-up, if one comes).</summary>
	private static string Summary(Action pInput = null)
	{
		for (int i = 0; i < 3000 && UIWindowManager.IsOpen<BaseMinigameWindow>(); i++)
		{
			pInput?.Invoke();
			Engine.Step();
		}
		Assert.False(UIWindowManager.IsOpen<BaseMinigameWindow>());
		Run("wait 5", "tap LevelUpPopup.OnClickClose", "wait 3");
		return Run("screen");
	}

	/// <summary>From a first win's summary to the mission's pre-mission popup: the first-win reward is collected once the
	/// collection tutorial pointing at it shows.</summary>
	private static void Retry() => Run("tap SummaryPopup.OnClickRetry", "wait 4", "tap RewardPopup.OnClickCollect", "wait 2");

	/// <summary>The fourth mission of Stage 2 as the device's saves have it.</summary>
	private static MissionData Saved() => SinglePlayerModeManager.GetInstance().GetAvailableWorlds()[1].GetMissions()[3];

	/// <summary>A jump: taps (or not) until the jump trigger shows the angle button, holds it fHold s, lets it go.</summary>
	private static string Jump(string sButton, bool bTap, float fHold)
	{
		for (int i = 0; !Run("hold BaseMinigameWindow " + sButton).StartsWith("holding"); i++)
		{
			Assert.True(i < 600, "the runner never reached the jump");
			Run(bTap ? "press BaseMinigameWindow m_buttonAction1" : "wait 0.05", "wait 0.05");
		}
		Run("wait " + fHold.ToString(System.Globalization.CultureInfo.InvariantCulture), "release BaseMinigameWindow " + sButton);
		return Summary();
	}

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
			// Under gold's 12 s, the run scores more than gold's 5 correct answers (5 * 100).
			Assert.True(pRace.GetScore() > 500, pRace.GetScore().ToString());

			// Untapped, the runner jogs: too slow for a medal.
			Retry();
			Run("tap PreMissionPopup.OnClickPlay", "wait 3", "tap MinigameIntroPopup.OnClickClose", "wait 4.5");
			sScreen = Summary();
			Assert.Contains("m_labelTitle: Defeat", sScreen);
			Assert.Matches("m_labelMinigameResult: Your time: [0-9]+\\.[0-9]{2} s", sScreen);

			// Next walks the player to the next node in a few seconds (3 s per unit of the map's line).
			Run("tap SummaryPopup.OnClickNext", "wait 10");
			Assert.DoesNotContain("popup PlayerWalkPopup", Run("screen"));
		}
	}

	[Fact]
	public void HurdlesAreWonByJumpingEachHurdleAndLostByHittingThem()
	{
		using (Boot())
		{
			OpenChoice();
			Choose("MG_Hurdle");
			// A tap jumps the runner as it comes 1 to 2 m before a hurdle (8 of them, 8.5675 m apart from 13.72 m).
			RacePlayer pRunner = UnityEngine.Object.FindObjectOfType<RacePlayer>();
			string sScreen = Summary(() =>
			{
				if (Enumerable.Range(0, 8).Any(i => 13.72f + i * 8.5675f - pRunner.GetCurrentDistance() is > 1 and < 2)) Run("press BaseMinigameWindow m_buttonAction1");
			});
			Assert.Contains("m_labelTitle: Victory!", sScreen);
			Assert.Matches("m_labelMinigameResult: Your time: [0-9]+\\.[0-9]{2} s", sScreen);
			Assert.Equal(3, Saved().GetStars());
			Assert.True(Saved().GetScore() > 0);

			// No jump: each hurdle hit slows the runner down.
			Retry();
			Choose("MG_Hurdle");
			sScreen = Summary();
			Assert.Contains("m_labelTitle: Defeat", sScreen);
			Assert.Matches("m_labelMinigameResult: Your time: [0-9]+\\.[0-9]{2} s", sScreen);
		}
	}

	[Fact]
	public void TheLongJumpIsWonFastAtAGoodAngleAndLostByAWeakJump()
	{
		using (Boot())
		{
			OpenChoice();
			Choose("MG_LongJump");
			string sScreen = Jump("m_buttonAction3", true, 0.9f);
			Assert.Contains("m_labelTitle: Victory!", sScreen);
			Assert.Matches("m_labelMinigameResult: Your distance: [89]\\.[0-9]{2} m", sScreen);
			Assert.Equal(3, Saved().GetStars());

			Retry();
			Choose("MG_LongJump");
			sScreen = Jump("m_buttonAction3", false, 0.9f);
			Assert.Contains("m_labelTitle: Defeat", sScreen);
			Assert.Matches("m_labelMinigameResult: Your distance: [0-5]\\.[0-9]{2} m", sScreen);
		}
	}

	[Fact]
	public void TheHighJumpIsWonAtAGoodAngleAndLostAtTooSteepAOne()
	{
		using (Boot())
		{
			OpenChoice();
			Choose("MG_HighJump");
			string sScreen = Jump("m_buttonAction2", true, 0.9f);
			Assert.Contains("m_labelTitle: Victory!", sScreen);
			Assert.Matches("m_labelMinigameResult: Your height: 2\\.[0-9]{2} m", sScreen);
			Assert.Equal(3, Saved().GetStars());

			// At 73 degrees the athlete comes down before the bar.
			Retry();
			Choose("MG_HighJump");
			sScreen = Jump("m_buttonAction2", true, 1.9f);
			Assert.Contains("m_labelTitle: Defeat", sScreen);
			Assert.Contains("m_labelMinigameResult: Your height: 0.00 m", sScreen);
		}
	}

	[Fact]
	public void TheJavelinIsWonByAStrongThrowAndLostByAWeakOne()
	{
		using (Boot())
		{
			// The power bar fills in 2 s, the angle bar (0 to 70 degrees) too.
			OpenChoice();
			Choose("MG_JavelinThrow");
			Run("wait 1.9", "press BaseMinigameWindow m_buttonAction1", "wait 1.2", "press BaseMinigameWindow m_buttonAction3");
			string sScreen = Summary();
			Assert.Contains("m_labelTitle: Victory!", sScreen);
			Assert.Matches("m_labelMinigameResult: Your distance: [89][0-9]\\.[0-9]{2} m", sScreen);
			Assert.Equal(3, Saved().GetStars());
			Assert.True(Saved().GetScore() > 0);

			Retry();
			Choose("MG_JavelinThrow");
			Run("press BaseMinigameWindow m_buttonAction1", "wait 1.2", "press BaseMinigameWindow m_buttonAction3");
			sScreen = Summary();
			Assert.Contains("m_labelTitle: Defeat", sScreen);
			Assert.Matches("m_labelMinigameResult: Your distance: [0-9]\\.[0-9]{2} m", sScreen);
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
