/*
 * Starts a player through TestGame and reads the shipped content back through the game's own
 * readers: question 1 and its answers from the model factory, the available worlds and the first
 * world's missions, the starting coins and energy maximum from the settings, and a localized text
 * from the language file the downloader holds.
 */
using System.Collections.Generic;
using System.Linq;
using Solmevio.Localization;
using Solmevio.Patterns;
using Xunit;

/// <summary>
/// The shipped content in Resources/GameSettings comes back through the game's readers.
/// </summary>
public class GameDataTests
{
	[Fact]
	public void TheShippedContentComesBackThroughTheGamesReaders()
	{
		TestGame.StartPlayer();
		ModelFactoryUtility pModels = SingletonClass<ServiceLocator>.GetInstance().GetModelFactoryUtility();

		QuestionData pQuestion = new QuestionData(pModels.GetQuestion(1), pModels.GetAnswersFromQuestion(1));
		Assert.Equal("How many runners are in a relay team?", pQuestion.GetDescription());
		// The answers are sorted before the comparison, so the check does not depend on the order
		// the reader returns them in.
		Assert.Equal(new[] { "3", "4", "5", "6" }, pQuestion.GetAnswers().OrderBy(s => s));
		Assert.True(pQuestion.IsCorrect(1));

		List<WorldData> vWorlds = SinglePlayerModeManager.GetInstance().GetAvailableWorlds();
		Assert.Equal(new long[] { 1, 2 }, vWorlds.Select(w => w.GetWorldId()));
		Assert.Equal(new long[] { 1, 2, 3, 4, 5 }, vWorlds[0].GetMissions().Select(m => m.GetMissionId()));

		GameSettingsData pSettings = GameManager.GetSettings();
		Assert.Equal(new[] { 500, 10 }, new[] { pSettings.GetPlayerStartCoin(), pSettings.GetMaxEnergyAllowed() });

		Lokaki.SetLanguageDatabase(GameDataDownloader.GetInstance().GetFile(GameDataDownloader.FILES.Lokakit), false);
		Assert.Equal("Play", Lokaki.GetText(43));
	}
}
