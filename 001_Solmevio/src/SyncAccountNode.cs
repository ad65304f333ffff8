/*
 * Uses a popup to ask the player whether to replace local data with the server account, and
 * reports the outcome. ExecuteStep clears m_bOnSyncSuccessfull to null only when a popup was
 * spawned, then polls it. The cancel handler sets false at once, while the confirm handler
 * requests server data and waits for OnRequestServerDataCallback.
 */
using UnityEngine;
using System.Collections;

using Solmevio.CoroutineTrees;
using Solmevio.Patterns;
using Solmevio.Localization;

public class SyncAccountNode : BaseCoroutineNode
{
	/// <summary>
	/// If GenericPopup.Spawn returns null, the wait is skipped and this keeps its previous value,
	/// which starts as false.
	/// </summary>
	protected bool? m_bOnSyncSuccessfull = false;

	public override string[] InputContextVariables
	{
		get
		{
			return new string[1]{"NeedSynchronization"};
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
			return "Synchronizes account information locally.";
		}
	}

	protected override IEnumerator ExecuteStep(CoroutineTreeContext pContext, System.Action<string> dNotifySuccess, System.Action<string> dNotifyFailure)
	{
		GenericPopup pPopup = GenericPopup.Spawn();
		
		if(pPopup != null)
		{
			m_bOnSyncSuccessfull = null;
			pPopup.SetTitle(Lokaki.GetText("TEXT_SWITCH_ACCOUNT"));
			pPopup.SetDescription(Lokaki.GetText("TEXT_SWITCH_ACCOUNT_MESSAGE"));
			// The confirm button, labelled TEXT_KEEP_NO, cancels the sync, and the cancel button,
			// labelled TEXT_KEEP_YES, runs it.
			pPopup.SetLabelConfirm(Lokaki.GetText("TEXT_KEEP_NO"), OnSyncCancel);
			pPopup.SetLabelCancel(Lokaki.GetText("TEXT_KEEP_YES"), OnSyncConfirm);
			pPopup.Open();	
		}

		while(m_bOnSyncSuccessfull == null)
		{
			yield return null;
		}

		if((bool)m_bOnSyncSuccessfull)
		{
			dNotifySuccess("Successfully synchronized account!");
		}
		else
		{
			dNotifyFailure("Failed to synchronize account!");
		}
	}
	
	public void OnRequestServerDataCallback(GameDataSynchronizationManager.GameDataSynchronizationResponse pResponse)
	{
		m_bOnSyncSuccessfull = pResponse.m_bSuccess;
	}
	
	protected void OnSyncConfirm()
	{
		SingletonClass<TriggerManager>.GetInstance().TriggerOnNewPlayerDataReceived();
		SingletonClass<PlayerDataManager>.GetInstance().RequestServerData(OnRequestServerDataCallback);
	}
	
	protected void OnSyncCancel()
	{
		m_bOnSyncSuccessfull = false;
	}
}
