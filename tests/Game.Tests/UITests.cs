/*
 * Tests window navigation and popups over windows. Each test resets the UI, opens panels, runs the
 * engine for a second so transitions finish, then checks the current window, which panels are open
 * and the panel events seen.
 */
using System.Collections.Generic;
using Solmevio.Trigger;
using UnityStandIn;
using Xunit;

/// <summary>
/// Windows, popups and the panel events, with the game's own panels loaded as placeholder
/// prefabs.
/// </summary>
public class UITests
{
	/// <summary>
	/// Clears windows and popups so nothing from an earlier test stays open.
	/// </summary>
	private static void StartUI()
	{
		TestEngine.Start();
		UIWindowManager.CloseAllWindows();
		GenericPopup.Clear();
	}

	[Fact]
	public void OpeningAWindowMakesItCurrentAndGoBackReturnsToThePreviousOne()
	{
		StartUI();
		LoadingScreenWindow pLoading = UIWindowManager.OpenWindow<LoadingScreenWindow>();
		SettingsWindow pSettings = UIWindowManager.OpenWindow<SettingsWindow>();
		Engine.Run(1f);

		Assert.Same(pSettings, UIWindowManager.GetCurrentWindow());
		// Opening a second window closes the one below it.
		Assert.False(pLoading.IsOpen());

		UIWindowManager.GoBack();
		Engine.Run(1f);

		Assert.Same(pLoading, UIWindowManager.GetCurrentWindow());
		Assert.True(pLoading.IsOpen() && pLoading.gameObject.activeSelf);
		Assert.False(pSettings.IsOpen() || pSettings.gameObject.activeSelf);
		// The loading window is the first in the stack, so nothing comes before it.
		Assert.Null(UIWindowManager.GetPrevious());
	}

	[Fact]
	public void APopupOverAWindowClosesAloneAndTheTriggerManagerSeesThePanelEvents()
	{
		StartUI();
		List<string> vEvents = new List<string>();
		foreach (string sEvent in new[] { "OnPanelOnWake", "OnPanelOnClose" })
		{
			// Records the event name with the type of the panel in its first parameter.
			OktTriggerManager.AddEvent(sEvent, pEvent => vEvents.Add(sEvent + " " + pEvent.GetParam<UIOktPanel>(0).GetType().Name));
		}
		SettingsWindow pSettings = UIWindowManager.OpenWindow<SettingsWindow>();
		GenericPopup pPopup = GenericPopup.SpawnConfirm("Title", "Text");
		Engine.Run(1f);
		Assert.True(pPopup.IsOpen());

		pPopup.Close();
		Engine.Run(1f);

		Assert.False(pPopup.IsOpen());
		Assert.True(UIPopupManager.GetInstance().IsFreePopup());
		Assert.Same(pSettings, UIWindowManager.GetCurrentWindow());
		Assert.True(pSettings.IsOpen() && pSettings.gameObject.activeSelf);
		// The settings window gets no close event while the popup opens and closes.
		Assert.Equal(new[] { "OnPanelOnWake SettingsWindow", "OnPanelOnWake GenericPopup", "OnPanelOnClose GenericPopup" }, vEvents);
	}
}
