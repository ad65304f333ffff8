using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using UnityStandIn;
using Xunit;

// The engine stand-in and the game's singletons are static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Sets the engine stand-in up for a test: a clean scene, the shipped Resources, and a persistent
/// data folder of the test's own; and starts the game as a new process would, through the host.
/// </summary>
public static class TestEngine
{
	public static string Start()
	{
		Engine.Reset();
		Engine.ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
		string sFolder = Path.Combine(Path.GetTempPath(), "solmevio-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(sFolder);
		Engine.PersistentDataPath = sFolder;
		return sFolder;
	}

	/// <summary>
	/// A game server stand-in on a free port, serving a copy of the shipped settings with vDefs'
	/// replacements made in its XML files (ServerDefs, offers, ads, house ads ...).
	/// </summary>
	public static GameServer.Server StartServer(params (string sOld, string sNew)[] vDefs)
	{
		GameServer.Server pServer = NewServer(vDefs);
		pServer.Start();
		return pServer;
	}

	/// <summary>
	/// The same server, not started yet (nothing listens at its address).
	/// </summary>
	public static GameServer.Server NewServer(params (string sOld, string sNew)[] vDefs)
	{
		string sSettings = Path.Combine(Path.GetTempPath(), "solmevio-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(sSettings);
		foreach (string sFile in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources", "GameSettings")))
		{
			File.Copy(sFile, Path.Combine(sSettings, Path.GetFileName(sFile)));
		}
		foreach (string sFile in Directory.GetFiles(sSettings, "*.xml")) foreach (var v in vDefs) File.WriteAllText(sFile, File.ReadAllText(sFile).Replace(v.sOld, v.sNew));

		var pListener = new TcpListener(IPAddress.Loopback, 0);
		pListener.Start();
		int iPort = ((IPEndPoint)pListener.LocalEndpoint).Port;
		pListener.Stop();
		return new GameServer.Server(iPort, sSettings);
	}

	/// <summary>
	/// A new process of the game on the device sData (a new device when null): the engine and the
	/// game's statics cleared, then the host's boot against pServer (a Facebook login as sFacebook,
	/// when named). Returns the device's folder.
	/// </summary>
	public static string StartDevice(GameServer.Server pServer, string sData = null, string sFacebook = null)
	{
		string sFresh = Start();
		ServiceLocator.ClearInstance();
		PlayerDataManager.ClearInstance();
		PlayerDataManager.Data = null;
		GameDataStorageManager.ClearInstance();
		SinglePlayerModeManager.ClearInstance();
		MultiplayerManager.GetInstance().m_lChallengeNotified.Clear();
		GameDataReaderUtility.ClearCache();
		((System.Collections.IDictionary)typeof(Solmevio.Trigger.OktTriggerManager).GetField("m_vEvents", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
		typeof(GameDataDownloader).GetField("m_bIsDownloadFromServer", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		// A new process holds no loading lock (a test that ended mid-loading leaves its lock in the statics).
		typeof(Loading).GetField("m_iLockCount", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);
		typeof(Solmevio.Patterns.SingletonClass<OffersManager>).GetField("m_pInstance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		typeof(Solmevio.Patterns.SingletonClass<MessageDataManager>).GetField("m_pInstance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		PlayerHost.Host.Boot(new PlayerHost.Settings { DataPath = sData ?? sFresh, ServerUrl = pServer.BaseUrl, Facebook = sFacebook });
		return sData ?? sFresh;
	}

	/// <summary>Runs the typed commands; returns what the last one prints.</summary>
	public static string Run(params string[] vLines)
	{
		string sOut = null;
		foreach (string sLine in vLines) sOut = PlayerHost.Host.Execute(sLine);
		return sOut;
	}
}
