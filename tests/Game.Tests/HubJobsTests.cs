/*
 * Drives the game end to end: each test starts a game server, boots one or more devices on it
 * through Boot, and steers the UI with text commands sent through Run (taps, presses, waits,
 * drags, screen dumps). It then checks the screen text, the player's data and the server's
 * answers, which Get reads back over HTTP. Boot must come before any UI command, since it waits
 * until HomeWindow is current, and the device string it returns lets a later Boot restart that
 * same device. The server's Operate commands (gifts, season end) change state between boots, and
 * RealTime paces frames by the wall clock where the quiz times itself by it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using UnityStandIn;
using Xunit;

/// <summary>
/// The hub, shop, offers, challenges, invites, gifts and seasons, rankings, profile, country, settings and the
/// summary's house ad, from the host's boot of a device through typed commands and the
/// server operator's commands.
/// </summary>
public class HubJobsTests
{
	/// <summary>Starts the device sData (a new one when null) and runs to HomeWindow; a new device signs in as a
	/// guest (or with sLogin, e.g. OnClickFacebook) and (with bPick) picks Brazil in the country popup of its first Home
	/// and closes the login offer after it.</summary>
	internal static string Boot(GameServer.Server pServer, string sData = null, bool bPick = true, string sLogin = "OnClickGuest")
	{
		// bNew must be taken before StartDevice replaces sData with its return value; a device
		// given its data skips the login tap and the country pick.
		bool bNew = sData == null;
		sData = TestEngine.StartDevice(pServer, sData);
		if (bNew)
		{
			// A false result from RunUntil after its limit of 60 fails the test here, rather than
			// letting the login tap go to a window that is not open.
			Assert.True(PlayerHost.Host.RunUntil(() => UIWindowManager.IsOpen<LoginWindow>(), 60));
			Run("tap LoginWindow." + sLogin);
		}
		// New and restarted devices alike must end on HomeWindow; the two-second wait gives the
		// first Home's popups time to open before the pick below or the caller's commands.
		Assert.True(PlayerHost.Host.RunUntil(() => UIWindowManager.GetCurrentWindow() is HomeWindow, 60));
		Run("wait 2");
		if (bNew && bPick)
		{
			// On a new device's first Home the popups come in this order: the country pick, its
			// confirming GenericPopup, then the OfferPopup; a tap sent out of this order would
			// find its popup not yet open.
			Run("tap SelectCountryPopup.OnClickCountryOption Brazil", "tap SelectCountryPopup.OnClickConfirm", "wait 1", "tap GenericPopup.OnClickClose", "wait 1",
				"tap OfferPopup.OnClickClose", "wait 1");
		}
		// Callers keep this string to start the same device again with its saved data.
		return sData;
	}

	/// <summary>
	/// Returns TestEngine.Run's text, which the tests assert on, such as screen dumps and tap
	/// confirmations.
	/// </summary>
	private static string Run(params string[] vLines) => TestEngine.Run(vLines);

	internal static string Get(GameServer.Server pServer, string sAct)
	{
		// Blocks on Result, so the server's answer is read synchronously; sAct, query string
		// included, is appended to BaseUrl after a slash, for example RequestGifts?player_id=5.
		using (var pClient = new HttpClient()) return pClient.GetStringAsync(pServer.BaseUrl + "/" + sAct).Result;
	}

	[Fact]
	public void TheFirstHomeListsTheCountriesAndSavesTheOnePicked()
	{
		using (var pServer = TestEngine.StartServer())
		{
			// bPick false leaves the country popup open so this test can read it.
			Boot(pServer, null, false);
			string sScreen = Run("screen");
			Assert.Contains("popup SelectCountryPopup", sScreen);
			Assert.Contains("m_labelName: United States", sScreen);

			Run("tap SelectCountryPopup.OnClickCountryOption Brazil", "tap SelectCountryPopup.OnClickConfirm", "wait 1");
			Assert.Contains("m_labelDescription: You are now competing for Brazil!", Run("screen"));
			Run("tap GenericPopup.OnClickClose", "wait 1");
			Assert.DoesNotContain("popup SelectCountryPopup", Run("screen"));
			// The id is checked only after the confirming popup has closed.
			Assert.Equal(27, PlayerDataManager.GetData().RepresentingCountryId);
		}
	}

	[Fact]
	public void TheLoginOfferShowsOnceADayAndItsBuyEndsCancelled()
	{
		using (var pServer = TestEngine.StartServer())
		{
			string sData = Boot(pServer, null, false);
			Run("tap SelectCountryPopup.OnClickCountryOption Brazil", "tap SelectCountryPopup.OnClickConfirm", "wait 1", "tap GenericPopup.OnClickClose", "wait 1");
			// Replace strips carriage returns so the multi-line expectation matches whatever line
			// endings the dump has; the offer opens only once the country confirmation is closed.
			Assert.Contains("popup OfferPopup\n  [tap] OnClickBuy OnClickClose\n  m_labelPrice: USD 4.99", Run("screen").Replace("\r", ""));
			Run("tap OfferPopup.OnClickBuy", "wait 2");
			Assert.False(ShopManager.GetInstance().IsExecuting());
			// The buy leaves no purchase running and the coins at the starting 500.
			Assert.Equal(500, PlayerDataManager.GetData().GetCoin());
			Run("tap OfferPopup.OnClickClose", "wait 1");

			// The same device started again must show no popup at all, the offer included.
			Boot(pServer, sData);
			Assert.DoesNotContain("popup", Run("screen"));
		}
	}

	[Fact]
	public void TheHeaderShowsEnergyAndCoinsAndItsAccessButtonsOpenTheirWindows()
	{
		using (var pServer = TestEngine.StartServer())
		{
			Boot(pServer);
			string sScreen = Run("screen");
			Assert.Contains("m_labelEnergy: 10", sScreen);
			Assert.Contains("m_labelCoin: 500", sScreen);
			// The list ends with HomeWindow, so the device finishes where it started.
			foreach (string sWindow in new[] { "RankingWindow", "ProfileWindow", "SettingsWindow", "GiftWindow", "HomeWindow" })
			{
				Run("tap HeaderFrame.OnClickAccessButton 1-" + sWindow, "wait 1");
				Assert.StartsWith("window " + sWindow + " (current)", Run("screen"));
			}
		}
	}

	[Fact]
	public void TheShopListsTheStoresPricesAndEachPackEndsCancelledAndGivesNothing()
	{
		using (var pServer = TestEngine.StartServer())
		{
			Boot(pServer);
			Run("tap HeaderFrame.OnClickMoreCoin", "wait 1");
			Assert.Contains("m_labelAmount: 1,000\n  m_labelPrice: USD 0.99", Run("screen").Replace("\r", ""));
			foreach (string sPack in new[] { "1,000", "5,500" })
			{
				// Each pack ends in a cancellation popup that has to be closed before the next buy
				// is tapped.
				Run("tap ShopItemDataView.OnClickBuy " + sPack, "wait 2");
				Assert.Contains("m_labelDescription: Purchase cancelled.", Run("screen"));
				Run("tap GenericPopup.OnClickClose", "wait 1");
			}
			// Neither cancelled pack paid anything, so the starting 500 remains.
			Assert.Equal(500, PlayerDataManager.GetData().GetCoin());

			Run("tap HeaderFrame.OnClickMoreEnergy", "wait 1");
			Assert.Contains("m_labelName: Energy refill\n  m_labelPrice: USD 1.99\n  m_labelName: Energy pack\n  m_labelPrice: USD 0.99\n  m_labelName: Free energy\n",
				Run("screen").Replace("\r", ""));
		}
	}

	[Fact]
	public void ARandomChallengeMadeOnOneDeviceIsTheOtherDevicesTurn()
	{
		// The quiz times itself by the clock (here 1 s to read each question, 2 s between questions).
		using (var pServer = TestEngine.StartServer(("<QuestionPrepareDuration>5<", "<QuestionPrepareDuration>1<")))
		{
			// B boots first so that A, booted second, is the device on screen when the challenge
			// is made; B's id is kept for querying its challenges on the server.
			string sDeviceB = Boot(pServer);
			long iB = PlayerDataManager.GetData().GetId();
			string sDeviceA = Boot(pServer);
			Run("tap HomeWindow.OnClickChallenge", "wait 2", "tap PreChallengeFriendWindow.OnClickNewGame", "wait 2",
				"tap ChallengeFriendWindow.OnClickRandom", "wait 2", "tap SelectThemeWindow.OnClickTheme Theme1");
			// Answers at real pace; a power-up tutorial waits for a tap on its power-up.
			Assert.True(RealTime(() =>
			{
				// Each pass reads the screen once, taps any tutorial's power-up, answers, and then
				// reports whether the opponent's-turn popup was in the screen read at the start of
				// that pass.
				string s = Run("screen");
				foreach (string sPowerup in new[] { "Skip", "BonusTime", "Eliminate", "Tip" })
				{
					// A tutorial is matched by its power-up's name set between ] and [ in the
					// dump, so the name appearing inside other text does not count.
					if (s.Contains("popup TutorialPopup") && s.Contains("]" + sPowerup + "[")) Run("tap GameplayQuestionPopup.OnClickPowerup " + sPowerup);
				}
				Run("press GameplayQuestionPopup Answer1");
				return s.Contains("popup OpponentsTurnPopup");
			}, 120));
			Run("tap OpponentsTurnPopup.OnClickClose", "wait 2");
			// The server's data for B must now list a challenge: the list is no longer empty.
			Assert.DoesNotContain("\"challenges\":[]", Get(pServer, "RequestMPData?player_id=" + iB));
			// 490 is the starting 500 less the 10 coins the challenge cost.
			Assert.Equal(490, PlayerDataManager.GetData().GetCoin());
			// The coins spent stay spent after the app is closed and started again.
			Run("quit");
			Boot(pServer, sDeviceA);
			Assert.Equal(490, PlayerDataManager.GetData().GetCoin());

			Boot(pServer, sDeviceB);
			// Restarted, B has one notification, and exactly one of its challenge views is B's
			// turn.
			Assert.Equal(1, MultiplayerManager.GetInstance().GetNotificationsCount());
			Run("tap HomeWindow.OnClickChallenge", "wait 2");
			Assert.Single(UnityEngine.Object.FindObjectsOfType<ChallengeDataView>(), v => v.GetChallengeData().IsMyTurn());
		}
	}

	/// <summary>Runs frames at the pace of real time until pDone holds, checking it twice a second.</summary>
	internal static bool RealTime(Func<bool> pDone, float fSeconds)
	{
		// The outer clock bounds the whole wait by fSeconds, and pDone is checked before each
		// half-second block of Engine.Step calls spaced 5 ms apart; with fSeconds 120 that is at
		// most about 240 checks.
		for (var pClock = Stopwatch.StartNew(); pClock.Elapsed.TotalSeconds < fSeconds;)
		{
			if (pDone()) return true;
			for (var pStep = Stopwatch.StartNew(); pStep.ElapsedMilliseconds < 500; Thread.Sleep(5)) Engine.Step();
		}
		// False means pDone never held within fSeconds; callers assert on it.
		return false;
	}

	[Fact]
	public void InvitingWithoutFacebookFindsNobodyAndOffersTheConnectButton()
	{
		using (var pServer = TestEngine.StartServer())
		{
			Boot(pServer);
			Run("tap HomeWindow.OnClickChallenge", "wait 2", "tap PreChallengeFriendWindow.OnClickNewGame", "wait 2", "tap ChallengeFriendWindow.OnClickInvite", "wait 1");
			Assert.Contains("m_labelNoPlayers: There is nobody to invite.", Run("screen"));
			// Without Facebook the invite list is empty and the window holds a UIConnectFacebook
			// component among its children.
			Assert.True(UnityEngine.Object.FindObjectOfType<ChallengeFriendWindow>().GetComponentInChildren<UIConnectFacebook>() != null);
		}
	}

	[Fact]
	public void TheGiftWindowWithoutFacebookHasNoFriendsToSendTo()
	{
		using (var pServer = TestEngine.StartServer())
		{
			Boot(pServer);
			Run("tap HeaderFrame.OnClickAccessButton 5-GiftWindow", "wait 1");
			string sScreen = Run("screen");
			Assert.Contains("m_labelNoFriends: Add friends to send them gifts.", sScreen);
			Assert.Contains("m_labelCooldown: You can send a gift every 1h.", sScreen);
		}
	}

	[Fact]
	public void AGiftOfTheOperatorIsPaidOnceAtTheNextStartAndTheCollectionTutorialShowsOnce()
	{
		using (var pServer = TestEngine.StartServer())
		{
			string sData = Boot(pServer);
			long iId = PlayerDataManager.GetData().GetId();
			// Operate answers with a summary line naming the gift and player; the gift waits on
			// the server until the device's next start.
			Assert.Equal("gift 1 for player " + iId + ": 100 Coin", pServer.Operate("gift " + iId + " Coin Coin 100"));
			Boot(pServer, sData);
			string sScreen = Run("screen");
			// The first start after the gift shows its reward popup together with the collection
			// tutorial.
			Assert.Contains("m_labelRewardName: Coins\n  m_labelQuantity: x100", sScreen.Replace("\r", ""));
			Assert.Contains("popup TutorialPopup", sScreen);
			Run("tap RewardPopup.OnClickCollect", "wait 2");
			// 600 is the starting 500 plus the 100-coin gift; after collecting, the server's gift
			// list for the player is empty, so the gift cannot be paid again.
			Assert.Equal(600, PlayerDataManager.GetData().GetCoin());
			Assert.Contains("\"result\":[]", Get(pServer, "RequestGifts?player_id=" + iId));

			Boot(pServer, sData);
			// The next start shows no popup and leaves the coins at 600.
			Assert.DoesNotContain("popup", Run("screen"));
			Assert.Equal(600, PlayerDataManager.GetData().GetCoin());

			// The collection tutorial, completed with the first reward, does not show with the next one.
			pServer.Operate("gift " + iId + " Coin Coin 100");
			Boot(pServer, sData);
			sScreen = Run("screen");
			Assert.Contains("popup RewardPopup", sScreen);
			Assert.DoesNotContain("TutorialPopup", sScreen);
		}
	}

	[Fact]
	public void APowerUpGiftAndTheSeasonEndTakenFromTheServerKeepOneInventoryRowPerItem()
	{
		using (var pServer = TestEngine.StartServer())
		{
			string sData = Boot(pServer);
			long iId = PlayerDataManager.GetData().GetId();
			// The Skip gift is collected before the season ends, so the start after the season
			// takes the server's inventory with the Skip already in it.
			pServer.Operate("gift " + iId + " PowerUp Skip 2");
			Boot(pServer, sData);
			Run("tap RewardPopup.OnClickCollect", "wait 2");
			pServer.Operate("season");
			// The season's end makes the next start take the server's data.
			Boot(pServer, sData);
			// The device's stored inventory must still hold exactly one row for Skip.
			Assert.Single(MissionJobsTests.Rows(sData, "select quantity from inventory where item = 'Skip'"));
		}
	}

	[Fact]
	public void TheSeasonEndPaysTheSeasonRewardAndTheMedalsShowInTheRankingAndTheProfile()
	{
		using (var pServer = TestEngine.StartServer())
		{
			string sData = Boot(pServer);
			long iId = PlayerDataManager.GetData().GetId();
			// The ranking score that a won challenge sends.
			Get(pServer, "ProcessMprankUpdate?score=30&player_id=" + iId);
			// The player scored above is the only one placed in the season that ends.
			Assert.Equal("season 1 ended: 1 players placed", pServer.Operate("season"));
			pServer.Operate("gift " + iId + " Coin Coin 100");

			// The gift and the season reward, each queueing the one reward popup, show each reward once.
			Boot(pServer, sData);
			var vShown = new List<string>();
			// The loop stops once no reward popup is open, or after 6 passes as a bound; each pass
			// keeps the screen with a trailing newline so that the x100 check can end on it.
			for (int i = 0; i < 6 && UIPopupManager.IsOpen<RewardPopup>(); i++)
			{
				vShown.Add(Run("screen").Replace("\r", "") + "\n");
				Run("tap RewardPopup.OnClickCollect", "wait 2");
			}
			Assert.False(UIPopupManager.IsOpen<RewardPopup>());
			Assert.Single(vShown, s => s.Contains("m_labelQuantity: x100\n"));
			// The season reward of 1,000 coins shows first; 1600 is the starting 500, plus that
			// 1,000, plus the 100-coin gift.
			Assert.Contains("m_labelRewardName: Coins\n  m_labelQuantity: x1,000", vShown[0]);
			Assert.Equal(1600, PlayerDataManager.GetData().GetCoin());
			Assert.Equal(1, PlayerDataManager.GetData().LastSeasonPlacement);

			Run("tap HeaderFrame.OnClickAccessButton 2-RankingWindow", "wait 2");
			// The single placement shows as one gold medal for Brazil in the country ranking, and
			// again in the profile.
			Assert.Contains("m_labelName: Brazil\n  m_labelGoldMedals: 1\n  m_labelSilverMedals: 0", Run("screen").Replace("\r", ""));
			Run("tap HeaderFrame.OnClickAccessButton 3-ProfileWindow", "wait 2");
			Assert.Contains("m_labelMedalGold: 1", Run("screen"));
		}
	}

	[Fact]
	public void AfterADefeatTheSummarysAdButtonShowsTheHouseAdAndCollectingItPaysItsReward()
	{
		using (var pServer = TestEngine.StartServer())
		{
			Boot(pServer);
			// Closing the question popup and confirming Give up ends the mission in defeat, which
			// opens the summary.
			MissionJobsTests.PlayFirstMission();
			Run("press GameplayQuestionPopup m_buttonClose", "wait 1", "press GenericPopup \"Give up\"", "wait 4");
			Assert.Contains("m_labelTitle: Defeat", Run("screen"));
			// What the summary asked when it showed its ad button.
			Assert.True(OktDirect.AdSystem.CanShowEvent("Defeat_Powerup"));
			Run("tap SummaryPopup.OnClickAds", "wait 2");
			Assert.Contains("m_labelDescription: Try our other quiz game! Collect 100 coins.", Run("screen"));
			Run("tap QuizAdsNetworkPopup.OnClickAction", "wait 2");
			Assert.DoesNotContain("QuizAdsNetworkPopup", Run("screen"));
			// 600 is the starting 500 plus the ad's 100 coins.
			Assert.Equal(600, PlayerDataManager.GetData().GetCoin());
		}
	}

	[Fact]
	public void TheCountryRankingListsTheCountriesAndTheFriendsTabIsOffline()
	{
		using (var pServer = TestEngine.StartServer())
		{
			Boot(pServer);
			// Find me before the country ranking has arrived has nothing to look in yet.
			Assert.Equal("tapped RankingWindow.OnClickFindMe", Run("tap HeaderFrame.OnClickAccessButton 2-RankingWindow", "tap RankingWindow.OnClickFindMe"));
			Run("wait 2");
			// Once the ranking has arrived it holds 12 country rows.
			Assert.Equal(12, UnityEngine.Object.FindObjectsOfType<RankingDataView>().Length);
			Assert.Equal("tapped RankingWindow.OnClickFindMe", Run("tap RankingWindow.OnClickFindMe"));
			Run("tap RankingWindow.OnClickFriendsTab", "wait 1");
			Assert.Contains("label title: The ranking is not available offline.", Run("screen"));
		}
	}

	[Fact]
	public void ALongCountryRankingPulledPastItsBottomAndItsTopKeepsAllItsCountries()
	{
		// Adds 38 countries with ids 300 to 337, all with the same flag and lokaki value, just
		// before the config's closing tag.
		string sCountries = string.Concat(Enumerable.Range(300, 38).Select(i => "<Country id=\"" + i + "\" flag=\"BR\" lokaki=\"1301\"/>"));
		using (var pServer = TestEngine.StartServer(("</CountriesConfig>", sCountries + "</CountriesConfig>")))
		{
			Boot(pServer);
			Run("tap HeaderFrame.OnClickAccessButton 2-RankingWindow", "wait 2", "drag RankingWindow m_scrollRanking 20000", "wait 2");
			// After a drag far past the bottom and then one far past the top, the list must hold
			// 50 rows both times.
			Assert.Equal(50, UnityEngine.Object.FindObjectsOfType<RankingDataView>().Length);
			Run("drag RankingWindow m_scrollRanking -20000", "wait 2");
			Assert.Equal(50, UnityEngine.Object.FindObjectsOfType<RankingDataView>().Length);
		}
	}

	[Fact]
	public void TheOwnProfileShowsTheStatsAndChangesTheCountryOnTheServer()
	{
		using (var pServer = TestEngine.StartServer())
		{
			Boot(pServer);
			Run("tap HeaderFrame.OnClickAccessButton 3-ProfileWindow", "wait 2");
			string sScreen = Run("screen");
			Assert.Contains("m_labelTotalGames: 0", sScreen);
			Assert.Contains("m_labelMedalGold: 0", sScreen);
			Run("tap ProfileWindow.OnClickChangeCountry", "wait 2", "tap SelectCountryPopup.OnClickCountryOption Japan", "tap SelectCountryPopup.OnClickConfirm", "wait 2");
			// The server's player data now holds the new country's id, as a string.
			Assert.Contains("\"rep_country_id\":\"96\"", Get(pServer, "RequestPlayerData?id_list=[" + PlayerDataManager.GetData().GetId() + "]"));
		}
	}

	[Fact]
	public void SettingsSwitchTheMusicOffEndInTheUnavailableGameCenterAndConnectFacebook()
	{
		using (var pServer = TestEngine.StartServer())
		{
			Boot(pServer);
			Run("tap HeaderFrame.OnClickAccessButton 4-SettingsWindow", "wait 1");
			// The placeholder's toggle starts with no style: the first tap shows "On", the second turns the music off.
			Run("tap SettingsWindow.OnClickToggleMusic m_buttonMusicToggle", "tap SettingsWindow.OnClickToggleMusic m_buttonMusicToggle");
			Assert.False(ClbSound.IsSoundGroupEnabled(SOUND_GROUP.Music));
			Run("tap SettingsWindow.OnClickConnectGameCenter", "wait 1");
			// Connecting Game Center fails with the retry message, and that popup has to be closed
			// before the Facebook toggle is pressed.
			Assert.Contains("m_labelDescription: Could not sign in. Please try again.", Run("screen"));
			Run("tap GenericPopup.OnClickClose", "wait 1", "press SettingsWindow m_buttonToggleConnect", "wait 1");
			string sScreen = Run("screen");
			// Once connected, the toggle reads Disconnect and the name shown is User 1.
			Assert.Contains("m_pTextLabel: Disconnect", sScreen);
			Assert.Contains("m_labelName: User 1", sScreen);
			Run("tap SettingsWindow.OnClickCredits", "wait 1");
			Assert.Contains("popup CreditsPopup", Run("screen"));
		}
	}
}
