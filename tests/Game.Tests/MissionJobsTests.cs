using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using UnityStandIn;
using Xunit;

/// <summary>
/// Worlds, map, themes, the quiz, power-ups, the summary, level-up, the daily question and energy,
/// from the host's boot of a new device through typed commands. The
/// quiz times its read and next-question waits with a real clock, so the tests let real time pass
/// there; the server serves the shipped settings with a 1 s read time to keep that short.
/// </summary>
public class MissionJobsTests
{
	private static GameServer.Server s_pServer;
	private static string s_sData;
	private static readonly List<string> s_vAsked = new List<string>();

	/// <summary>A new device booted against an in-process server (with vDefs' replacements in its ServerDefs too), signed
	/// in as a guest, at HomeWindow (the country question and the login offer closed).</summary>
	private static GameServer.Server Boot(params (string sOld, string sNew)[] vDefs)
	{
		s_pServer = TestEngine.StartServer(vDefs.Append(("<QuestionPrepareDuration>5<", "<QuestionPrepareDuration>1<")).ToArray());
		s_sData = TestEngine.StartDevice(s_pServer);
		Assert.True(PlayerHost.Host.RunUntil(() => UIWindowManager.IsOpen<LoginWindow>(), 60));
		Run("tap LoginWindow.OnClickGuest");
		Assert.True(PlayerHost.Host.RunUntil(() => UIPopupManager.IsOpen<SelectCountryPopup>(), 60));
		Run("wait 1", "tap SelectCountryPopup.OnClickClose");
		OfferPopup pOffer = UIPopupManager.GetPopup<OfferPopup>(false);
		Assert.True(PlayerHost.Host.RunUntil(() => pOffer.IsOpen() && !pOffer.IsAnimating(), 10));
		Run("tap OfferPopup.OnClickClose", "wait 1");
		Assert.StartsWith("window HomeWindow (current)", Run("screen"));
		return s_pServer;
	}

	/// <summary>Runs the typed commands; returns what the last one prints.</summary>
	private static string Run(params string[] vLines)
	{
		string sOut = null;
		foreach (string sLine in vLines)
		{
			sOut = PlayerHost.Host.Execute(sLine);
			Assert.False(sOut.StartsWith("no ") || sOut.StartsWith("error"), sLine + ": " + sOut);
		}
		return sOut;
	}

	/// <summary>Runs frames at the pace of real time (the quiz's clock) until pDone holds; false after 20 s.</summary>
	private static bool Real(Func<bool> pDone)
	{
		for (var pClock = Stopwatch.StartNew(); !pDone(); Thread.Sleep(10))
		{
			if (pClock.Elapsed.TotalSeconds > 20) return false;
			Engine.Step();
		}
		return true;
	}

	/// <summary>The quiz's current question, once its answers can be tapped (past the Eliminate tutorial's moment).</summary>
	private static QuestionData Ready(MissionManager pManager)
	{
		Assert.True(Real(() => pManager.GetState() == MissionManager.STATE.WaitAnswer
			&& (pManager.GetCurrentQuestion().GetTimePast() > 0.6f || UIPopupManager.IsOpen<TutorialPopup>())));
		return pManager.GetCurrentQuestion();
	}

	private static string[] Rows(string sQuery) => Rows(s_sData, sQuery);

	/// <summary>The first column of the player data rows of the device sData that sQuery selects.</summary>
	internal static string[] Rows(string sData, string sQuery)
	{
		var pDb = new SQLiteDB();
		pDb.Open(Path.Combine(sData, "PlayerData.dat"));
		var pQuery = new SQLiteQuery(pDb, sQuery);
		var vRows = new List<string>();
		while (pQuery.Step()) vRows.Add(pQuery.ToDictionary().Values.First());
		pQuery.Release();
		pDb.Close();
		return vRows.ToArray();
	}

	/// <summary>Home to the first mission of Stage 1 (its rules first) and into its quiz.</summary>
	internal static void PlayFirstMission()
	{
		Run("tap HomeWindow.OnClickSinglePlayer", "wait 2", "tap StageSelectWindow.OnClickWorldItem \"Stage 1\"", "wait 2",
			"tap MissionMapWindow.OnClickMissionItem 1", "wait 2", "tap GameplayRulesPopup.OnClickOk", "wait 2",
			"tap PreMissionPopup.OnClickPlay", "wait 2");
	}

