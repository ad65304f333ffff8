/*
 * Composition root for the preloader. Its constructor binds encryption, the SQLite data manager
 * and the model factories as singletons and builds the data manager. It then resets and builds the
 * game data storage manager and the player data manager.
 */
using Solmevio.Utils;
using IoC;
using UnityEngine;
using Solmevio.Crypto;
using Solmevio.Persistency;

public class PreloaderContextMain : IContextRoot
{

	public IContainer container {get; private set;}
	
	public PreloaderContextMain ()
	{
		SetupContainer ();
	}
	
	#region persistency

	
	IOktDataManager SetupSQLite()
	{
		SqliteDataManager pData = (SqliteDataManager)(container.Build <IOktDataManager>() );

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
		
		// The data manager is built before the storage and player managers that follow.
		IOktDataManager pData = SetupSQLite();

		// ClearInstance comes before each Bind and Build pair, so each build runs after its reset.
		GameDataStorageManager.ClearInstance();
		container.Bind <GameDataStorageManager>().AsSingle<GameDataStorageManager>();
		GameDataStorageManager _storage  = (GameDataStorageManager)container.Build< GameDataStorageManager>();

		PlayerDataManager.ClearInstance();
		container.Bind <PlayerDataManager>().AsSingle<PlayerDataManager>();
		PlayerDataManager _profileData = (PlayerDataManager)container.Build< PlayerDataManager>();
	}
	
	
	private void StartGame()
	{

	}
	
}
