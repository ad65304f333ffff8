using System;
using System.Collections.Generic;
using UnityEngine;
using Solmevio.JSON;
using Solmevio.Types;
using OutsideServices;

namespace Solmevio.Social.Facebook
{
	/// <summary>
	/// The Facebook implementation over the Facebook SDK (FacebookService). Every call that needs
	/// the user (Graph API, app requests, feed, invites) is a Graph request to the SDK with all its
	/// arguments, whose answer comes back as (result, error).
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
			FacebookService.Init(initDelegate, onHideUnityDelegate, authResponse);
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
			SendAppRequest(message, null, null, to, filters, excludeIds, maxRecipients, data, title, callback);
		}

		public void AppRequest(string message, string actionType, string objectId, List<object> filters = null, string[] excludeIds = null, int? maxRecipients = null, string data = "", string title = "", Action<string, string> callback = null)
		{
			SendAppRequest(message, actionType, objectId, null, filters, excludeIds, maxRecipients, data, title, callback);
		}

		public void AppRequest(string message, string actionType, string objectId, string[] to, string data = "", string title = "", Action<string, string> callback = null)
		{
			SendAppRequest(message, actionType, objectId, to, null, null, null, data, title, callback);
		}

		public void API(string endpoint, OktFBApiMethod method, Action<string, string> callback, WWWForm wwwform = null)
		{
			FacebookService.Request(method.ToString(), endpoint, wwwform, callback);
		}

		/// <summary>
		/// An image endpoint (a profile picture): the picture comes back as a blank placeholder texture, as nothing is drawn.
		/// </summary>
		public void API(string endpoint, OktFBApiMethod method, Action<Texture2D, string> callback, WWWForm wwwform = null)
		{
			FacebookService.Request(method.ToString(), endpoint, wwwform, (sResult, sError) => callback(sError == null ? new Texture2D(2, 2) : null, sError));
		}

		public void Feed(string contentUrl = "", string contentTitle = "", string contentDescription = "", string pictureUrl = "", Action<bool, string, string> callback = null)
		{
			WWWForm pForm = new WWWForm();
			pForm.AddField("link", contentUrl);
			pForm.AddField("name", contentTitle);
			pForm.AddField("description", contentDescription);
			pForm.AddField("picture", pictureUrl);
			FacebookService.Request("POST", "/me/feed", pForm, (sResult, sError) => callback?.Invoke(sError == null, sResult, sError));
		}

		public void AppInvite(string appLinkUrl, string appImageUrl = "", Action<bool, string, string> callback = null)
		{
			WWWForm pForm = new WWWForm();
			pForm.AddField("app_link_url", appLinkUrl);
			pForm.AddField("preview_image_url", appImageUrl);
			FacebookService.Request("POST", "/me/appinvites", pForm, (sResult, sError) => callback?.Invoke(sError == null, sResult, sError));
		}

		/// <summary>
		/// The request dialog's send: every argument goes with it (lists comma separated, the filters as JSON). With no
		/// recipients the request goes to the friends the dialog offers, all of them picked.
		/// </summary>
		private void SendAppRequest(string message, string actionType, string objectId, string[] to, List<object> filters, string[] excludeIds, int? maxRecipients, string data, string title, Action<string, string> callback)
		{
			WWWForm pForm = new WWWForm();
			pForm.AddField("message", message);
			pForm.AddField("action_type", actionType);
			pForm.AddField("object_id", objectId);
			pForm.AddField("to", to == null ? null : string.Join(",", to));
			pForm.AddField("filters", filters == null ? null : MiniJSON.Serialize(filters));
			pForm.AddField("exclude_ids", excludeIds == null ? null : string.Join(",", excludeIds));
			pForm.AddField("max_recipients", maxRecipients?.ToString());
			pForm.AddField("data", data);
			pForm.AddField("title", title);
			FacebookService.Request("POST", "/me/apprequests", pForm, callback);
		}
		#endregion
	}
}
