/*
 * Composition root for the game context. The constructor fills a container with singleton bindings
 * and builds the player, single-player and SQLite managers. It then runs question lookups through
 * the model factory, and only after all of that fires the game-context-loaded trigger.
 */
using Solmevio.Utils;
using IoC;
using UnityEngine;
using Solmevio.Crypto;
using Solmevio.Persistency;
using System.Collections.Generic;

public class Main : IContextRoot
{

	public IContainer container { get; private set; }

	public Main()
	{
		SetupContainer ();
		// This runs after SetupContainer, so the loaded event fires only once every binding and
		// build above has completed.
		StartGame ();
	}
	
	#region persistency


	IOktDataManager SetupSQLite()
	{
		// The cast requires IOktDataManager to stay bound to SqliteDataManager; with any other
		// binding, the cast throws InvalidCastException.
		SqliteDataManager pData = (SqliteDataManager)(container.Build <IOktDataManager>() );

		Dictionary<string,string> vParams = new Dictionary<string, string>();

		return pData;
	}

	#endregion
	
	private void SetupContainer()
	{
		container = new UnityContainer ();

		container.Bind <IContainer>().AsSingle();
		container.Bind <IEncryption>().AsSingle<DESEncryptionUtility>();
		container.Bind <IOktDataManager>().AsSingle<SqliteDataManager>();
		container.Bind <ModelFactoryUtility>().AsSingle<ModelFactoryUtility>();
		container.Bind <IOktModelFactory>().AsSingle<GameModelFactory>();

		PlayerDataManager.ClearInstance();
		container.Bind <PlayerDataManager>().AsSingle<PlayerDataManager>();
		PlayerDataManager _profileData = (PlayerDataManager)container.Build< PlayerDataManager>();

		SinglePlayerModeManager.ClearInstance();
		container.Bind <SinglePlayerModeManager>().AsSingle<SinglePlayerModeManager>();
		SinglePlayerModeManager _questionsDB  = (SinglePlayerModeManager)container.Build< SinglePlayerModeManager>();

		IOktDataManager pData = SetupSQLite();
		ModelFactoryUtility pGameModelFactory = container.Build <ModelFactoryUtility>();

		Question pQuestion = pGameModelFactory.GetQuestion(2);
		Question pInvalid = pGameModelFactory.GetQuestion(500);

		// GetQuestion can return null, so answers are fetched only for a question that was found.
		if( pInvalid != null )
		{
			List<Answer> vAnswers = pGameModelFactory.GetAnswersFromQuestion(pInvalid.id);

			foreach (Answer pAnswer in vAnswers)
			{
			}
		}

	}
	

	private void StartGame()
	{

		TriggerManager.GetInstance ().TriggerOnGameContextLoadedEvent ();

	}

}
