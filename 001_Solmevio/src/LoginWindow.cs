using UnityEngine;
using System.Collections;
using Solmevio.Localization;
using Solmevio.Patterns;
using Solmevio.Social;
using Solmevio.Social.Facebook;

public class LoginWindow : UIWindow 
{
	#region inspector

	[SerializeField]
	protected UIButton m_buttonFacebook;

	[SerializeField]
	protected UIButton m_buttonPhone;

	[SerializeField]
	protected UIButton m_buttonGuest;
	#endregion
	
	protected System.Action OnLoginFinished;

	//to wait for facebook response on user info.
	private bool m_bGotPlayerInfo = false;

	//set when the facebook login fails or is cancelled, so the loading stops waiting.
	private bool m_bLoginFailed = false;

	#region engine events

	protected override void OnWake()
	{
		TriggerManager.OnFacebookInitialized	+=	new TriggerManager.TriggerEventHandler(OnFBinit);

		base.OnWake();

		m_buttonFacebook.isEnabled = false;
		
		ZendaLia pFb = OktDirect.Facebook;
		
		if(pFb != null && pFb.IsAvailable())
		{
			m_buttonFacebook.isEnabled = true;
		}

		UpdateButtonState();
	}


	protected override void AfterWake()
	{
		base.AfterWake();

		StartCoroutine("checkFacebookAvailability");
	}


	protected override void OnClose()
	{
		base.OnClose();

		StopCoroutine("checkFacebookAvailability");
	}

	protected override void OnSleep()
	{
		base.OnSleep();

		TriggerManager.OnFacebookInitialized	-=	new TriggerManager.TriggerEventHandler(OnFBinit);

		StopAllCoroutines();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		TriggerManager.OnFacebookInitialized -= new TriggerManager.TriggerEventHandler(OnFBinit);
	}

	private void OnFBinit (TriggerManager.EVENT eEvent, params object[] parameters)
	{
		if(eEvent == TriggerManager.EVENT.OnFacebookInitialized)
		{
			m_buttonFacebook.isEnabled = true;
		}
	}

	#endregion

	#region events

	public void OnClickFacebook()
	{
		ZendaLia pFb = OktDirect.Facebook;

		if(pFb != null)
		{
			m_bLoginFailed = false;
			StartCoroutine(_ShowLoading());
			pFb.Login("publish_actions", OnLoginSuccess);
		}
		else
		{
			Loading.CloseLoading("LoginWindowFacebook");
		}
	}

	void OnLoginSuccess (int result, string msg)
	{
		if(result > 0 && OktDirect.Facebook.IsLogged())
		{
			SingletonClass<TriggerManager>.GetInstance().TriggerOnFacebookLogin("LoginWindow");

			m_bGotPlayerInfo = false;

			//get user info in case we don't have it.
			StartCoroutine(_FetchFacebookInfo());
		}	
		else
		{
			m_bLoginFailed = true;
			Loading.CloseLoading("LoginWindowFacebook");
		}
	}

	IEnumerator _ShowLoading()
	{
		
		Loading.ShowLoadingWithTimeout("LoginWindowFacebook", 5.0f);
		//only on android.
		#if UNITY_ANDROID	
			Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Small);
			Handheld.StartActivityIndicator();		
		#endif
		//wait for facebook LoginStatus, or for the login to fail.
		while(!OktDirect.Facebook.IsLogged() && !m_bLoginFailed)
		{
			yield return null;
		}
		#if UNITY_ANDROID	
		Handheld.StopActivityIndicator();	
		#endif


	}

	IEnumerator _FetchFacebookInfo()
	{
		OktDirect.Facebook.GetPlayerFbInfo(OnGetFbUserInfo);
		
		//waiting for facebook response on GetPlayerFbInfo
		while(!m_bGotPlayerInfo)
			yield return null;

		OnFinishLogin();
	}

	void OnGetFbUserInfo(int result, FBUserData pData)
	{
		PlayerDataManager.GetData().SetFacebookData(pData);
		PlayerDataManager.GetInstance().GetDataSyncManager().OnFacebookLogin();
		m_bGotPlayerInfo = true;
	}

	void OnFinishLogin()
	{
		Loading.CloseLoading("LoginWindowFacebook");
		if(OnLoginFinished != null)
		{
			OnLoginFinished();
		}
	}

	public void OnClickGuest()
	{
		if(OnLoginFinished != null)
		{
			OnLoginFinished();
		}
	}

	#endregion

	#region "private methods"

	protected void UpdateButtonState()
	{
		if(m_buttonFacebook == null) //if not any, do nothing
		{
			return;
		}
		
		if(m_buttonPhone == null) //if not any, do nothing
		{
			return;
		}

		if(GameManager.GetInstance().IsOnline())
		{
			m_buttonPhone.isEnabled = false;	
		}
		else
		{
			m_buttonPhone.isEnabled = false;
		}
	}
	
	private IEnumerator checkFacebookAvailability()
	{
		ZendaLia servFb = OktDirect.Facebook;
		
		if(servFb != null)
		{
			while(!servFb.IsAvailable())
			{
				yield return null;
			}

			m_buttonFacebook.isEnabled = true;

			servFb.Logout();
		}

		UpdateButtonState();
	}


	public void SetOnLoginFinished(System.Action dAction)
	{
		OnLoginFinished = dAction;
	}
	#endregion
}
