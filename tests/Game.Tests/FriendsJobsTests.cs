using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

/// <summary>
/// The jobs behind a Facebook login (friends, the friends ranking and profiles, challenging a friend, energy gifts,
/// invites, the side menu, a Facebook user's account on another device), from the host's boot of two or three devices
/// on one game server through typed commands. Device A logs in with Facebook at its first start (user "User 1"),
/// device B as a guest that connects from Settings (user "User 2").
/// </summary>
public class FriendsJobsTests
{
	private static string Run(params string[] vLines) => TestEngine.Run(vLines);

	private static string BootA(GameServer.Server pServer, string sData = null) => HubJobsTests.Boot(pServer, sData, true, "OnClickFacebook");

	private static string BootB(GameServer.Server pServer)
	{
		string sData = HubJobsTests.Boot(pServer);
		Run("tap HeaderFrame.OnClickAccessButton 4-SettingsWindow", "wait 1", "press SettingsWindow m_buttonToggleConnect", "wait 2",
			"tap HeaderFrame.OnClickAccessButton 1-HomeWindow", "wait 1");
		return sData;
	}

	/// <summary>The types (in their data) of the app requests waiting for the Facebook user sId.</summary>
	private static string[] Requests(GameServer.Server pServer, string sId) =>
		JsonNode.Parse(HubJobsTests.Get(pServer, "graph/me/apprequests?access_token=" + sId))["data"].AsArray()
			.Select(r => (string)JsonNode.Parse((string)r["data"])["type"]).ToArray();

	[Fact]
	public void FriendsSeeEachOtherInTheChallengeAndRankingTabsOpenTheProfileAndChallenge()
	{
		using (var pServer = TestEngine.StartServer())
		{
			string sDeviceA = BootA(pServer);
			BootB(pServer);
			BootA(pServer, sDeviceA);
			Run("tap HeaderFrame.OnClickAccessButton 2-RankingWindow", "wait 2", "tap RankingWindow.OnClickFriendsTab", "wait 2");
			Assert.Equal(new[] { "User 1", "User 2" }, UnityEngine.Object.FindObjectsOfType<RankingDataView>().Select(v => v.PlayerData.Name).OrderBy(s => s));
			Run("tap RankingWindow.OnClickRankItem \"User 2\"", "wait 2");
			string sScreen = Run("screen");
			Assert.StartsWith("window ProfileWindow (current)", sScreen);
			Assert.Contains("m_labelName: User 2", sScreen.Substring(0, sScreen.IndexOf("frame HeaderFrame")));

			Run("tap HeaderFrame.OnClickAccessButton 1-HomeWindow", "wait 1", "tap HomeWindow.OnClickChallenge", "wait 2", "tap PreChallengeFriendWindow.OnClickNewGame", "wait 2");
			Run("tap ChallengeFriendWindow.OnClickPlayerDataView \"User 2\"", "wait 2");
			Assert.StartsWith("window SelectThemeWindow (current)", Run("screen"));
		}
	}

	[Fact]
	public void EnergyIsAskedForSentAndAcceptedOnlyBelowTheMaximum()
	{
		using (var pServer = TestEngine.StartServer())
		{
			// Alone, A sends to nobody: the gift cooldown does not start.
			string sDeviceA = BootA(pServer);
			string sUserA = OutsideServices.FacebookService.UserId;
			Run("tap HeaderFrame.OnClickAccessButton 5-GiftWindow", "wait 1", "tap GiftWindow.OnClickSendEnergy", "wait 1");
			Assert.Contains("m_labelCooldown: You can send a gift every 1h.", Run("screen"));

			string sDeviceB = BootB(pServer);
			string sUserB = OutsideServices.FacebookService.UserId;
			PlayerDataManager.GetInstance().SetEnergy(0);
			Run("tap HomeWindow.OnClickSinglePlayer", "wait 2", "tap StageSelectWindow.OnClickWorldItem \"Stage 1\"", "wait 2",
				"tap MissionMapWindow.OnClickMissionItem 1", "wait 2", "tap GameplayRulesPopup.OnClickOk", "wait 2", "tap PreMissionPopup.OnClickPlay", "wait 2",
				"tap NoEnergyPopup.OnClickAskFriends", "wait 1");
			Assert.Equal(new[] { "AskFor" }, Requests(pServer, sUserA));

			// A answers B's request from its messages, and sends energy.
			BootA(pServer, sDeviceA);
			Run("tap HeaderFrame.OnClickAccessButton 5-GiftWindow", "wait 1", "tap GiftWindow.OnClickMessageView \"User 2\"", "wait 1");
			Assert.Empty(Requests(pServer, sUserA));
			Assert.Equal(new[] { "Sent" }, Requests(pServer, sUserB));
			Run("tap GiftWindow.OnClickSendEnergy", "wait 1");
			Assert.Contains("m_labelCooldown: Next gift in", Run("screen"));

			// B's energy is full at the first tap (the window keeps the gift). Below the maximum, each reopening offers the
			// next gift of A, the read one first, until none is left.
			HubJobsTests.Boot(pServer, sDeviceB);
			Run("tap HeaderFrame.OnClickAccessButton 5-GiftWindow", "wait 1");
			PlayerDataManager.GetInstance().SetEnergy(10);
			Run("tap GiftWindow.OnClickMessageView \"User 1\"", "wait 1");
			Assert.Equal(new[] { "Sent", "Sent" }, Requests(pServer, sUserB));
			PlayerDataManager.GetInstance().SetEnergy(8);
			foreach (int iEnergy in new[] { 9, 10 })
			{
				Run("tap HeaderFrame.OnClickAccessButton 1-HomeWindow", "wait 1", "tap HeaderFrame.OnClickAccessButton 5-GiftWindow", "wait 1");
				Assert.Contains("m_pTextLabel: Take", Run("screen"));
				Run("tap GiftWindow.OnClickMessageView \"User 1\"", "wait 1");
				Assert.Equal(iEnergy, PlayerDataManager.GetData().GetEnergy());
				Assert.Equal(10 - iEnergy, Requests(pServer, sUserB).Length);
			}
			Assert.Contains("m_labelRewardName: Energy", Run("screen"));
			Run("tap HeaderFrame.OnClickAccessButton 1-HomeWindow", "wait 1", "tap HeaderFrame.OnClickAccessButton 5-GiftWindow", "wait 1");
			Assert.Contains("m_labelNoFriends: You have no messages.", Run("screen"));
		}
	}

