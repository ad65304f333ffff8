/*
 * Wraps a pluggable IFBImplementation as an SDK behaviour and handles initialization, login, Graph
 * API calls, feed posts and screenshot sharing, raising trigger events at each major step. Nothing
 * works until SetFBImplementation stores an implementation; its trigger runs Init, and the
 * completion chain OnFbInit then OnFinishInit fires the init event, activates the app and fires
 * the login event if a session exists. Screenshot sharing keeps its state in fields:
 * ShareScreenshot stores the path and callback, a /me/permissions check then calls
 * OnShareScrenShotPermissionCheck, and that method uploads to me/photos, whose reply
 * OnFinishUploadScreenshot turns into an id. A second share started before the first ends
 * overwrites that shared path, callback and retry flag.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

using Solmevio.JSON;
using Solmevio.Trigger;
using Solmevio.Types;
using Solmevio.Utils;

namespace Solmevio.Social.Facebook
{
	/**
	 * Facebook class, contains all Facebook components, deprecate old facebook usage, replace with this
	 */
	public class ZendaLia : SDK.BaseSDKBehaviour
	{
		/// <summary>
		/// Null until SetFBImplementation runs; the module getters throw while it is null, and most
		/// other public calls pass straight through to it.
		/// </summary>
		private IFBImplementation m_pFBImpl = null;
		/// <summary>
		/// The four modules are created by their getters on first use and then reused, each built
		/// with this instance as its owner.
		/// </summary>
		private ZendaLiaObjectModule m_pObjectModule = null;
		private ZendaLiaRequestModule m_pRequestModule = null;
		private ZendaLiaInviteModule m_pInviteModule = null;
		private ZendaLiaFriendsModule m_pFriendsModule = null;
		//=========================================/
		//SHARE VARS
		//=========================================/

		private Action<string> m_delOnAlbumCheckFinish;
		private Action<string> m_delOnAlbumSearchFinish = null;
		
		/// <summary>
		/// Kept between Init calls, because Init only overwrites it when it is given a non-null
		/// delegate, so Init(null) reuses the previous one.
		/// </summary>
		private Action<int> m_delOnFbInit;

		public delegate void ShareFinishCallback(string sShareID);
		private ShareFinishCallback m_delOnShareFinishCallback;		//called after a share even finished, or failed
		
		/// <summary>
		/// Full path built by ShareScreenshot and read later by OnShareScrenShotPermissionCheck
		/// once the permission check answers.
		/// </summary>
		private string m_sScreenshotPath;
		private string m_sComment; 
		private string m_sImageName;

		//=========================================/		
		private bool m_bAlreadyCheckedPermission = false;
		//----------------------------------------------------------------------------/
		public ZendaLia()
		{
			
		}
		//----------------------------------------------------------------------------/
		public ZendaLiaObjectModule GetObjectModule()
		{
			// Each getter requires an implementation first, so a module never exists without one.
			if(m_pFBImpl == null)
			{
				throw new System.Exception("Facebook Implementation not Set");
			}

			if(m_pObjectModule == null)
			{
				m_pObjectModule = new ZendaLiaObjectModule(this);
			}

			return m_pObjectModule;
		}
		//----------------------------------------------------------------------------/
		public ZendaLiaRequestModule GetRequestModule()
		{
			if(m_pFBImpl == null)
			{
				throw new System.Exception("Facebook Implementation not Set");
			}

			if(m_pRequestModule == null)
			{
				m_pRequestModule = new ZendaLiaRequestModule(this);
			}

			return m_pRequestModule;
		}
		//----------------------------------------------------------------------------/
		public ZendaLiaInviteModule GetInviteModule()
		{
			if(m_pFBImpl == null)
			{
				throw new System.Exception("Facebook Implementation not Set");
			}

			if(m_pInviteModule == null)
			{
				m_pInviteModule = new ZendaLiaInviteModule(this);
			}

			return m_pInviteModule;
		}
		//----------------------------------------------------------------------------/
		public ZendaLiaFriendsModule GetFriendsModule()
		{
			if(m_pFBImpl == null)
			{
				throw new System.Exception("Facebook Implementation not Set");
			}

			if(m_pFriendsModule == null)
			{
				m_pFriendsModule = new ZendaLiaFriendsModule(this);
			}

			return m_pFriendsModule;
		}
		//----------------------------------------------------------------------------/
		private void Awake()
		{
			// The handler is registered before Initialize so that any later SetFBImplementation
			// with a non-null implementation reaches Init through OnImplementationSet.
			OktTriggerManager.AddEvent("OKTLIB_ON_FB_IMPL_SET", OnImplementationSet);
			Initialize();
		}
		//----------------------------------------------------------------------------/
		/**
		 * SDK METHODS
		 */
		//----------------------------------------------------------------------------/
		void OnApplicationPause(bool pauseStatus) 
		{
			// Only a resume (pauseStatus false) notifies the session, which activates the app if
			// initialized or starts Init otherwise.
			if(!pauseStatus)
			{
				NotifyFBSession();
			}
		}
		//----------------------------------------------------------------------------/
		public override void OnInitialize ()
		{
			// With no implementation yet this does nothing, and initialization waits for the
			// implementation-set trigger instead.
			if(m_pFBImpl != null)
			{
				Init(OnFinishInit);
			}
		}
		//----------------------------------------------------------------------------/
		public override SDK.AvailableSDKs GetSdkType ()
		{
			return SDK.AvailableSDKs.Facebook;
		}
		//----------------------------------------------------------------------------/
		public override bool Validate ()
		{
			return true;
		}
		//----------------------------------------------------------------------------/
		public override bool IsAvailable()
		{
			if(m_pFBImpl == null)
				return false;
				
			// The SDK counts as available only after the implementation reports that its own
			// initialization has finished.
			return m_pFBImpl.IsInitialized;
		}
		//----------------------------------------------------------------------------/
		public void SetFBImplementation(IFBImplementation pImpl)
		{
			m_pFBImpl = pImpl;

			// Passing null clears the implementation without raising the event, so no Init is
			// attempted.
			if(pImpl != null)
			{
				OktTriggerManager.TriggerEvent("OKTLIB_ON_FB_IMPL_SET");
			}
		}
		//----------------------------------------------------------------------------/
		public IFBImplementation GetFBImplementation()
		{
			return m_pFBImpl;
		}
		//----------------------------------------------------------------------------/
		protected void NotifyFBSession()
		{
			if(m_pFBImpl != null)
			{
				// After a successful Init, OnFinishInit calls back into this method, which then
				// reaches ActivateApp if the implementation now reports initialized.
				if(m_pFBImpl.IsInitialized)
				{
					m_pFBImpl.ActivateApp();
				}
				else
				{
					Init(OnFinishInit);
				}
			}
		}
		//----------------------------------------------------------------------------/
		public void Init(Action<int> delOnInit)
		{
			if(m_pFBImpl == null)
				throw new Exception("m_pFBImpl is null, call SetFBImplementation instead/after");
			
			if(delOnInit != null)
			{
				m_delOnFbInit = delOnInit;
			}
			// The implementation calls OnFbInit when it finishes, and that forwards the stored
			// delegate with result 1.
			m_pFBImpl.Init(OnFbInit, OnHideUnity, string.Empty);
		}
		//----------------------------------------------------------------------------/
		private void OnFinishInit(int iResult)
		{
			
			// OnFbInit always passes 1, so every completed Init that uses this handler raises the
			// init event.
			if(iResult > 0)
			{
				OktTriggerManager.TriggerEvent("OKTLIB_ON_FB_INIT");
				NotifyFBSession();
				if(IsLogged ())
				{
					// Unlike OnLogin, this login event carries no payload, because it reports a
					// session that already existed at init.
					OktTriggerManager.TriggerEvent ("OKTLIB_ON_FB_LOGIN");
				}
			}
			
		}
		//----------------------------------------------------------------------------/
		private void OnFbInit()
		{
			Log("FB Initialized!");
			if(m_delOnFbInit != null)
			{
				m_delOnFbInit(1);
			}
		}
		//----------------------------------------------------------------------------/
		private void OnHideUnity(bool bIsGameShown)
		{
		}
		//----------------------------------------------------------------------------/
		public void Login(string sPermissions, Action<int, string> delOnLongin = null)
		{
				// The user callback is wrapped so OnLogin can judge success from both the error
				// string and the implementation's logged-in state.
				m_pFBImpl.Login(sPermissions, 
					(result, error) => 
					{
						OnLogin(result, error, delOnLongin);
					});
			
		}
		//----------------------------------------------------------------------------/
		public void Logout()
		{
			m_pFBImpl.Logout();
			OktTriggerManager.TriggerEvent("OKTLIB_ON_FB_LOGOUT");
		}
		//----------------------------------------------------------------------------/
		public bool IsLogged()
		{
			return m_pFBImpl.IsLoggedIn;
		}
		//----------------------------------------------------------------------------/
		public string GetCurrentUserId()
		{
			// Callers get an empty string, never a stale id, when there is no session.
			if(IsLogged())
				return m_pFBImpl.UserId;
			return string.Empty;
		}
		//----------------------------------------------------------------------------/
		private void OnLogin(string result, string error, Action<int, string> delOnLogin)
		{
			// Success needs both an empty error and an active session; for example, a login that
			// returns no error but leaves no session reports 0 with that empty error.
			if(string.IsNullOrEmpty(error) && IsLogged())
			{
				OktTriggerManager.TriggerEvent("OKTLIB_ON_FB_LOGIN", result);
				if(delOnLogin != null)
					delOnLogin(1, result);
			}
			else
			{
				if(delOnLogin != null)
					delOnLogin(0, error);
			}
		}
		//----------------------------------------------------------------------------/
		public void GetPlayerFbInfo(Action<int, FBUserData> delOnGetPlayer, string sFbId = "me" )
		{
			if(IsLogged())
			{
				// With the default id this requests
				// "/me?fields=id,name,picture.height(128).width(128)"; when not logged in nothing
				// is sent and the delegate is never called.
				m_pFBImpl.API("/"+sFbId+"?fields=id,name,picture.height(128).width(128)", OktFBApiMethod.GET, 
				(result, error) => 
				{
					OnGetPlayerInfo(result, error, delOnGetPlayer);
				}, null);
			}
		}
		//----------------------------------------------------------------------------/
		private void OnGetPlayerInfo(string result, string error, Action<int, FBUserData> delOnGetPlayer)
		{
			UnityEngine.Debug.Log("result " + result);
			try
			{
				// Both an API error and an exception while parsing report (0, null), so callers
				// see one failure shape.
				if(string.IsNullOrEmpty(error))
				{
					Log ("Player Data:" + result);
					FBUserData pInfo = new FBUserData();
					pInfo.FromJson(result);
					if(delOnGetPlayer != null)
						delOnGetPlayer(1, pInfo);
				}
				else
				{
					if (delOnGetPlayer != null)
						delOnGetPlayer (0, null);
				}
			}
			catch(System.Exception e)
			{
				UnityEngine.Debug.LogError("An exception has occurred while fetching info:" + e.StackTrace);
				if(delOnGetPlayer != null)
					delOnGetPlayer(0, null);
			}


		}
		//----------------------------------------------------------------------------/
		public void API(string endpoint, OktFBApiMethod method, System.Action<string,string> callback, WWWForm wwwform=null) 
		{
			// The form argument is forwarded to the implementation.
			m_pFBImpl.API (endpoint, method, callback, wwwform);
		}
		//----------------------------------------------------------------------------/
		public void API(string endpoint, OktFBApiMethod method, System.Action<Texture2D, string> callback, WWWForm wwwform=null) 
		{
			// Same pass-through as the string overload, for endpoints whose reply is delivered as
			// a texture.
			m_pFBImpl.API (endpoint, method, callback, wwwform);
		}
		//----------------------------------------------------------------------------/
		public void AppInvite(string appLinkUrl, string appImageUrl = "", Action<bool, string, string> callback = null)
		{
			m_pFBImpl.AppInvite(appLinkUrl, appImageUrl, callback);
		}
		//----------------------------------------------------------------------------/
		public void PostFeed(string contentUrl = "", string contentTitle = "",
	                      string contentDescription = "", string pictureUrl = "",
	                      Action<bool, string, string> callback = null, bool checkSharePermission = true,
						  bool alreadyCheckedPermission = false)
		{
			// Trace: the first call checks permission and, if it is granted, calls itself with
			// checking off and posts. If it is refused, it asks for publish_actions and calls
			// itself with both flags true, so a second refusal ends in callback(false, "", "").
			if(checkSharePermission)
			{
				CheckSharePemission(
					(iSharePermissionResult, sComment) => 
					{
						if(iSharePermissionResult > 0)
						{
							PostFeed(contentUrl, contentTitle, contentDescription, pictureUrl, callback, false, false);
						}
						else
						{
							if(!alreadyCheckedPermission)
							{
								Log("Publish Permissions NOT Found");
								Log("Trying to fetch publish permission");
								// A failed permission login reports the login's own result and
								// error strings to the callback.
								m_pFBImpl.Login("publish_actions",
									(result, error) => 
									{
										if(string.IsNullOrEmpty(error))
										{
											PostFeed(contentUrl, contentTitle, contentDescription, pictureUrl, callback, true, true);
										}
										else
										{
											if(callback != null)
												callback(false, result, error);
										}
									});
							}
							else
							{
								// After a refused second check the callback reports false with
								// empty strings and no feed is posted.
								if(callback != null)
									callback(false, string.Empty, string.Empty);
							}
						}
					}, null);
			}
			else
			{
				// Posting happens only here, reached either directly or after the permission check
				// grants access.
				m_pFBImpl.Feed(contentUrl, contentTitle, contentDescription, pictureUrl, callback);
			}
		}
		//----------------------------------------------------------------------------/
		private void CheckSharePemission(Action<int, string> delOnCheckFinish, string sComment)
		{
			// Answers 1 if publish_actions is granted and -1 for every other outcome, passing
			// sComment back unchanged so callers keep the share text across the async call.
			m_pFBImpl.API("/me/permissions", OktFBApiMethod.GET, 
				(result, error) => 
				{
					if(string.IsNullOrEmpty(error))
					{
						Log("Permissions String:" + result);
						Dictionary<string,object> vResult = Solmevio.JSON.MiniJSON.Deserialize(result) as Dictionary<string, object>;
						if(vResult == null)
						{
							Log("Null dict");
							delOnCheckFinish(-1, sComment);
							return;
						}
						List<object> vPermissions = vResult["data"] as List<object>;
						if(vPermissions == null)
						{
							Log("Null data");
							delOnCheckFinish(-1, sComment);
							return;
						}
						bool bPermissionFound = false;
						// For example, data [{"permission":"publish_actions","status":"granted"}]
						// sets the flag, while the same entry with status "declined" does not.
						foreach(object pPermission in vPermissions)
						{
							Dictionary<string,object> pPermissionElement = pPermission as Dictionary<string, object>;
							if(pPermissionElement["permission"].ToString() == "publish_actions" && 
								pPermissionElement["status"].ToString() == "granted")
							{
								bPermissionFound = true;
								break;
							}
						}

						if(bPermissionFound)
						{
							Log ("Publish Permissions Found");					
							delOnCheckFinish(1, sComment);
						}
						else
						{
							Log ("Share permission not found");					
							delOnCheckFinish(-1, sComment);
						}
					}
					else
					{
						Log ("Share permission not found");					
						delOnCheckFinish(-1, sComment);
					}	
				}, null);
		}
		//----------------------------------------------------------------------------/
		public void OnShareScrenShotPermissionCheck(int sharePermissionResult, string sComment)
		{
				// Uploading needs both a positive check and a stored path; either one missing
				// takes the permission-retry branch below.
				if(sharePermissionResult > 0 && !string.IsNullOrEmpty(m_sScreenshotPath))
				{
					// A file that cannot be read throws here and is reported below as a null share
					// id.
					try
					{
						byte[] image = File.ReadAllBytes(m_sScreenshotPath);
						if(image != null)
						{
								WWWForm wwwForm = new WWWForm();
								// The file name embeds the current local time in the culture's
								// default format, so names differ between shares.
								string sImageName = "quiz_screenshot_" + DateTime.Now.ToString() + ".png";
								wwwForm.AddBinaryData("image", image, sImageName);
								wwwForm.AddField("message", sComment);
								
								m_sComment = sComment;
								m_sImageName = sImageName;
								
								// The reply goes to OnFinishUploadScreenshot, which reads the new
								// photo id from it.
								m_pFBImpl.API("me/photos", OktFBApiMethod.POST, OnFinishUploadScreenshot, wwwForm);
						}
						else
						{
								UnityEngine.Debug.LogError("Couldn't load image");
								if(m_delOnShareFinishCallback != null)
									m_delOnShareFinishCallback(null);		
						}
					}
					catch(Exception e)
					{
						UnityEngine.Debug.LogError(e.StackTrace);
						if(m_delOnShareFinishCallback != null)
							m_delOnShareFinishCallback(null);
					}
				}
				else
				{
						// Only one permission login is tried per share: the flag is set after it
						// succeeds and reset by ShareScreenshot, so a second refusal reports null.
						if(!m_bAlreadyCheckedPermission)
						{
							Log("Publish Permissions NOT Found");
							Log("Trying to fetch publish permission");
							m_pFBImpl.Login("publish_actions",
								(result, error) => 
								{
									if(string.IsNullOrEmpty(error))
									{
										m_bAlreadyCheckedPermission = true;
										// The recheck passes this method as its callback again, so
										// the upload path runs if the permission was just granted.
										CheckSharePemission(OnShareScrenShotPermissionCheck, sComment);
									}
									else
									{
										if(m_delOnShareFinishCallback != null)
											m_delOnShareFinishCallback(null);
									}
								});
						}
						else
						{
							if(m_delOnShareFinishCallback != null)
								m_delOnShareFinishCallback(null);	
						}
					
				}
			
			
		}
		//----------------------------------------------------------------------------/
		/**
		 * loads the last image from the images folder 
		 * and post it to the users fb album / feed
		 */
		public void ShareScreenshot(string sComment, string sLocation, ShareFinishCallback pShareFinishCallback = null)
		{
			Log("ShareScreenshot: " + sComment + "," + sLocation);
			OktScreenShotUtility pScreenShotUtil = new OktScreenShotUtility();
			// An empty location falls back to the newest saved screenshot, and if that is also
			// empty the share ends at once with null.
			if(sLocation == string.Empty)
			{
				sLocation = pScreenShotUtil.GetLastScreenShotFilePath();
			}

			if(sLocation == string.Empty)
			{
				Log("there is no screenshot avaialable at path: "+ sLocation);
				if(pShareFinishCallback != null)
					pShareFinishCallback(null);
				m_delOnShareFinishCallback = null;
			}
			else
			{
				m_bAlreadyCheckedPermission = false;
				// Relative locations are resolved under persistentDataPath; a rooted sLocation
				// replaces it, because Path.Combine returns the second argument when it is rooted.
				m_sScreenshotPath = Path.Combine(Application.persistentDataPath, sLocation);
				m_delOnShareFinishCallback = pShareFinishCallback;

				// The comment travels through the permission check into
				// OnShareScrenShotPermissionCheck, which adds it to the upload form.
				CheckSharePemission(OnShareScrenShotPermissionCheck, sComment);
			}
		}
		//----------------------------------------------------------------------------/
		private void OnFinishUploadScreenshot(string result, string error)
		{
			if(string.IsNullOrEmpty(error))
			{
				Dictionary<string,object> tempDict = Solmevio.JSON.MiniJSON.Deserialize(result) as Dictionary<string, object>;
				
				if(m_delOnShareFinishCallback != null)
				{
					// The callback is cleared after success so a later stray reply cannot fire it
					// again.
					m_delOnShareFinishCallback(tempDict["id"].ToString());
					m_delOnShareFinishCallback = null;
				}
			}
			else
			{
				UnityEngine.Debug.LogError("ERROR IN SHARE:" + error);
				if(m_delOnShareFinishCallback != null)
				{
					m_delOnShareFinishCallback(null);
				}
			}
		}
		//----------------------------------------------------------------------------/
		private void LogCallback(string result, string error)
		{
		}

		protected void Log(string s)
		{
		}

		protected void LogError(string s)
		{
		}

		//=========================================/
		/* EVENTS */
		//=========================================/
		private void OnImplementationSet(OktTriggerEvent pEvent)
		{
			// Passing OnFinishInit replaces any init delegate stored earlier, so init completion
			// always goes through the event-raising handler.
			Init(OnFinishInit);
		}
	}
}
