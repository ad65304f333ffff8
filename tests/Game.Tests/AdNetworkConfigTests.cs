/*
 * Checks the ad configuration types. An AdNetworkConfig keeps the first id added for a zone and
 * clamps a negative priority and cooldown to zero. A RenrenorAdsNetwork set up for banners and
 * then for ads, from a config whose one event uses a banner zone, adds its server component and
 * reports neither banners nor ads available.
 */
using System.Xml.Linq;
using Solmevio.AdSystem.Config;
using Xunit;

public class AdNetworkConfigTests
{
	[Fact]
	public void FirstIdForAZoneWinsAndNegativeSettingsAreClamped()
	{
		AdNetworkConfig pConfig = new AdNetworkConfig(-3, -1.5f);
		pConfig.AddZone("Interstitial", "first");
		pConfig.AddZone("Interstitial", "second");

		Assert.Equal("first", pConfig.Zones["Interstitial"]);
		Assert.Equal(0, pConfig.Priority);
		Assert.Equal(0f, pConfig.NetworkCooldown);
		// A key that was never set reads back as an empty string, not null.
		Assert.Equal(string.Empty, pConfig.GetConfigValue("GameId"));
	}

	[Fact]
	public void TheHouseAdNetworkSetUpForBannersFirstHasItsServerAndCaches()
	{
		TestEngine.Start();
		AdSystemConfig pConfig = new AdSystemConfig(XDocument.Parse("<AdSystemConfig><Network name=\"RenrenorAdsNetwork\"><GameId>30</GameId>" +
			"<ServiceURL>http://127.0.0.1:1</ServiceURL><Zone name=\"Banner\" id=\"banner\"/></Network><Event name=\"HomeBannerEvent\" zone=\"Banner\"/></AdSystemConfig>"));
		RenrenorAdsNetwork pNetwork = new UnityEngine.GameObject("RenrenorAdsNetwork").AddComponent<RenrenorAdsNetwork>();

		// The banner setup runs before the ad setup, as the test name requires; the ServiceURL
		// points at port 1 on the loopback address.
		pNetwork.InitializeBanner(pConfig);
		pNetwork.InitializeAd(pConfig);

		Assert.NotNull(pNetwork.GetComponent<RenrenorAdsNetworkServer>());
		Assert.False(pNetwork.AreBannersAvailable(pConfig.AdEvents["HomeBannerEvent"]));
		Assert.False(pNetwork.AreAdsAvailable(pConfig.AdEvents["HomeBannerEvent"]));
	}
}
