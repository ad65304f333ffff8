/*
 * Drives a button that connects or disconnects the player's Facebook account. A click goes through
 * ToggleConnect: when offline it shows a popup, when logged out it starts a login, and when logged
 * in it asks for confirmation before logging out. After a successful login, the player's Facebook
 * info is fetched behind a timed loading screen, stored and saved. A sync check then either
 * restarts the game when local data was replaced or goes on to sync friends. CheckFacebook keeps
 * the button's enabled state and label in step with the service on enable, after login and one
 * second after logout.
 */
using UnityEngine;

using Solmevio.Localization;
using Solmevio.Social.Facebook;
using Solmevio.Utils;
using Solmevio.Patterns;

[RequireComponent(typeof(UIOktButton))]
public class UIConnectFacebook : AutoReferenceMonoBehaviour {

	[SerializeField]
	[IgnoreAutoReference]
	protected UIOktButton m_buttonToggleConnect;

	protected void Awake() {
		if(m_buttonToggleConnect != null){
			// Awake runs once per component, so the click handler is added once, while OnEnable
			// refreshes the button every time it is shown.
			m_buttonToggleConnect.onClick.Add(new EventDelegate(OnClickToggleConnect));
		}
	}

	protected void OnEnable() {
		CheckFacebook();
	}

	/// <summary>
	/// Runs when the component is added or reset in the editor, taking the UIOktButton that
	/// RequireComponent guarantees on the same object.
	/// </summary>
	protected void Reset(){
		m_buttonToggleConnect = GetComponent<UIOktButton>();
	}

	protected void OnClickToggleConnect() {
		OktAudioList.Play("click-positive1",0);

		ToggleConnect();
	}

	public void ToggleConnect() {
		ZendaLia pFacebook = OktDirect.Facebook;

		// The online check comes before the service check, so an offline player gets the popup
		// even when the Facebook service is missing.
		if(!SingletonComponent<GameManager>.GetInstance().IsOnline()){
			GenericPopup pPopup = GenericPopup.Spawn();
		
			if(pPopup != null) {
				pPopup.SetTitle(Lokaki.GetText(SaredaKeys.TITLE_OFFLINE));
				pPopup.SetDescription(Lokaki.GetText(SaredaKeys.DECSRIPTION_OFFLINE_FACEBOOK));
				pPopup.SetLabelConfirm(Lokaki.GetText(SaredaKeys.OK_TEXT));
				pPopup.SetLabelCancel(string.Empty);
				pPopup.Open();
			}

			return;
		}

		if(pFacebook != null) {

			OktAudioList.Play("click-positive1",0);

			if(!pFacebook.IsLogged()) {

				// The result arrives in OnFacebookLogin.
				pFacebook.Login("publish_actions", OnFacebookLogin);
			}
			else {
				GenericPopup.SpawnYesCancel(Lokaki.GetText(SaredaKeys.BUTTON_DISCONNECT),
					Lokaki.GetText(SaredaKeys.LOGOUT_FACEBOOK), Lokaki.GetText(SaredaKeys.BUTTON_DISCONNECT),
				                            Lokaki.GetText(SaredaKeys.CANCEL), OnClickDisconnectFacebook);
			}
		}
		else {
			Debug.LogError("Facebook service is unavailable!");
		}
	}

	protected void OnClickDisconnectFacebook() {
		ZendaLia pFacebook = OktDirect.Facebook;

		if(pFacebook != null) {
			SingletonClass<PlayerDataManager>.GetInstance().GetDataSyncManager().OnFacebookLogout();

			pFacebook.Logout();

			// After one second, the logout popup appears only if the service now reports not
			// logged in; the button is refreshed either way.
			Scheduler.Execute(delegate {
				if (OktDirect.Facebook != null && !OktDirect.Facebook.IsLogged()) {
					GenericPopup.SpawnConfirm(Lokaki.GetText(SaredaKeys.DISCONNECT_ACC_TITLE),
						Lokaki.GetText(SaredaKeys.DISCONNECT_ACC_TEXT), null);
				}
				
				CheckFacebook();
			}, 1.0f);

			SingletonClass<TriggerManager>.GetInstance().TriggerOnButtonClicked(GetCurrentPanel(), TRACKED_BUTTONS.FACEBOOK_OFF.ToString());
			SingletonClass<TriggerManager>.GetInstance().TriggerOnFacebookLogout();
		}

	}