	/// <summary>Taps the right answer or a wrong one still in play, by its text, and lets the next question (or the
	/// end) come. After a wrong answer the Eliminate tutorial may point at its power-up first: that is tapped, as the
	/// tutorial asks.</summary>
	private static void Answer(bool bRight)
	{
		GameplayQuestionPopup pPopup = UIPopupManager.GetPopup<GameplayQuestionPopup>(true);
		MissionManager pManager = pPopup.GetMissionManager();
		QuestionData pQuestion = Ready(pManager);
		if (UIPopupManager.IsOpen<TutorialPopup>()) Run("wait 1", "tap GameplayQuestionPopup.OnClickPowerup Eliminate", "wait 1");
		s_vAsked.Add(pQuestion.GetQuestionId().ToString());
		string sRight = pQuestion.GetCorrectAnswer().answer;
		string sWrong = pPopup.GetComponentsInChildren<UIOktButton>().First(b => b.name.StartsWith("Answer") && b.isEnabled && b.text != sRight).text;
		Run("press GameplayQuestionPopup \"" + (bRight ? sRight : sWrong) + "\"");
		Assert.True(Real(() => pManager.GetState() != MissionManager.STATE.WaitAnswer && pManager.GetState() != MissionManager.STATE.PrepareNext));
		Run("wait 4");
	}

	[Fact]
	public void AWorldAMissionAndItsThemeAreChosenAndTheQuizStartsForOneEnergy()
	{
		using (Boot())
		{
			Run("tap HomeWindow.OnClickSinglePlayer", "wait 2");
			string sScreen = Run("screen");
			Assert.Contains("m_labelTitle: Stage 2", sScreen);
			Assert.Contains("m_labelLockDescription: Finish the previous stage to unlock this one.", sScreen);
			Run("tap StageSelectWindow.OnClickWorldItem \"Stage 2\"", "wait 2");
			Assert.StartsWith("window StageSelectWindow (current)", Run("screen"));

			Run("tap StageSelectWindow.OnClickWorldItem \"Stage 1\"", "wait 2");
			sScreen = Run("screen");
			Assert.StartsWith("window MissionMapWindow (current)", sScreen);
			Assert.Equal(5, sScreen.Split('\n').Count(s => s.Contains("StageNumber:")));
			// A locked node opens nothing; the first one shows the rules, then its theme.
			Run("tap MissionMapWindow.OnClickMissionItem 2", "wait 2");
			Assert.DoesNotContain("popup", Run("screen"));
			Run("tap MissionMapWindow.OnClickMissionItem 1", "wait 2", "tap GameplayRulesPopup.OnClickOk", "wait 2");
			sScreen = Run("screen");
			Assert.Contains("popup PreMissionPopup", sScreen);
			Assert.Contains("m_labelThemeName: Sprints and Relays", sScreen);

			Run("tap PreMissionPopup.OnClickPlay", "wait 2");
			sScreen = Run("screen");
			Assert.Contains("popup GameplayQuestionPopup", sScreen);
			Assert.Contains("m_labelTitle: Question 1/5", sScreen);
			Assert.Equal(9, PlayerDataManager.GetData().GetEnergy());
		}
	}

	[Fact]
	public void AWorldWithNoMapStyleStillShowsItsMissions()
	{
		using (Boot(("<Map id=\"1\">", "<Map id=\"9\">")))
		{
			Run("tap HomeWindow.OnClickSinglePlayer", "wait 2", "tap StageSelectWindow.OnClickWorldItem \"Stage 1\"", "wait 3");
			string sScreen = Run("screen");
			Assert.Equal(5, sScreen.Split('\n').Count(s => s.Contains("StageNumber:")));
			Assert.DoesNotContain("LoadingScreenFrame", sScreen);
		}
	}

	[Fact]
	public void TheThirdWrongAnswerLosesTheMission()
	{
		using (Boot())
		{
			PlayFirstMission();
			s_vAsked.Clear();
			Answer(true);
			for (int i = 0; i < 3; i++) Answer(false);
			string sScreen = Run("screen");
			Assert.Contains("popup SummaryPopup", sScreen);
			Assert.Contains("m_labelTitle: Defeat", sScreen);
			Assert.DoesNotContain("GameplayQuestionPopup", sScreen);
			Assert.Subset(Rows("select question_id from knownquestion").ToHashSet(), s_vAsked.ToHashSet());
		}
	}

