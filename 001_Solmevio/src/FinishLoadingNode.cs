/*
 * Runs the last loading chores within one call: pending sync actions and server requests, segment
 * tags to analytics, push-token registration, then the switch to the main scene. The step never
 * yields before finishing, so success follows at once.
 */
using UnityEngine;
using System.Collections;

using Solmevio.CoroutineTrees;
using Solmevio.Patterns;
using Solmevio.PlayerSegmentSystem;

public class FinishLoadingNode : BaseCoroutineNode
{
	public override string[] InputContextVariables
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
			return "Finishes the loading.";
		}
	}

	public override string[] OutputContextVariables
	{
		get
		{
			return new string[0];
		}
	}

	protected override IEnumerator ExecuteStep(CoroutineTreeContext pContext, System.Action<string> dNotifySuccess, System.Action<string> dNotifyFailure)
	{
		PlayerDataManager.GetInstance().GetDataSyncManager().SyncPendingActions();
		PlayerDataManager.GetInstance().VerifyServerRequests();
				
		SendPlayerSegmentsToAnalytics();

		string sPNAddress = GameDataReaderUtility.GetDefsValue(GameDataDownloader.FILES.ServerDefs, "PNAdress");

		string sPlayerId = PlayerDataManager.GetData().GetId().ToString();
		// The registration callback ignores its error, so a failed token registration does not
		// affect loading.
		Singleton<OktRemotePushNotification>.Instance.RegisterToken(30, sPlayerId, Application.systemLanguage.ToString(), sPNAddress, (bool bHasError, string sError) => { });

		Application.LoadLevel(ScenePreload.SCENE_MAIN_SCENE);

		// This check skips the destroy when no SceneInitializer instance exists.
		if(SceneInitializer.GetInstance())
		{
			Destroy(SceneInitializer.GetInstance().gameObject);
		}

		SingletonClass<TriggerManager>.GetInstance().TriggerOnPreLoadFinish();

		dNotifySuccess("Finished the game loading!");
		yield break;
	}

	protected void SendPlayerSegmentsToAnalytics()
	{
		string[] tags = SingletonClass<Solmevio.PlayerSegmentSystem.PlayerSegmentSystem>.GetInstance().GetTags();

		SingletonClass<AnalyticsManager>.GetInstance().OnSegmentSystemCalculated(tags);
	}
}
