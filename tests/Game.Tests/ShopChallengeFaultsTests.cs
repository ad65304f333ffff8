using System;
using System.Linq;
using OutsideServices;
using UnityStandIn;
using Xunit;

/// <summary>
/// The shop's validation, the offers' triggers, the map's pre-mission ad, the challenges' header refresh and result
/// title, the profile's win ratio, the invite tab and the country ranking's paging, from the host's boot of a device
/// through typed commands.
/// </summary>
public class ShopChallengeFaultsTests
{
	private static string Run(params string[] vLines) => TestEngine.Run(vLines);

	[Fact]
	public void APaidPurchaseTheServerDoesNotValidateStaysPendingAndGivesNothing()
	{
		using (var pServer = TestEngine.StartServer())
		{
			HubJobsTests.Boot(pServer);
			Run("tap HeaderFrame.OnClickMoreCoin", "wait 1");
			BillingService.AnswerNextPurchase(PurchaseResult.Paid, "{\"orderId\":\"GPA.1\"}", "signature-1");
			Run("tap ShopItemDataView.OnClickBuy 1,000", "wait 2");
			Assert.Contains("m_labelDescription: Purchase failed!!", Run("screen"));
			// The store keeps the purchase to validate again, instead of clearing it as validated.
			Assert.Contains("signature-1", UnityEngine.PlayerPrefs.GetString("OktStoreManager.PendingValidations"));
			Assert.Equal(500, PlayerDataManager.GetData().GetCoin());
		}
	}

	[Fact]
	public void TheLoginOfferShowsAtLoginWithoutOddsAndTheNoEnergyOfferOnlyOnClosingNoEnergyPopup()
	{
		// The login offer has no odds; a third offer, listed before the no-energy one, is for closing a popup named
		// "EnergyPopup", a part of NoEnergyPopup's name.
		using (var pServer = TestEngine.StartServer(("<trigger name=\"OnLogin\" odds=\"1\"/>", "<trigger name=\"OnLogin\"/>"), ("<Offer id=\"2\"",
			"<Offer id=\"3\" data=\"coin.pack1\" image=\"\" time=\"0\" daily_frequency=\"1\"><trigger name=\"OnClosePopup\" option=\"EnergyPopup\" odds=\"1\"/></Offer><Offer id=\"2\"")))
		{
			HubJobsTests.Boot(pServer, null, false);
			Run("tap SelectCountryPopup.OnClickCountryOption Brazil", "tap SelectCountryPopup.OnClickConfirm", "wait 1", "tap GenericPopup.OnClickClose", "wait 1");
			Assert.Contains("m_labelPrice: USD 4.99", Run("screen"));
			PlayerDataManager.GetInstance().SetEnergy(0);
			Run("tap OfferPopup.OnClickClose", "wait 1", "tap HomeWindow.OnClickSinglePlayer", "wait 2", "tap StageSelectWindow.OnClickWorldItem \"Stage 1\"", "wait 2",
				"tap MissionMapWindow.OnClickMissionItem 1", "wait 2", "tap GameplayRulesPopup.OnClickOk", "wait 2", "tap PreMissionPopup.OnClickPlay", "wait 2");
			Assert.DoesNotContain("OfferPopup", Run("screen"));
			Run("tap NoEnergyPopup.OnClickClose", "wait 2");
			Assert.Contains("popup OfferPopup\n  [tap] OnClickBuy OnClickClose\n  m_labelPrice: USD 1.99", Run("screen").Replace("\r", ""));
		}
	}

	[Fact]
	public void ABalanceOfferOpensOnlyWhenTheNewBalanceFallsBelowItsMinimum()
	{
		using (var pServer = TestEngine.StartServer(("<Offer id=\"2\"",
			"<Offer id=\"3\" data=\"coin.pack1\" image=\"\" time=\"0\" daily_frequency=\"1\"><trigger name=\"OnBalanceChange\" option=\"0,100\" odds=\"1\"/></Offer><Offer id=\"2\"")))
		{
			HubJobsTests.Boot(pServer);
			OfferTriggerEvents.OnBalanceChanged(50, 500);
			Assert.DoesNotContain("OfferPopup", Run("wait 1", "screen"));
			OfferTriggerEvents.OnBalanceChanged(500, 50);
			Assert.Contains("popup OfferPopup", Run("wait 1", "screen"));
		}
	}

	[Fact]
	public void ALockedMissionPlaysNoPreMissionAdAndAnUnlockedOneDoes()
	{
		using (var pServer = TestEngine.StartServer(("</HouseAds>", "<Ad zone=\"interstitial\" event=\"PreMissionEvent\" resource=\"{GameServer}/images/HouseAd.png\" text=\"Before the mission\"/></HouseAds>")))
		{
			HubJobsTests.Boot(pServer);
			// The house ad filled (the game itself preloads no pre-mission ad), then past the ad's start-up cooldown.
			OktDirect.AdSystem.PreloadAd("PreMissionEvent");
			Run("wait 60", "tap HomeWindow.OnClickSinglePlayer", "wait 2", "tap StageSelectWindow.OnClickWorldItem \"Stage 1\"", "wait 2", "tap MissionMapWindow.OnClickMissionItem 2", "wait 2");
			Assert.DoesNotContain("QuizAdsNetworkPopup", Run("screen"));
			Run("tap MissionMapWindow.OnClickMissionItem 1", "wait 2");
			Assert.Contains("m_labelDescription: Before the mission", Run("screen"));
		}
	}

