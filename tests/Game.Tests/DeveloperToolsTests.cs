using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityStandIn;
using Xunit;

/// <summary>
/// The developer's debug panels and harnesses, placed in the running game with the host's add: what their OnGUI draws,
/// their buttons clicked and the keys they read.
/// </summary>
public class DeveloperToolsTests
{
	private static string Run(params string[] vLines) => TestEngine.Run(vLines);

	/// <summary>Runs pTest on a booted device and returns the game's log lines ("Type: message").</summary>
	private static List<string> Logged(System.Action pTest)
	{
		List<string> vLog = new List<string>();
		LogCallback dLog = (s, t, e) => vLog.Add(e + ": " + s);
		Application.logMessageReceived += dLog;
		try
		{
			using (var pServer = TestEngine.StartServer())
			{
				HubJobsTests.Boot(pServer);
				pTest();
			}
		}
		finally
		{
			Application.logMessageReceived -= dLog;
		}
		return vLog;
	}

	[Fact]
	public void EachPanelListsItsButtonsAndAClickDoesWhatItsCodeSays()
	{
		List<string> vLog = Logged(() =>
		{
			// The server stand-in keeps the energy asked of a player (the panel asks player 1, this one) and lists it back.
			Run("add TestMessageDebugComponent", "wait 0.2", "click \"Request Energy\"", "wait 1", "click \"Request list\"", "wait 1");
			string sName = PlayerDataManager.GetData().GetName();
			Run("click \"Send Life to " + sName + "\"", "wait 0.1");
			Assert.Contains("[button] Life Sent to " + sName, Run("gui"));

			int iCoins = PlayerDataManager.GetData().GetCoin();
			Run("add DebugWSComponent", "wait 0.1", "click Test", "wait 0.1");
			Assert.Equal(iCoins + 500, PlayerDataManager.GetData().GetCoin());

			// Completing the first world saves each mission's stars and pays their first wins (a Skip among them).
			Run("add TestPerformanceComponent", "wait 0.1", "click \"Complete World 0\"", "wait 0.5");
			Assert.True(PlayerDataManager.GetInstance().GetMissionSave(5).stars > 0);

			Run("add DebugInventory", "add TestChallengeComponent", "wait 0.1", "click Enable", "wait 1", "click \"NOVO JOGO (0)\"", "wait 1");
			string sGui = Run("gui");
			Assert.Contains("[button] PowerUp.Skip: 1", sGui);
			Assert.Contains("[button] Random Oppponent()", sGui);

			Run("add ZendaLiaTestComponent", "wait 0.1", "click Login", "wait 0.1", "click \"Send Feed\"", "wait 0.1");
			Run("add ThrowMeAnException");
			Assert.Equal("error: Button press exception", Run("tap ThrowMeAnException.CrashForMe"));

			// A web service of the panel's own, set up with its test server (the stand-in).
			Run("add GameWebService", "add TestWSComponent", "wait 1", "click \"Sync Account Test\"", "wait 1");
			Run("add TestSinglePlayerModelComponent", "wait 1", "click Login", "wait 0.1", "click \"Load Available Worlds\"", "wait 0.1");
			Assert.Contains("[button] World 2 (locked)", Run("gui"));
		});
		Assert.Contains("Log: started", vLog);
		Assert.Contains("Log: Success: True msg: NoActionNeeded", vLog);
		Assert.DoesNotContain(vLog, s => s.StartsWith("Exception"));
	}

	[Fact]
	public void TheHarnessesAnswerHeldKeysDrawTheMapAndStartAMinigame()
	{
		List<string> vLog = Logged(() =>
		{
			// D held: a world's tap completes almost all its missions instead of opening its map.
			Run("tap HomeWindow.OnClickSinglePlayer", "wait 1", "key D down", "tap StageSelectWindow.OnClickWorldItem \"Stage 1\"", "key D up", "wait 1");
			Assert.StartsWith("window StageSelectWindow (current)", Run("screen"));

			// The selected world's map with the harness's 7 stages, at the 60 frames a second that DebugFrameRate sets.
			Run("tap StageSelectWindow.OnClickWorldItem \"Stage 1\"", "wait 1", "add DebugFrameRate targetFrameRate=60", "add TestMapStage", "wait 1");
			Assert.Contains("m_labelFPS: 30.00 FPS", Run("screen"));
			Run("add DebugFrameRate enable=true targetFrameRate=60", "wait 2");
			Assert.Contains("m_labelFPS: 60.00 FPS", Run("screen"));
			Assert.Equal(7, Object.FindObjectOfType<TestMapStage>().m_pGenerator.GetMissionDataViewAll().Length);

			Run("add TestComponent sPath=GameSettings/GameData", "wait 0.1");
			Run("add TestHighJump", "wait 0.1", "key J down", "wait 0.1", "key J up");
			Assert.NotEqual(Vector2.zero, Object.FindObjectOfType<JumpPlayer>().GetComponentInChildren<Rigidbody2D>().velocity);

			Run("add TestAllMinigames minigames=Prefabs/Minigames/MG_Race", "wait 0.1", "click race", "wait 3");
			Assert.Contains("window BaseMinigameWindow (current)", Run("screen"));
		});
		Assert.Contains("Log: --- unlocking almost all", vLog);
		Assert.Contains("Error: baixa", vLog);
		Assert.DoesNotContain(vLog, s => s.StartsWith("Exception"));
	}
}
