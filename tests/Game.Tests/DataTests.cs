/*
 * Each test builds its input by hand (a JSON reply, XML files in the test's resources folder, a
 * tab-separated text table) and checks what the game's readers return, resetting the static
 * caches, player data and language it touches.
 */
using System;
using System.Collections;
using System.IO;
using Solmevio.JSON;
using Solmevio.Localization;
using Solmevio.Utils;
using Solmevio.Web;
using UnityEngine;
using UnityStandIn;
using Xunit;

/// <summary>
/// The data layer as the game reads it: server replies, XML settings and localized texts.
/// </summary>
public class DataTests
{
	[Fact]
	public void ServerReplyReadsAsGameWebServiceAndItsCallersReadIt()
	{
		// Values come both as JSON numbers and as quoted text, so the getters below are checked on
		// both forms.
		string sReply = "{\"passed\":1,\"time\":1700000000,\"result\":{\"fu\":0,\"um\":\"1\",\"time_left\":\"12.5\","
			+ "\"list\":[{\"id\":3,\"name\":\"Ann\",\"coins\":\"120\"}]}}";
		JsonObjectHelper pResult = GameWebService.GetJsonObjectResult(new OktWebRequestResponse("test", sReply,
			OktWebRequestResponseCode.Completed | OktWebRequestResponseCode.Passed));

		// TestServerNode: "fu" is compared with "0", "um" with "1"; a missing time_left reads as -1.
		Assert.Equal("0", pResult.GetString("fu"));
		Assert.Equal("1", pResult.GetString("um"));
		Assert.True(pResult.GetBool("um"));
		Assert.Equal(12.5f, pResult.GetFloat("time_left", -1));
		Assert.Equal(-1f, pResult.GetFloat("retry", -1));
		// GameDataStorageManager: each listed row loads into a model as text.
		Player pPlayer = new Player();
		// The row passes through strings: id 3 and coins "120" both load back as ints.
		pPlayer.Load(OktGeneralUtility.HashtabletoDictionary<string, string>((Hashtable)pResult.ToArray("list")[0]));
		Assert.Equal(3, pPlayer.id);
		Assert.Equal("Ann", pPlayer.name);
		Assert.Equal(120, pPlayer.coins);

		// With NotPassed the same body gives null, while a body that is not JSON still gives an
		// object, one that reports itself uninitialized.
		Assert.Null(GameWebService.GetJsonObjectResult(new OktWebRequestResponse("test", sReply,
			OktWebRequestResponseCode.Completed | OktWebRequestResponseCode.NotPassed)));
		Assert.False(GameWebService.GetJsonObjectResult(new OktWebRequestResponse("test", "<html>busy</html>",
			OktWebRequestResponseCode.Completed | OktWebRequestResponseCode.Passed)).IsInitialized());
	}

	[Fact]
	public void SettingsComeFromThePlayersTierThenServerDefsThenTheDefault()
	{
		string sResources = Path.Combine(TestEngine.Start(), "Resources");
		Directory.CreateDirectory(Path.Combine(sResources, "GameSettings"));
		File.WriteAllText(Path.Combine(sResources, "GameSettings", "ServerDefs.xml"),
			"<ServerDefs><EnergyCooldown>120</EnergyCooldown><GiftCooldown>soon</GiftCooldown></ServerDefs>");
		File.WriteAllText(Path.Combine(sResources, "GameSettings", "PlayerDefsVip.xml"),
			"<PlayerDefsVip><EnergyCooldown>60</EnergyCooldown></PlayerDefsVip>");
		Engine.ResourcesPath = sResources;
		// Cleared before the first read so that settings or a player's tier left by earlier tests
		// cannot answer.
		GameDataDownloader.Clear();
		GameDataReaderUtility.ClearCache();
		PlayerDataManager.ClearInstance();
		PlayerDataManager.Data = null;
		try
		{
			GameSettingsData pSettings = new GameSettingsData();
			Assert.Equal(120, pSettings.GetEnergyCooldown());
			Assert.Equal(500, pSettings.GetPlayerStartCoin());
			// StartCoin is in neither file and GiftCooldown "soon" does not parse, so they take
			// their defaults, 500 and 3600.
			Assert.Equal(3600f, pSettings.GetGiftCooldown());

			PlayerData pVip = new PlayerData();
			pVip.FromModel(new Player { vip = 1 });
			PlayerDataManager.Data = pVip;
			// The same instance, made before the player was set, now answers 60 from
			// PlayerDefsVip, so the tier is looked up on each call.
			Assert.Equal(60, pSettings.GetEnergyCooldown());
			// A key missing from both the tier's file and ServerDefs still gives the default 500.
			Assert.Equal(500, pSettings.GetPlayerStartCoin());
		}
		finally
		{
			GameDataReaderUtility.ClearCache();
			PlayerDataManager.ClearInstance();
			PlayerDataManager.Data = null;
		}
	}

	[Fact]
	public void LokakiLabelsFollowTheLanguageAndFallBackToEnglishThenToTheirKey()
	{
		TestEngine.Start();
		UIOktLabel pLabel = new GameObject("Title").AddComponent<UIOktLabel>();
		pLabel.m_TextCase = UIOktLabel.CASE.Upper;
		pLabel.useLokakiText = true;
		try
		{
			// The table has a "#" line, a header naming ID, KEY and one column per language, then
			// rows; row 43 has no key and no PT text.
			Lokaki.SetLanguageDatabase("# test texts\nID\tKEY\tEN\tPT\n25\tloading\tLoading\tCarregando\n43\t\tPlay\t\n");
			pLabel.LokakiID = 25;
			Assert.Equal("LOADING", pLabel.text);

			Lokaki.SetCurrentLanguage(Lokaki.LANGUAGES.PT);
			Assert.Equal("CARREGANDO", pLabel.text);
			Assert.Equal("Carregando", Lokaki.GetText("loading"));
			// Row 43's empty PT cell falls back to its EN text.
			Assert.Equal("Play", Lokaki.GetText(43));
			// An unknown key returns itself, and an unknown ID returns its number as text.
			Assert.Equal("str_none", Lokaki.GetText("str_none"));
			Assert.Equal("99", Lokaki.GetText(99));

			// A language the texts lack is chosen but not used.
			Lokaki.SetCurrentLanguage(Lokaki.LANGUAGES.FR);
			// FR has no column in the table, so English stays the language in use.
			Assert.Equal(Lokaki.LANGUAGES.EN, Lokaki.GetUsingLanguage());
			Assert.Equal("LOADING", pLabel.text);
		}
		finally
		{
			pLabel.RemoveInstance();
			Lokaki.SetCurrentLanguage(Lokaki.LANGUAGES.EN);
			// Restores the game's own table from resources for the tests that follow.
			Lokaki.SetLanguageDatabase(Resources.Load<TextAsset>("GameSettings/Lokakit").text);
		}
	}
}