	[Fact]
	public void TheHeaderRefreshesTheChallengesOnResumeAndAWonMatchIsTitledAndCountedInTheWinRatioAfterARestartToo()
	{
		// The quiz times itself by the clock (here 1 s to read each question).
		using (var pServer = TestEngine.StartServer(("<QuestionPrepareDuration>5<", "<QuestionPrepareDuration>1<")))
		{
			HubJobsTests.Boot(pServer);
			long iB = PlayerDataManager.GetData().GetId();
			string sDeviceA = HubJobsTests.Boot(pServer);
			long iA = PlayerDataManager.GetData().GetId();
			// Another player challenges this one, scoring nothing; the header's refresh on the next resume shows it.
			HubJobsTests.Get(pServer, "ProcessNewChallenge?player_id=" + iB + "&challenge_json=" + Uri.EscapeDataString("{\"theme_id\":\"1\",\"player1_id\":\"" + iB
				+ "\",\"player2_id\":\"" + iA + "\",\"questions_json\":\"[18,21,20,19,1]\",\"winner_id\":\"-1\",\"stage\":\"FIRST_MATCH\",\"scores_json\":\"{\\\"" + iB + "\\\":[0,0,0,0,0]}\"}"));
			Assert.Equal(0, MultiplayerManager.GetInstance().GetNotificationsCount());
			Run("pause 1", "wait 5");
			Assert.Equal(1, MultiplayerManager.GetInstance().GetNotificationsCount());

			// The my-turn tab lists the challenge waiting for this player.
			Run("tap HomeWindow.OnClickChallenge", "wait 2", "tap PreChallengeFriendWindow.OnClickMyTurn", "wait 1");
			Assert.Contains("m_labelScores: Guest 0 x 0 Guest", Run("screen"));
			Run("tap PreChallengeFriendWindow.OnClickChallengeDataView Guest", "wait 2");
			Assert.True(HubJobsTests.RealTime(() =>
			{
				var pPopup = UnityEngine.Object.FindObjectOfType<GameplayQuestionPopup>();
				if (pPopup != null && pPopup.GetMissionManager().GetState() == MissionManager.STATE.WaitAnswer)
				{
					string s = Run("screen");
					foreach (string sPowerup in new[] { "Skip", "BonusTime", "Eliminate", "Tip" })
					{
						if (s.Contains("popup TutorialPopup") && s.Contains("]" + sPowerup + "[")) Run("tap GameplayQuestionPopup.OnClickPowerup " + sPowerup);
					}
					Run("press GameplayQuestionPopup \"" + pPopup.GetMissionManager().GetCurrentQuestion().GetCorrectAnswer().answer + "\"");
				}
				return UIPopupManager.IsOpen<SummaryPvpPopup>();
			}, 120));
			Assert.Contains("popup SummaryPvpPopup\n  [tap] OnClickClose\n  m_labelTitle: Victory!", Run("screen").Replace("\r", ""));
			Run("tap SummaryPvpPopup.OnClickClose", "wait 2", "tap HeaderFrame.OnClickAccessButton 3-ProfileWindow", "wait 2");
			Assert.Equal(1f, UnityEngine.Object.FindObjectOfType<ProfileWindow>().GetComponentsInChildren<UIProgressBar>().First(b => b.name == "m_barWinRatio").value);

			HubJobsTests.Boot(pServer, sDeviceA);
			Assert.Equal((1, 1), (PlayerDataManager.GetData().PlayerStats.GetChallenges(), PlayerDataManager.GetData().PlayerStats.GetWins()));
		}
	}

	[Fact]
	public void PagingUpTheShortCountryListKeepsEachCountryOnceAndTheFriendsTabTakenMeanwhileGetsNoCountryRows()
	{
		string sExceptions = "";
		UnityEngine.LogCallback dLog = (s, t, e) => sExceptions += e == UnityEngine.LogType.Exception ? s + "\n" : "";
		using (var pServer = TestEngine.StartServer())
		{
			HubJobsTests.Boot(pServer, null, true, "OnClickFacebook");
			UnityEngine.Application.logMessageReceived += dLog;
			// Dragged past its top while the country tab builds its list again, the list pages up; the friends tab is taken
			// before that page is added.
			Run("tap HeaderFrame.OnClickAccessButton 2-RankingWindow", "wait 2", "tap RankingWindow.OnClickCountryTab", "drag RankingWindow m_scrollRanking -100",
				"tap RankingWindow.OnClickFriendsTab", "wait 2");
			Assert.Equal(new[] { "User 1" }, UnityEngine.Object.FindObjectsOfType<RankingDataView>().Select(v => v.PlayerData?.Name));
			Run("tap RankingWindow.OnClickCountryTab", "wait 2", "drag RankingWindow m_scrollRanking -100", "wait 2");
			UnityEngine.Application.logMessageReceived -= dLog;
			Assert.Equal("", sExceptions);
			Assert.Equal(Enumerable.Repeat(1, 12), UnityEngine.Object.FindObjectsOfType<RankingDataView>().GroupBy(v => v.CountryData.Id).Select(g => g.Count()));
		}
	}

	[Fact]
	public void SwitchingToTheInvitesTabTwiceLowersTheBottomOfTheListOnce()
	{
		using (var pServer = TestEngine.StartServer())
		{
			HubJobsTests.Boot(pServer);
			Run("tap HomeWindow.OnClickChallenge", "wait 2", "tap PreChallengeFriendWindow.OnClickNewGame", "wait 2");
			Run("tap ChallengeFriendWindow.OnClickInvite", "wait 1", "tap ChallengeFriendWindow.OnClickInvite", "wait 1");
			UIWidget pBottom = UnityEngine.Object.FindObjectOfType<ChallengeFriendWindow>().GetComponentsInChildren<UIWidget>().First(w => w.name == "m_pContainerBottom");
			Assert.Equal(pBottom.GetStartPosition().y - pBottom.localSize.y, pBottom.cachedTransform.localPosition.y);
		}
	}
}
