// Stand-in for the Facebook SDK. Facebook is a sign-in service that is not rebuilt here: its stand-in keeps its users
// and app requests in the game server stand-in's process (stubs/GameServer/FacebookGraph.cs, paths /graph/...), so
// every device on the same server reaches them, and answers the Graph API calls in their shapes from what the devices
// did. A login always succeeds: as the user the host names (--facebook NAME), else as this device's own user, made on
// its first login and kept in the device's data folder (facebook.json) with the session, so the next start is the
// same user, still logged in until a logout. Every user is a friend of every other one; the stand-in knows nobody
// outside the game, so there are no invitable friends. The requests are plain HTTP to the server the host is given.
using System;
using System.IO;
using System.Net.Http;
using System.Text.Json.Nodes;
using UnityEngine;

namespace OutsideServices
{
	public static class FacebookService
	{
		public const string NOT_LOGGED_IN = "not logged in";

		private static readonly HttpClient s_pClient = new HttpClient(new HttpClientHandler { UseProxy = false }) { Timeout = TimeSpan.FromSeconds(10) };
		private static string s_sServerUrl;
		private static string s_sUserName;
		private static JsonObject s_pUser;

		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn => s_pUser != null && (bool)s_pUser["logged"];
		public static string UserId => IsLoggedIn ? (string)s_pUser["id"] : string.Empty;

		private static string UserFile => Path.Combine(Application.persistentDataPath, "facebook.json");
		private static JsonObject Saved => File.Exists(UserFile) ? JsonNode.Parse(File.ReadAllText(UserFile)) as JsonObject : null;

		/// <summary>Set by the host at each start: the game server stand-in's address and the user a login logs in as
		/// (null: this device's own user).</summary>
		public static void Start(string sServerUrl, string sUserName)
		{
			s_sServerUrl = sServerUrl;
			s_sUserName = sUserName;
			s_pUser = null;
			IsInitialized = false;
		}

		/// <summary>
		/// Starts the SDK: the session kept on the device is resumed, unless the host names another user. dOnHideUnity
		/// would be told when a dialog covers the game and sAuthResponse is a web page's session: the stand-in has neither.
		/// </summary>
		public static void Init(Action dOnInit, Action<bool> dOnHideUnity = null, string sAuthResponse = null)
		{
			JsonObject pSaved = Saved;
			if (pSaved != null && (bool)pSaved["logged"] && (s_sUserName == null || s_sUserName == (string)pSaved["name"]))
			{
				LogIn(null, null);
			}
			IsInitialized = true;
			dOnInit?.Invoke();
		}

		public static void ActivateApp()
		{
		}

		public static void LogOut()
		{
			if (s_pUser != null)
			{
				s_pUser["logged"] = false;
				File.WriteAllText(UserFile, s_pUser.ToJsonString());
			}
		}

		/// <summary>Logs in with sPermissions granted; dOnDone gets (result, error).</summary>
		public static void LogIn(string sPermissions, Action<string, string> dOnDone)
		{
			JsonObject pSaved = Saved;
			WWWForm pForm = new WWWForm();
			pForm.AddField("name", s_sUserName ?? (string)pSaved?["name"]);
			pForm.AddField("id", s_sUserName == null ? (string)pSaved?["id"] : null);
			pForm.AddField("permissions", sPermissions);
			Request("POST", "login", pForm, (sResult, sError) =>
			{
				if (sError == null)
				{
					s_pUser = JsonNode.Parse(sResult) as JsonObject;
					s_pUser["logged"] = true;
					File.WriteAllText(UserFile, s_pUser.ToJsonString());
				}
				dOnDone?.Invoke(sResult, sError);
			});
		}

		/// <summary>
		/// A Graph API call of the logged-in user: sMethod (GET, POST, DELETE) on sPath ("/me/friends?fields=...",
		/// "/&lt;id&gt;"...) with pForm's fields (may be null); dOnDone gets (response, error).
		/// </summary>
		public static void Request(string sMethod, string sPath, WWWForm pForm, Action<string, string> dOnDone)
		{
			if (sPath != "login" && !IsLoggedIn)
			{
				dOnDone?.Invoke(null, NOT_LOGGED_IN);
				return;
			}
			string sResult = null, sError = null;
			try
			{
				string sUrl = s_sServerUrl + "/graph/" + sPath.TrimStart('/');
				HttpRequestMessage pRequest = new HttpRequestMessage(new HttpMethod(sMethod), sUrl + (sUrl.Contains("?") ? "&" : "?") + "access_token=" + Uri.EscapeDataString(UserId));
				pRequest.Content = pForm?.ToContent();
				sResult = s_pClient.Send(pRequest).Content.ReadAsStringAsync().Result;
				sError = sResult.StartsWith("{") ? (string)JsonNode.Parse(sResult)["error"]?["message"] : null;
			}
			catch (Exception e)
			{
				sError = e.Message;
			}
			dOnDone?.Invoke(sError == null ? sResult : null, sError);
		}
	}
}
