/*
 * Tests the dependency-injection contexts and the SQLite data manager against the shipped database
 * config. Every test goes through StartPreloader, which calls TestEngine.Start, so each one runs
 * over a fresh persistent folder. Services come from the PreloaderContext's container: the first
 * test checks that the contexts build without logged exceptions. The other two drive
 * IOktDataManager's insert, find, save and delete calls and the player inventory's save and load
 * against real tables.
 */
using System.Collections.Generic;
using System.Linq;
using Solmevio.Persistency;
using UnityEngine;
using Xunit;

/// <summary>
/// The IoC contexts and SqliteDataManager on the shipped DbConfig, each test on its own persistent
/// folder (so its own SQLite files).
/// </summary>
public class PersistencyTests
{
	/// <summary>
	/// Resets the engine to a new folder and clears the downloader before the context is added, so
	/// the context builds over that test's own database files.
	/// </summary>
	private static PreloaderContext StartPreloader()
	{
		TestEngine.Start();
		GameDataDownloader.Clear();
		return new GameObject("PreloaderContext").AddComponent<PreloaderContext>();
	}

	/// <summary>
	/// Filled only while OnLog is subscribed, which only the first test does, so it stays empty in
	/// the others.
	/// </summary>
	private readonly List<string> m_vExceptions = new List<string>();

	private void OnLog(string sText, string sStack, LogType eType)
	{
		if (eType == LogType.Exception)
		{
			m_vExceptions.Add(sText);
		}
	}

	[Fact]
	public void ContextsBuildTheirRootsWithInjectedServicesOverTheShippedDatabases()
	{
		// Subscribed only around the three context constructions, so any exception logged while
		// they build their roots fails the assertion below.
		Application.logMessageReceived += OnLog;
		PreloaderContext pPreloader = StartPreloader();
		new GameObject("InitializerContext").AddComponent<InitializerContext>();
		GameContext pGame = new GameObject("GameContext").AddComponent<GameContext>();
		Application.logMessageReceived -= OnLog;
		Assert.Empty(m_vExceptions);

		// PlayerDataManager.OnInject ran with its injected storage manager: the player tables exist.
		Assert.Same(GameDataStorageManager.GetInstance(), pPreloader.container.Build<GameDataStorageManager>());
		IOktDataManager pData = pPreloader.container.Build<IOktDataManager>();
		string[] vTables = pData.Find<Sqlitemaster>("SELECT * FROM sqlite_master WHERE type='table'").Select(t => t.tbl_name).ToArray();
		Assert.Contains("player", vTables);
		Assert.Contains("inventory", vTables);

		// The game context's factory reads the questions copied out of Resources.
		ModelFactoryUtility pFactory = pGame.container.Build<ModelFactoryUtility>();
		Question pQuestion = pFactory.GetQuestion(2);
		Assert.Equal(2, pQuestion.id);
		Assert.Contains(pFactory.GetAnswersFromQuestion(2), a => a.question_id == 2);
		// A question id with no data yields null from the factory, not an exception.
		Assert.Null(pFactory.GetQuestion(500));
	}

	[Fact]
	public void ModelIsInsertedFoundSavedAndDeletedWithItsValuesBoundAsParameters()
	{
		IOktDataManager pData = StartPreloader().container.Build<IOktDataManager>();
		// The apostrophe in the item name would break SQL built by concatenation, so this round
		// trip passes only when values are bound as parameters.
		Inventory pItem = new Inventory { player_id = 7, item = "bob's hint", quantity = 3 };
		long iId = pData.Insert(pItem);
		Assert.True(iId > 0);

		// "7bob's hint" is player_id 7 followed by the item name, so Insert must have filled sid
		// from those two fields.
		Inventory pFound = pData.GetOne<Inventory>("select * from inventory where sid=?", "7bob's hint");
		Assert.Equal(iId, pFound.id);
		Assert.Equal(3, pFound.quantity);

		pFound.quantity = 5;
		pData.Save(pFound);
		// Single() throws if Save had inserted a second row instead of updating the found one.
		Assert.Equal(5, pData.Find<Inventory>("select * from inventory where player_id=?", "7").Single().quantity);

		pData.Delete(pFound);
		Assert.Null(pData.GetOne<Inventory>("select * from inventory where id=?", iId.ToString()));
	}

	[Fact]
	public void SavedInventoryKeepsOneRowPerItemAndATamperedRowLoadsAsZero()
	{
		IOktDataManager pData = StartPreloader().container.Build<IOktDataManager>();
		PlayerData pPlayer = new PlayerData();
		pPlayer.FromModel(new Player { id = 7 });
		PlayerDataManager.Data = pPlayer;
		PlayerDataManager pPlayers = PlayerDataManager.GetInstance();
		try
		{
			// The first save writes hint=3 and skip=2; the later hint add of 1 must update that
			// row to 4, not add another.
			pPlayers.LoadInventory();
			pPlayers.GetInventory().AddItem("hint", ITEM_TYPE.PowerUp, 3);
			pPlayers.GetInventory().AddItem("skip", ITEM_TYPE.PowerUp, 2);
			pPlayers.SaveInventory();
			pPlayers.GetInventory().AddItem("hint", ITEM_TYPE.PowerUp, 1);
			pPlayers.SaveInventory();
			// Changes skip's stored quantity outside the game's own save path, so on the next load
			// that row counts as tampered and reads as zero.
			pData.ExecuteQuery("update inventory set quantity=99 where item=?", "1", "skip");

			pPlayers.LoadInventory();
			Assert.Equal(4, pPlayers.GetInventory().GetItem("hint"));
			Assert.Equal(0, pPlayers.GetInventory().GetItem("skip"));
			// Still two rows for player 7: the second save updated hint in place, and the tampered
			// skip row stays in the table.
			Assert.Equal(2, pData.Find<Inventory>("select * from inventory where player_id=?", "7").Count);
		}
		finally
		{
			// PlayerDataManager's instance and Data are static, so they are cleared even when an
			// assertion fails, keeping player 7 out of later tests.
			PlayerDataManager.ClearInstance();
			PlayerDataManager.Data = null;
		}
	}
}
