/*
 * Builds persistence models through their parameterless constructor and gives each one the
 * injected data manager and encryption provider before returning it, so callers get a model that
 * is ready for storage calls.
 */
using UnityEngine;
using Solmevio.Persistency;
using Solmevio.Crypto;
using IoC;

public class GameModelFactory : IOktModelFactory, IInitialize
{
	#region IInject realization
	[Inject] 					public IOktDataManager m_pDataManager {private get;set;}
	[Inject] 					public IEncryption m_pEncryptionProvider {private get;set;}
	
	public void OnInject()
	{
	}
	#endregion
	
	#region IOktModelFactory implementation
	public T Create<T>() where T : IOktModel, new()
	{
		T pModel = new T();
		
		pModel.SetDataManager(m_pDataManager);
		pModel.SetEncryptionProvider(m_pEncryptionProvider);
		
		return pModel; 
	}
	#endregion
}