	[Fact]
	public void TheInvitePopupOfTheInvitesTabInvitesThroughFacebookTwitterAndWhatsApp()
	{
		using (var pServer = TestEngine.StartServer())
		{
			BootA(pServer);
			string sUserA = OutsideServices.FacebookService.UserId;
			BootB(pServer);
			Run("tap HomeWindow.OnClickChallenge", "wait 2", "tap PreChallengeFriendWindow.OnClickNewGame", "wait 2", "tap ChallengeFriendWindow.OnClickInvite", "wait 1");
			Assert.Contains("m_labelNoPlayers: There is nobody to invite.", Run("screen"));
			foreach (string sChannel in new[] { "FBButton", "TwitterButton", "WhatsAppButton" })
			{
				Run("tap ChallengeFriendWindow.OnClickInviteChannels", "wait 1", "tap InvitePopup.OnClick" + sChannel, "tap InvitePopup.OnClickOk", "wait 1");
				Assert.DoesNotContain("popup", Run("screen"));
			}
			Assert.Contains("Invite", Requests(pServer, sUserA));
		}
	}

	[Fact]
	public void EachButtonOfTheSideMenuDoesItsJob()
	{
		using (var pServer = TestEngine.StartServer())
		{
			BootA(pServer);
			foreach (string sButton in new[] { "PlayerProfiler ProfileWindow", "Settings SettingsWindow", "Ranking RankingWindow", "Gift GiftWindow", "Home HomeWindow" })
			{
				string[] v = sButton.Split(' ');
				Run("tap HeaderFrame.OnClickSideMenu", "wait 1", "tap SideMenuPopup.OnClick" + v[0], "wait 2");
				Assert.StartsWith("window " + v[1] + " (current)", Run("screen"));
			}
			Run("tap HeaderFrame.OnClickSideMenu", "wait 1", "tap SideMenuPopup.OnClickToggleMusic", "tap SideMenuPopup.OnClickToggleSFX");
			string sScreen = Run("screen");
			Assert.Contains("m_labelMusicStatus: Off", sScreen);
			Assert.Contains("m_labelSFXStatus: Off", sScreen);
			Assert.False(ClbSound.IsSoundGroupEnabled(SOUND_GROUP.Music) || ClbSound.IsSoundGroupEnabled(SOUND_GROUP.Sfx));
		}
	}

	[Fact]
	public void ADeviceLoggingInAsAnotherDevicesFacebookUserIsOfferedItsAccountAndKeepsOrLoadsItAndTheLoadedOneStays()
	{
		using (var pServer = TestEngine.StartServer())
		{
			BootA(pServer);
			long iA = PlayerDataManager.GetData().GetId();
			string sDeviceC = TestEngine.StartDevice(pServer, null, "User 1");
			Assert.True(PlayerHost.Host.RunUntil(() => UIWindowManager.IsOpen<LoginWindow>(), 60));
			Run("tap LoginWindow.OnClickFacebook");
			Assert.True(PlayerHost.Host.RunUntil(() => UIPopupManager.IsOpen<SelectCountryPopup>(), 60));
			foreach (string sAnswer in new[] { "Keep this one", "Load saved" })
			{
				TestEngine.StartDevice(pServer, sDeviceC, "User 1");
				Assert.True(PlayerHost.Host.RunUntil(() => Run("screen").Contains("m_labelTitle: Saved progress found"), 60));
				Run("press GenericPopup \"" + sAnswer + "\"");
				Assert.True(PlayerHost.Host.RunUntil(() => UIWindowManager.GetCurrentWindow() is HomeWindow, 60));
				Run("wait 2");
				// Kept, the device's own account has no country yet; loaded, A's account competes for Brazil.
				Assert.Equal(sAnswer == "Load saved" ? 27 : 0, PlayerDataManager.GetData().RepresentingCountryId);
			}
			Assert.Equal(iA, PlayerDataManager.GetData().GetId());
			Assert.DoesNotContain("SelectCountryPopup", Run("screen"));

			// Loaded, the account stays on the device: its next start goes to Home with it.
			Run("quit");
			TestEngine.StartDevice(pServer, sDeviceC, "User 1");
			Assert.True(PlayerHost.Host.RunUntil(() => UIWindowManager.GetCurrentWindow() is HomeWindow || UIWindowManager.IsOpen<LoginWindow>(), 60));
			Assert.False(UIWindowManager.IsOpen<LoginWindow>());
			Assert.Equal(iA, PlayerDataManager.GetData().GetId());
		}
	}
}
