using UnityEngine;
using Solmevio.Patterns;

/// <summary>
/// The first scene's settings: where the server list comes from, the secret that signs the
/// requests, and whether the game is forced offline. FinishLoadingNode destroys it once the main
/// scene loads.
/// </summary>
public class SceneInitializer : SingletonComponent<SceneInitializer>
{
	#region Fields
	/// <summary>
	/// Base address of the server list; the list is read from "/server.list.VERSION".
	/// </summary>
	public string m_sServerListUrl = string.Empty;

	/// <summary>
	/// Secret of the request signatures, the file system and the encryption.
	/// </summary>
	public string m_sSecret = string.Empty;

	/// <summary>
	/// When set, the game starts offline even with a connection.
	/// </summary>
	public bool m_bForceOffline = false;

	/// <summary>
	/// A server list (JSON array) to use as it is, instead of asking m_sServerListUrl; empty to ask.
	/// </summary>
	[SerializeField]
	protected string m_sServerList = string.Empty;
	#endregion

	#region Properties
	public string ServerList
	{
		get { return m_sServerList; }
		set { m_sServerList = value; }
	}
	#endregion
}