	[Fact]
	public void PowerUpsAreBoughtWithCoinsAndHelpWithTheQuestion()
	{
		using (Boot())
		{
			// With no coins and none in stock, a power-up's button does nothing.
			PlayerDataManager.GetData().SetCoin(0);
			PlayFirstMission();
			GameplayQuestionPopup pPopup = UIPopupManager.GetPopup<GameplayQuestionPopup>(true);
			Ready(pPopup.GetMissionManager());
			Run("press GameplayQuestionPopup Eliminate", "wait 2");
			Assert.DoesNotContain(pPopup.GetComponentsInChildren<UIOktButton>(), b => b.name.StartsWith("Answer") && !b.isEnabled);
			PlayerDataManager.GetData().SetCoin(500);
			Answer(true);

			QuestionData pQuestion = Ready(pPopup.GetMissionManager());
			Run("press GameplayQuestionPopup Eliminate", "wait 2");
			// Two wrong answers are out: pressing them does nothing.
			UIOktButton[] vOut = pPopup.GetComponentsInChildren<UIOktButton>().Where(b => b.name.StartsWith("Answer") && !b.isEnabled).ToArray();
			Assert.Equal(2, vOut.Length);
			Assert.DoesNotContain(vOut, b => b.text == pQuestion.GetCorrectAnswer().answer);
			Run("press GameplayQuestionPopup BonusTime", "wait 0.5");
			Assert.Matches("m_labelRemainingTime: 2[0-9]s", Run("screen"));
			Run("press GameplayQuestionPopup Tip", "wait 1");
			Assert.Contains("m_labelDescription: " + pQuestion.GetTip(), Run("screen"));
			Run("tap GenericPopup.OnClickClose", "wait 1", "press GameplayQuestionPopup Skip", "wait 2");
			Assert.NotSame(pQuestion, pPopup.GetMissionManager().GetCurrentQuestion());
			Assert.Contains("m_labelTitle: Question 2/5", Run("screen"));
			Assert.Equal(300, PlayerDataManager.GetData().GetCoin());
		}
	}

	[Fact]
	public void AWonMissionIsSavedAndItsStarsLevelThePlayerUpAndOnlyItsSummaryShowsTheFirstWinBonus()
	{
		// The rate-me prompt comes after a victory from the first mission on.
		using (Boot(("<RateMeRequirement>9999<", "<RateMeRequirement>1<")))
		{
			long iId = PlayerDataManager.GetData().GetId();
			PlayFirstMission();
			for (int i = 0; i < 5; i++) Answer(true);
			string sScreen = Run("screen");
			Assert.Contains("m_labelTitle: Victory!", sScreen);
			// The first win of a mission never played before has its bonus; each answer counts once.
			Assert.Contains("m_labelDescriptionVictory: First win bonus!", sScreen);
			Assert.Contains("\"m_lQuestionAnswered\":{\"1\":5}", PlayerDataManager.GetData().PlayerStats.ToJson());
			Assert.Equal(5, Rows("select question_id from knownquestion").Length);
			// Once the stars are in, "No, thanks" only postpones the rate-me prompt.
			Run("wait 2", "press GenericPopup \"No, thanks\"", "wait 1");
			Assert.True(UnityEngine.PlayerPrefs.GetInt(GameRateMeController.PREFS_KEY_LATEST_SEEN, 0) > 0);
			// Saved on the device and, once the server has the progress, no longer marked changed; the server ranks the score.
			Assert.Equal(new[] { "3" }, Rows("select stars from missionsave where mission_id = 1 and changed = 0"));
			using (var pClient = new HttpClient())
			{
				string sRank = pClient.GetStringAsync(s_pServer.BaseUrl + "/RequestMissionRank?player_id=0&mission_id=1").Result;
				Assert.Contains("\"player_id\":" + iId, sRank);
			}

			// The first win's 50 coins; then 3 stars are 300 experience: level 2, its 100 coins and a full energy bar.
			Run("tap SummaryPopup.OnClickNext", "wait 4");
			Assert.Contains("m_labelQuantity: x50", Run("screen"));
			Run("tap RewardPopup.OnClickCollect", "wait 4");
			sScreen = Run("screen");
			Assert.Contains("popup LevelUpPopup", sScreen);
			Assert.Contains("m_labelLevel: Level 2!", sScreen);
			Assert.Contains("m_labelReward: 100", sScreen);
			Assert.Equal(650, PlayerDataManager.GetData().GetCoin());
			Assert.Equal(10, PlayerDataManager.GetData().GetEnergy());
			string sHeader = sScreen.Substring(sScreen.IndexOf("frame HeaderFrame"));
			Assert.Contains("m_labelLevel: 2", sHeader.Substring(0, sHeader.IndexOf("popup")));
			// Then the walk to the next node, and its pre-mission popup.
			Run("tap LevelUpPopup.OnClickClose", "wait 4");
			Assert.Contains("m_labelThemeTitle: Random theme", Run("screen"));
			// Its defeat, in the same (reused) summary, has no first win bonus.
			Run("tap PreMissionPopup.OnClickStartRandom", "wait 6", "press GameplayQuestionPopup m_buttonClose", "wait 1", "press GenericPopup \"Give up\"", "wait 4");
			sScreen = Run("screen");
			Assert.Contains("m_labelTitle: Defeat", sScreen);
			Assert.DoesNotContain("First win bonus!", sScreen);
		}
	}

