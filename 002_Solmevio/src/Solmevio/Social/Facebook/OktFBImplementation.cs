using System;
using System.Collections.Generic;
using UnityEngine;
using Solmevio.Types;
using OutsideServices;

namespace Solmevio.Social.Facebook
{
	/// <summary>
	/// The Facebook implementation over the Facebook SDK (FacebookService). Every call that needs
	/// the user (Graph API, app requests, feed, invites) is a request to the SDK, whose answer comes
	/// back as (result, error).
	/// </summary>
	public class OktFBImplementation : IFBImplementation
	{
		#region Properties
		public bool IsLoggedIn
		{
			get { return FacebookService.IsLoggedIn; }
		}

		public bool IsInitialized
		{
			get { return FacebookService.IsInitialized; }
		}

		public string UserId
		{
			get { return FacebookService.UserId; }
		}
		#endregion

		#region Methods
		public void ActivateApp()
		{
			FacebookService.ActivateApp();
		}

		public void Init(Action initDelegate, Action<bool> onHideUnityDelegate = null, string authResponse = "")
		{
			FacebookService.Init(initDelegate);
		}

		public void Logout()
		{
			FacebookService.LogOut();
		}

		public void Login(string permissions, Action<string, string> loginDelegate = null)
		{
			FacebookService.LogIn(permissions, loginDelegate);
		}

		public void AppRequest(string message, string[] to = null, List<object> filters = null, string[] excludeIds = null, int? maxRecipients = null, string data = "", string title = "", Action<string, string> callback = null)
		{
			FacebookService.Request("apprequests", callback);
		}

		public void AppRequest(string message, string actionType, string objectId, List<object> filters = null, string[] excludeIds = null, int? maxRecipients = null, string data = "", string title = "", Action<string, string> callback = null)
		{
			FacebookService.Request("apprequests", callback);
		}

		public void AppRequest(string message, string actionType, string objectId, string[] to, string data = "", string title = "", Action<string, string> callback = null)
		{
			FacebookService.Request("apprequests", callback);
		}

		public void API(string endpoint, OktFBApiMethod method, Action<string, string> callback, WWWForm wwwform = null)
		{
			FacebookService.Request(endpoint, callback);
		}

		public void API(string endpoint, OktFBApiMethod method, Action<Texture2D, string> callback, WWWForm wwwform = null)
		{
			FacebookService.Request(endpoint, (sResult, sError) => callback(null, sError));
		}

		public void Feed(string contentUrl = "", string contentTitle = "", string contentDescription = "", string pictureUrl = "", Action<bool, string, string> callback = null)
		{
			FacebookService.Request("feed", (sResult, sError) => callback?.Invoke(sError == null, sResult, sError));
		}

		public void AppInvite(string appLinkUrl, string appImageUrl = "", Action<bool, string, string> callback = null)
		{
			FacebookService.Request("appinvite", (sResult, sError) => callback?.Invoke(sError == null, sResult, sError));
		}
		#endregion
	}
}
