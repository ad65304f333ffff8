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
		// A key that was never set reads as an empty string, not null.
		Assert.Equal(string.Empty, pConfig.GetConfigValue("GameId"));
	}
}