	[Fact]
	public void TheDailyQuestionRightlyAnsweredGivesARewardOncePerDay()
	{
		using (Boot())
		{
			Assert.Contains("m_labelAmount: 1", Run("screen"));
			Run("tap HomeWindow.OnClickDailyQuestion", "wait 2");
			Assert.Contains("m_labelTitle: Daily question", Run("screen"));
			Answer(true);
			// With a full energy bar the reward is 100 coins or a power-up.
			string sScreen = Run("screen");
			Assert.Contains("popup RewardPopup", sScreen);
			Run("tap RewardPopup.OnClickCollect", "wait 2");
			Assert.True(PlayerDataManager.GetData().GetCoin() == 600 ||
				UtilityScript.GetEnumValues<POWER_UP>().Any(e => PlayerDataManager.Instance.GetInventory().GetPowerupAvailable(e) == 1), sScreen);
			Assert.False(PlayerDataManager.Instance.CanOfferDailyQuestion());
			Run("tap HomeWindow.OnClickDailyQuestion", "wait 2");
			Assert.DoesNotContain("popup", Run("screen"));
		}
	}

	[Fact]
	public void EachStartCostsOneEnergyAndWithNoneLeftTheNoEnergyPopupOffersAnUnpaidRefill()
	{
		using (Boot())
		{
			PlayFirstMission();
			for (int i = 10; i > 0; i--)
			{
				Assert.Equal(i - 1, PlayerDataManager.GetData().GetEnergy());
				Run("press GameplayQuestionPopup m_buttonClose", "wait 1", "press GenericPopup \"Give up\"", "wait 4");
				Assert.Contains("m_labelTitle: Defeat", Run("screen"));
				Run("tap SummaryPopup.OnClickRetry", "wait 2", "tap GameplayRulesPopup.OnClickOk", "wait 2", "tap PreMissionPopup.OnClickPlay", "wait 2");
			}
			string sScreen = Run("screen");
			Assert.Contains("popup NoEnergyPopup", sScreen);
			Assert.DoesNotContain("GameplayQuestionPopup", sScreen);
			// The refill reaches the store, whose purchase ends cancelled: no failure, nothing given.
			Run("tap NoEnergyPopup.OnClickBuy", "wait 2");
			sScreen = Run("screen");
			Assert.Contains("popup NoEnergyPopup", sScreen);
			Assert.DoesNotContain("The purchase failed", sScreen);
			Assert.Equal(0, PlayerDataManager.GetData().GetEnergy());
			// The energy spent stays spent after the app is closed and started again.
			Run("quit");
			TestEngine.StartDevice(s_pServer, s_sData);
			Assert.True(PlayerHost.Host.RunUntil(() => UIWindowManager.GetCurrentWindow() is HomeWindow, 60));
			Assert.Equal(0, PlayerDataManager.GetData().GetEnergy());
		}
	}
}
