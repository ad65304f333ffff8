/*
 * Creates a fresh local account after wiping saved player data and, when online, waits for the
 * server sync to confirm it. ExecuteStep either calls CreateAccount directly or hands it to the
 * login window as its finish callback. It then polls until OnCreateAccount sets m_bAccountCreated
 * or the managed command started in CreateAccount sets m_bCreatedAccountError. OnCreateAccount
 * cancels that command by the same name, so only one of the two ends the wait.
 */
using UnityEngine;
using System.Collections;

using Solmevio.CoroutineTrees;
using Solmevio.Patterns;
using Solmevio.Utils;
using Solmevio.PlayerSegmentSystem;

public class CreateAccountNode : BaseCoroutineNode
{
	public override string[] InputContextVariables
	{
		get
		{
			return new string[1] {"HasAccount"};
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
			return "Creates an account using the deivce's credentials.";
		}
	}

	/// <summary>
	/// This is only ever set to true and stays null until OnCreateAccount runs. ClearNode resets it
	/// with the other flags so a rerun waits again.
	/// </summary>
	protected bool? m_bAccountCreated = null;
	protected bool m_bCreatedAccountError = false;
	protected bool m_bIsOnline = false;

	public override void ClearNode()
	{
		base.ClearNode();

		m_bAccountCreated = null;
		m_bCreatedAccountError = false;
		m_bIsOnline = false;
	}

	protected override IEnumerator ExecuteStep(CoroutineTreeContext pContext, System.Action<string> dNotifySuccess, System.Action<string> dNotifyFailure)
	{
		m_bIsOnline = pContext.GetValue<bool>("ConnectionDetected");
		
		if(!QuizUtility.HasFacebook())
		{
			CreateAccount();
		}
		else
		{
			LoginWindow pLoginUIWindow = UIWindowManager.OpenWindow<LoginWindow>();
			pLoginUIWindow.SetOnLoginFinished(CreateAccount);
			
			while(UIWindowManager.GetWindow<LoginWindow>(false).IsAnimating())
			{
				yield return null;
			}
			
			UIWindowManager.ClearHistory();
		}
		
		while(m_bAccountCreated == null && !m_bCreatedAccountError)
		{
			yield return null;
		}
		
		if(m_bCreatedAccountError)
		{
			dNotifyFailure("Error creating account!");
		}
		else if(m_bAccountCreated != null && (bool)m_bAccountCreated)
		{
			dNotifySuccess("Account successfully created!");
		}
	}

	protected void OnCreateAccount()
	{
		Scheduler.CancelManagedCommand("CreatingAccountManaged");
		Loading.CloseLoading();

		UIWindowManager.CloseWindow<LoginWindow>();

		LoadingScreenWindow pLoadingscreen = UIWindowManager.GetWindow<LoadingScreenWindow>(true);
		pLoadingscreen.Open();

		m_bAccountCreated = true;
	}
	
	private void OnSyncPlayerProgressWithServerResponse(TriggerManager.EVENT eEvent, params object[] vParameters)
	{
		// Unsubscribing first makes this handler run once, even if the event fires again.
		TriggerManager.OnSyncPlayerProgressWithServerResponse -= OnSyncPlayerProgressWithServerResponse;
		OnCreateAccount();
	}
	
	public void SyncCreateAccountCallback(GameDataSynchronizationManager.GameDataSynchronizationResponse pResponse)
	{
		// A failed sync response does nothing here, so only the managed command's error path then
		// ends ExecuteStep's wait.
		if(pResponse.m_bSuccess)
		{
			if(pResponse.m_sMessage == WS_MESSAGES.LocalDataUpdated.ToString())
			{
				TriggerManager.OnSyncPlayerProgressWithServerResponse += OnSyncPlayerProgressWithServerResponse;
			}
			else
			{
				OnCreateAccount();
			}
		}
	}
	
	public void CreateAccount()
	{	
		Loading.ShowLoading();
		// The named command's lambda marks the error and clears the loading indicator.
		// OnCreateAccount cancels it by the same name on success.
		Scheduler.ManagedExecute("CreatingAccountManaged", () => {
			
			Debug.LogError("Something wrong happened while creating an account");
			m_bCreatedAccountError = true;
			Loading.ClearLoading();
			
		}, 15.0f);

		SingletonClass<GameDataStorageManager>.GetInstance().DeleteAllPlayerSavedData();
		PlayerData pData = SingletonClass<PlayerDataManager>.GetInstance().CreateAccount();

		if(m_bIsOnline)
		{
			SingletonClass<PlayerDataManager>.GetInstance().SyncAccount(SyncCreateAccountCallback);
		}
		else
		{
			OnCreateAccount();
		}
	}
}
