using System.Collections.Generic;
using Solmevio.Crypto;
using Solmevio.Debugging;
using Solmevio.Persistency;

/// <summary>
/// Base of the data managers: the connection state and config they share, and the operations
/// each one implements for its storage. The generic lookups require models that can be created
/// with new, which the implementations rely on.
/// </summary>
public abstract class OktDataManagerBase : OktDebugObject, IOktDataManager
{
	#region Fields
	public IEncryption m_pEncryptionProvider;

	public IOktModelFactory m_pModelFactory;

	/// <summary>
	/// The storage config, read by the implementation.
	/// </summary>
	protected Dictionary<string, string> m_dConfig;

	protected bool m_bIsConnected;
	#endregion

	#region IOktDataManager
	public abstract bool Connect(Dictionary<string, string> dConfig);

	public abstract void Disconnect();

	public bool IsConnected()
	{
		return m_bIsConnected;
	}

	public abstract List<T> Find<T>(string sCondition, params string[] vParameters) where T : IOktModel, new();

	public abstract T GetOne<T>(string sCondition, params string[] vParameters) where T : IOktModel, new();

	public abstract long Insert(IOktModel pModel);

	public abstract bool Save(IOktModel pModel);

	public abstract bool Delete(IOktModel pModel);

	public abstract Dictionary<string, string> ExecuteQuery(string sQuery, params string[] vParameters);
	#endregion
}
