using Xunit;

/// <summary>
/// The rules behind the calls that were mended where a job rests on them.
/// </summary>
public class GameRulesTests
{
	[Fact]
	public void AGiftBuiltWithThreeArgumentsIsShownInTheRewardPopupAndGivenOnce()
	{
		PlayerData pPlayer = TestGame.StartPlayer();
		TestGame.StartWebService("http://127.0.0.1:18831").SetOffline();
		int iCoins = pPlayer.GetCoin();
		// As PlayerDataManager builds the season and VIP coin rewards.
		GiftData pGift = new GiftData(ITEM_TYPE.Coin, ITEM_TYPE.Coin.ToString(), 50);

		PlayerDataManager.GetInstance().GiveGift(pGift);
		UnityStandIn.Engine.Run(1f);

		Assert.Equal(iCoins + 50, pPlayer.GetCoin());
		Assert.True(UIPopupManager.IsOpen<RewardPopup>());

		PlayerDataManager.GetInstance().GiveGift(pGift);
		Assert.Equal(iCoins + 50, pPlayer.GetCoin());
	}
}