	protected void OnFacebookLogin(int res, string error) {
		// A result of 1 is success. Any other result shows the failure popup only when an error
		// string comes with it, so a failure without an error shows nothing.
		if(res == 1) {

			OnFacebookLoginFinish();

			if(OktDirect.GameCenter != null) {
				if(OktDirect.GameCenter.IsAuthenticated()) {
					OktDirect.GameCenter.PushAchievement("YOUR_ACHIEVEMENT_ID",1f);
				}
			}

			SingletonClass<TriggerManager>.GetInstance().TriggerOnFacebookLogin("SettingsWindow");
		}
		else
		if(!string.IsNullOrEmpty(error)) {
			GenericPopup.SpawnConfirm(Lokaki.GetText(SaredaKeys.CONNECTION_FAILED), Lokaki.GetText(SaredaKeys.TEXT_CONNECTION_FAILED), null);
		}
	}

	private void OnFacebookLoginFinish() {
		ZendaLia pFacebook = OktDirect.Facebook;

		if(pFacebook != null && pFacebook.IsLogged()) {
			CheckFacebook();
			
			// The loading overlay is keyed "FbFetchDataTimeout" with 5 seconds, the same key
			// OnGetPlayerFbInfo cancels and closes; it is skipped in the Windows editor.
			if(Application.platform != RuntimePlatform.WindowsEditor) {
                Loading.ShowLoadingWithTimeout("FbFetchDataTimeout", 5.0f);
			}

			pFacebook.GetPlayerFbInfo(OnGetPlayerFbInfo, "me");
            SingletonClass<TriggerManager>.GetInstance().TriggerOnButtonClicked(GetCurrentPanel(), TRACKED_BUTTONS.FACEBOOK_ON.ToString());
		}

	}

	private void CheckFacebook() {
		if(m_buttonToggleConnect == null){
			return;
		}

		ZendaLia pFacebook = OktDirect.Facebook;

		if(pFacebook == null || !pFacebook.IsAvailable()) {
			// With no usable service, web builds remove the button entirely, while other platforms
			// keep it disabled.
			if(QuizUtility.IsWebPlatform()) {
				Destroy(gameObject);
			} else {
				m_buttonToggleConnect.isEnabled=false;
			}
		}
		else
		{
			m_buttonToggleConnect.isEnabled=true;
		}

		if(m_buttonToggleConnect != null){
			// Default label, overwritten below whenever the service exists.
			m_buttonToggleConnect.text = Lokaki.GetText(SaredaKeys.CONNECT_LABEL);
		}

		
		if(pFacebook != null) {
			// Disconnect is offered only when the player is both logged in and online.
			if(pFacebook.IsLogged() && SingletonComponent<GameManager>.GetInstance().IsOnline()) {
				m_buttonToggleConnect.text = Lokaki.GetText(SaredaKeys.BUTTON_DISCONNECT);
			}
			else {
				m_buttonToggleConnect.text = Lokaki.GetText(SaredaKeys.BUTTON_CONNECT);
			}
		}
	}

    private void OnGetPlayerFbInfo(int result, FBUserData pUser) {

        Scheduler.CancelManagedCommand("FbFetchDataTimeout");

        Loading.CloseLoading("FbFetchDataTimeout");

		// A result above zero means the info was fetched: it is stored and saved, and the sync
		// manager is told before the account sync check.
		if(result > 0) {
			PlayerDataManager.Data.SetFacebookData(pUser);
			SingletonClass<PlayerDataManager>.GetInstance().SavePlayerProgress();

			SingletonClass<PlayerDataManager>.GetInstance().GetDataSyncManager().OnFacebookLogin();
			SingletonClass<PlayerDataManager>.GetInstance().GetDataSyncManager().VerifyAccountFacebookSync(OnFacebookSyncRequest);
		}
		else {
			GenericPopup.SpawnConfirm(string.Empty, Lokaki.GetText(SaredaKeys.CONNECTION_ACCOUNT_FAILED), null);
		}
	}

	private void OnFacebookSyncRequest(GameDataSynchronizationManager.GameDataSynchronizationResponse pResponse) {
		if(pResponse.m_bSuccess){
			// When the server reports that local data was updated, the game restarts to use it;
			// otherwise friends are synced next.
			if(pResponse.m_sMessage == WS_MESSAGES.LocalDataUpdated.ToString()){
				Loading.CloseLoading();
				SingletonComponent<GameManager>.GetInstance().Restart();	
			}
			else{
				SingletonClass<PlayerDataManager>.GetInstance().GetDataSyncManager().SyncFBFriends(OnFacebookFriendSyncRequest);

				Loading.CloseLoading();
			}
		}
	}

	private void OnFacebookFriendSyncRequest(GameDataSynchronizationManager.GameDataSynchronizationResponse pResponse) {
		// Only closes the loading screen; the friend sync result is not read.
		Loading.CloseLoading();
	}

	protected UIOktPanel GetCurrentPanel(){
		return UIWindowManager.GetCurrentWindow();
	}
}
