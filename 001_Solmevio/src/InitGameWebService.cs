/*
 * Prepares networking before any request is made. Service dependencies are injected, and the file
 * system, the encryption password and the web service config all receive the same secret from
 * SceneInitializer. The step completes in a single call without yielding.
 */
using UnityEngine;
using System.Collections;

using Solmevio.CoroutineTrees;
using Solmevio.Patterns;
using Solmevio.Web;

public class InitGameWebService : BaseCoroutineNode
{
	public override string[] InputContextVariables
	{
		get
		{
			return new string[0]; 
		}
	}
	
	public override string[] OutputContextVariables
	{
		get
		{
			return new string[0];
		}
	}

	public override string NodeDescription
	{
		get
		{
			return "Initializes the game's web service.";
		}
	}

	protected override IEnumerator ExecuteStep(CoroutineTreeContext pContext, System.Action<string> dNotifySuccess, System.Action<string> dNotifyFailure)
	{
		// Initialization
		ServiceLocator.InjectDependency();

		System.Collections.Generic.Dictionary<string, string> lDefaultParams = new System.Collections.Generic.Dictionary<string, string>();
		
		string sClientInfo = GetCi();
		// The client info becomes the default ci parameter of the web service config.
		lDefaultParams.Add("ci", sClientInfo);
		OktWebServerConfig pWebConfig = new OktWebServerConfig(SceneInitializer.GetInstance().m_sSecret, 5f, 1.0f, lDefaultParams, true, "md5", false, 30f);


		OktDirect.FileSystem.Initialize(new Solmevio.FileSystem.OktFileSystemConfig(true, SceneInitializer.GetInstance().m_sSecret, Solmevio.FileSystem.CompressionType.COMPRESSION_ZLIB, Solmevio.FileSystem.HashType.HASH_MURMUR3, "meta/"));

		SingletonClass<ServiceLocator>.GetInstance().GetEncryptionUtility().SetPassword(SceneInitializer.GetInstance().m_sSecret);

		GameWebService.GetInstance().Init(pWebConfig);
		// END: Initialization
		
		dNotifySuccess("GameWebService initialized!");
		yield break;
	}

	public string GetCi()
	{
		int iPlatform = (int)UnityEngine.Application.platform;
		int iAPPVersion = 1;

		// The app version, the game version number and the platform enum's integer are joined with
		// dots; for GAME_VERSION_NUMBER 3 and platform value 8 this gives "1.3.8".
		string sClientInfo = iAPPVersion + "." + Defs.GAME_VERSION_NUMBER + "." + iPlatform;
		return sClientInfo;
	}
}
