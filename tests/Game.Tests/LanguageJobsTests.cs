using Xunit;

/// <summary>
/// The language change in the settings, from the host's boot of a device through typed commands.
/// </summary>
public class LanguageJobsTests
{
	private static string Run(params string[] vLines) => TestEngine.Run(vLines);

	[Fact]
	public void ChoosingPortugueseRestartsIntoItsTextsKeepsItOnTheNextStartAndEnglishBringsItsTextsBack()
	{
		using (var pServer = TestEngine.StartServer())
		{
			string sData = HubJobsTests.Boot(pServer);
			Run("tap HeaderFrame.OnClickAccessButton 4-SettingsWindow", "wait 1", "tap SettingsWindow.OnClickChangeLanguage", "wait 1");
			Assert.Contains("m_labelTitle: English\n  m_labelTitle: Portuguese", Run("screen"));
			Run("tap SelectLanguagePopup.OnClickLanguageOption Portuguese", "tap SelectLanguagePopup.OnClickConfirm", "wait 1");
			Assert.Contains("m_labelDescription: Change the language to Portuguese?", Run("screen"));
			// The restart loads the settings again; with no Portuguese questions listed, the English ones are kept.
			Run("press GenericPopup Confirm");
			Assert.True(PlayerHost.Host.RunUntil(() => UIWindowManager.GetCurrentWindow() is HomeWindow, 60));
			Assert.Contains("m_labelName: Convidado", Run("screen"));

			HubJobsTests.Boot(pServer, sData);
			Run("tap HeaderFrame.OnClickAccessButton 4-SettingsWindow", "wait 1");
			Assert.Contains("m_labelLanguage: Português", Run("screen"));
			Run("tap SettingsWindow.OnClickChangeLanguage", "wait 1", "tap SelectLanguagePopup.OnClickLanguageOption Inglês",
				"tap SelectLanguagePopup.OnClickConfirm", "wait 1", "press GenericPopup Confirmar");
			Assert.True(PlayerHost.Host.RunUntil(() => UIWindowManager.GetCurrentWindow() is HomeWindow, 60));
			Assert.Contains("m_labelName: Guest", Run("screen"));
		}
	}
}
