/*
 * Each test drives the framework from plain calls: loading locks checked while Engine.Run advances
 * game time, bus handlers added and removed on OktTriggerManager, and ClbRandom draws repeated
 * over many fresh shuffles.
 */
using System.Collections.Generic;
using System.Linq;
using Solmevio.Trigger;
using UnityStandIn;
using Xunit;

/// <summary>
/// The framework core as the game uses it: the loading lock counted through the Scheduler, the
/// event bus fed by TriggerManager, and ClbRandom's draws.
/// </summary>
public class CoreTests
{
	[Fact]
	public void LoadingWithTimeoutHoldsOneLockPerKeyUntilItsTimeOrItsClose()
	{
		TestEngine.Start();
		// Loading holds its locks in static state, so the test clears it first and again at the
		// end.
		Loading.ClearLoading();
		Loading.ShowLoadingWithTimeout("sync", 1f);
		Loading.ShowLoadingWithTimeout("sync", 1f);
		Loading.ShowLoadingWithTimeout("shop", 3f);

		// At 1.1 s both "sync" calls have timed out as a single lock, while "shop" still holds
		// until 3 s; closing "shop" then leaves nothing shown.
		Engine.Run(1.1f);
		Assert.True(Loading.IsShowLoading());
		Loading.CloseLoading("shop");
		Assert.False(Loading.IsShowLoading());

		// The cancelled "shop" timeout must not take a later caller's lock.
		Loading.ShowLoading();
		Engine.Run(3f);
		Assert.True(Loading.IsShowLoading());
		Loading.ClearLoading();
	}

	private sealed class Listener
	{
		public readonly List<string> m_vSeen = new List<string>();

		public void OnCurrency(OktTriggerEvent pEvent)
		{
			// A "?" would mean a string was found at index 0; the expected "120>95" shows the int
			// parameters are not read as strings.
			m_vSeen.Add(pEvent.GetParam<int>(0) + ">" + pEvent.GetParam<int>(1) + (pEvent.HasParam<string>(0) ? "?" : ""));
		}

		public void OnFile(OktTriggerEvent pEvent)
		{
			m_vSeen.Add(pEvent.GetParam<GameDataDownloader.FILES>(0) + "@" + pEvent.GetParam<float>(1));
		}
	}

	[Fact]
	public void TriggerManagerEventsReachBusHandlersWithTheirParametersUntilRemoved()
	{
		Listener pListener = new Listener();
		OktTriggerManager.AddEvent(TriggerManager.EVENT.OnSoftCurrencyChange.ToString(), pListener.OnCurrency);
		// The trailing 1 lets this handler run only once, so the second identical trigger below
		// adds no second "MapStyle@1".
		OktTriggerManager.AddEvent(TriggerManager.EVENT.OnGameSettingFileDownloaded.ToString(), pListener.OnFile, 1);
		TriggerManager pTrigger = TriggerManager.GetInstance();

		pTrigger.TriggerOnSoftCurrencyChange(120, 95);
		pTrigger.TriggerOnGameSettingFileDownloaded(GameDataDownloader.FILES.MapStyle, 1f);
		pTrigger.TriggerOnGameSettingFileDownloaded(GameDataDownloader.FILES.MapStyle, 1f);
		// Removing by listener drops both of its handlers, so the later 95>80 change is never
		// seen.
		OktTriggerManager.RemoveEvent(pListener);
		pTrigger.TriggerOnSoftCurrencyChange(95, 80);

		Assert.Equal(new[] { "120>95", "MapStyle@1" }, pListener.m_vSeen);
	}

	[Fact]
	public void ClbRandomDealsEveryItemOnceBeforeAnyRepeatAndUniqueDrawsNeverRepeat()
	{
		int[] vItems = { 0, 1, 2, 3, 4 };
		// The deal is shuffled, so twenty fresh instances check the rule across many orders.
		for (int iRound = 0; iRound < 20; iRound++)
		{
			ClbRandom<int> pRandom = new ClbRandom<int>(vItems);
			int[] vDeck = Enumerable.Range(0, 10).Select(i => pRandom.Next()).ToArray();
			Assert.Equal(vItems, vDeck.Take(5).OrderBy(i => i));
			Assert.Equal(vItems, vDeck.Skip(5).OrderBy(i => i));

			Assert.Equal(3, pRandom.Next(3, true).Distinct().Count());
			// Asking for nine unique items out of five gives back each item exactly once, five in
			// all.
			Assert.Equal(vItems, pRandom.Next(9, true).OrderBy(i => i));
		}
	}
}
