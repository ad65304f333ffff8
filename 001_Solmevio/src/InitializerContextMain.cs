/*
 * Composition root for the initializer context. Its constructor creates a container and binds
 * encryption, the model factories, the SQLite data manager and player data as singletons. It then
 * builds the player data manager straight away.
 */
using IoC;
using Solmevio.Utils;
using UnityEngine;
using Solmevio.Persistency;
using Solmevio.Crypto;

public class InitializerContextMain : IContextRoot
{
	public IContainer container {get; private set;}

	public InitializerContextMain ()
	{
		SetupContainer ();
	}
	
	private void SetupContainer()
	{
		container = new UnityContainer ();

		container.Bind <IContainer>().AsSingle();
		container.Bind <IEncryption>().AsSingle<DESEncryptionUtility>();
		container.Bind <ModelFactoryUtility>().AsSingle<ModelFactoryUtility>();
		container.Bind <IOktModelFactory>().AsSingle<GameModelFactory>();
	
		container.Bind <IOktDataManager>().AsSingle<SqliteDataManager>();
		container.Bind <PlayerDataManager>().AsSingle<PlayerDataManager>();
		// Building here, rather than on first use, means the player data singleton exists once
		// this root's constructor returns.
		PlayerDataManager _profileData = (PlayerDataManager) container.Build< PlayerDataManager>();

	}
	
	private void StartGame()
	{
	}
	
}
