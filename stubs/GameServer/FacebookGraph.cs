// The Facebook stand-in's side (Facebook is a sign-in service that is not rebuilt here; the devices' SDK stand-in is
// stubs/Facebook/FacebookService.cs): its users and app requests, kept in the game server stand-in's process so that
// every device on this server reaches them, answered on the paths /graph/... on 127.0.0.1 in the Graph API's shapes,
// from what the devices did. A request names its user by access_token (the user's id). Every user is a friend of every
// other one. The stand-in knows nobody outside the game, so /me/invitable_friends is always empty. App invites, feed
// posts and other posts are accepted and logged; a profile picture is an empty image (a blank placeholder texture).
// It also links the game's players to their Facebook users: the first account verified with a Facebook id is that
// user's, offered to any other account that logs in with it; the accounts of a player's Facebook friends are its friends.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public partial class Server
	{
		#region Fields
		private readonly Dictionary<string, JsonObject> m_vFacebookUsers = new Dictionary<string, JsonObject>();
		private readonly Dictionary<string, HashSet<string>> m_vFacebookPermissions = new Dictionary<string, HashSet<string>>();
		private readonly List<JsonObject> m_vAppRequests = new List<JsonObject>();
		/// <summary>Facebook user id to the player id of that user's account.</summary>
		private readonly Dictionary<string, long> m_vFacebookAccounts = new Dictionary<string, long>();
		/// <summary>Player id to the Facebook ids of the player's friends, as it last sent them.</summary>
		private readonly Dictionary<long, HashSet<string>> m_vFacebookFriends = new Dictionary<long, HashSet<string>>();
		private long m_iLastFacebookId = 100000000000000;
		#endregion

		#region Graph
		/// <summary>A Graph API call (sMethod on sPath, below /graph/) of the user p["access_token"]; "login" logs in.</summary>
		private string Graph(string sMethod, string sPath, NameValueCollection p)
		{
			string[] vPath = sPath.Split('/', StringSplitOptions.RemoveEmptyEntries);
			if (vPath.Length == 2 && vPath[1] == "picture")
			{
				return string.Empty;
			}
			lock (m_pLock)
			{
				JsonObject pMe;
				JsonNode pResult = sPath == "login" ? FacebookLogin(p["id"], p["name"], p["permissions"])
					: !m_vFacebookUsers.TryGetValue(p["access_token"] ?? string.Empty, out pMe) ? GraphError("The user is not logged in", "OAuthException")
					: GraphCall(sMethod, vPath.Select(s => s == "me" ? (string)pMe["id"] : s).ToArray(), (string)pMe["id"], p);
				return (pResult ?? GraphError("Unsupported " + sMethod + " request /" + sPath, "GraphMethodException")).ToJsonString(JSON_OPTIONS);
			}
		}

		/// <summary>The user sId (known, else made with that id), else the user named sName, else a new user; it is granted
		/// the comma separated sPermissions.</summary>
		private JsonObject FacebookLogin(string sId, string sName, string sPermissions)
		{
			JsonObject pUser;
			if (!m_vFacebookUsers.TryGetValue(sId ?? string.Empty, out pUser))
			{
				pUser = string.IsNullOrEmpty(sId) ? m_vFacebookUsers.Values.FirstOrDefault(u => (string)u["name"] == sName) : null;
			}
			if (pUser == null)
			{
				m_iLastFacebookId = Math.Max(m_iLastFacebookId + 1, ToLong(sId));
				sId = m_iLastFacebookId.ToString();
				pUser = new JsonObject { ["id"] = sId, ["name"] = string.IsNullOrEmpty(sName) ? "User " + (m_vFacebookUsers.Count + 1) : sName };
				m_vFacebookUsers[sId] = pUser;
				m_vFacebookPermissions[sId] = new HashSet<string>();
			}
			m_vFacebookPermissions[(string)pUser["id"]].UnionWith((sPermissions ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries));
			return (JsonObject)pUser.DeepClone();
		}

		/// <summary>vPath is the node and its edge ("me" already made the user's id); null when the call is not served.</summary>
		private JsonNode GraphCall(string sMethod, string[] vPath, string sMe, NameValueCollection p)
		{
			string sCall = sMethod + " " + (vPath.Length == 2 && vPath[0] == sMe ? "me/" + vPath[1] : vPath.Length == 1 ? "node" : string.Empty);
			JsonObject pRequest = vPath.Length == 1 ? m_vAppRequests.FirstOrDefault(r => vPath[0].StartsWith((string)r["id"] + "_")) : null;
			string sRecipient = pRequest == null ? null : vPath[0].Substring(((string)pRequest["id"]).Length + 1);
			bool bReceived = pRequest != null && ((JsonArray)pRequest["to"]).Any(t => (string)t == sRecipient);
			switch (sCall)
			{
				case "GET me/friends":
					return new JsonObject { ["data"] = new JsonArray(m_vFacebookUsers.Keys.Where(i => i != sMe).Select(i => (JsonNode)FacebookUser(i)).ToArray()) };
				case "GET me/invitable_friends":
					return new JsonObject { ["data"] = new JsonArray() };
				case "GET me/permissions":
					return new JsonObject { ["data"] = new JsonArray(m_vFacebookPermissions[sMe].Select(s => (JsonNode)new JsonObject { ["permission"] = s, ["status"] = "granted" }).ToArray()) };
				case "GET me/apprequests":
					return new JsonObject { ["data"] = new JsonArray(m_vAppRequests.Where(r => ((JsonArray)r["to"]).Any(t => (string)t == sMe)).Select(r => (JsonNode)AppRequest(r, sMe)).ToArray()) };
				case "POST me/apprequests":
					return SendAppRequest(sMe, p);
				case "GET node":
					return m_vFacebookUsers.ContainsKey(vPath[0]) ? FacebookUser(vPath[0]) : bReceived ? AppRequest(pRequest, sRecipient) : null;
				case "DELETE node":
					return bReceived && sRecipient == sMe && ((JsonArray)pRequest["to"]).Remove(((JsonArray)pRequest["to"]).First(t => (string)t == sMe)) ? new JsonObject { ["success"] = true } : null;
			}
			if (sCall.StartsWith("POST me/"))
			{
				// App invites, feed posts, photos: accepted and logged.
				Console.Error.WriteLine("Facebook: " + m_vFacebookUsers[sMe]["name"] + " posted to " + vPath[1] + ": " + string.Join(", ", p.AllKeys.Where(k => k != "access_token").Select(k => k + "=" + p[k])));
				return new JsonObject { ["id"] = (++m_iLastFacebookId).ToString() };
			}
			return null;
		}

		/// <summary>
		/// Stores an app request from sMe to the ids in p["to"] (comma separated); with none, to all of sMe's friends but
		/// p["exclude_ids"], at most p["max_recipients"], as a user picking them all in the dialog. Answers its id and recipients.
		/// </summary>
		private JsonObject SendAppRequest(string sMe, NameValueCollection p)
		{
			List<string> vTo = (p["to"] ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries).ToList();
			if (vTo.Count == 0)
			{
				string[] vExcluded = (p["exclude_ids"] ?? string.Empty).Split(',');
				vTo = m_vFacebookUsers.Keys.Where(i => i != sMe && !vExcluded.Contains(i)).Take((int)ToLong(p["max_recipients"], int.MaxValue)).ToList();
			}
			string sId = (++m_iLastFacebookId).ToString();
			m_vAppRequests.Add(new JsonObject
			{
				["id"] = sId, ["from"] = sMe, ["to"] = new JsonArray(vTo.Select(s => (JsonNode)s).ToArray()), ["message"] = p["message"],
				["action_type"] = p["action_type"], ["object_id"] = p["object_id"], ["data"] = p["data"], ["title"] = p["title"],
				["created_time"] = DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss+0000")
			});
			return new JsonObject { ["request"] = sId, ["to"] = new JsonArray(vTo.Select(s => (JsonNode)s).ToArray()) };
		}

		/// <summary>An app request as its recipient sTo sees it (its own id, request id and recipient).</summary>
		private JsonObject AppRequest(JsonObject pRequest, string sTo)
		{
			return new JsonObject
			{
				["id"] = (string)pRequest["id"] + "_" + sTo, ["from"] = FacebookUser((string)pRequest["from"]), ["to"] = FacebookUser(sTo),
				["message"] = (string)pRequest["message"], ["action_type"] = (string)pRequest["action_type"],
				["object"] = new JsonObject { ["id"] = (string)pRequest["object_id"] }, ["data"] = (string)pRequest["data"],
				["created_time"] = (string)pRequest["created_time"]
			};
		}

		/// <summary>id, name and picture (picture.data.url) of a user.</summary>
		private JsonObject FacebookUser(string sId)
		{
			JsonObject pUser;
			string sName = m_vFacebookUsers.TryGetValue(sId, out pUser) ? (string)pUser["name"] : string.Empty;
			return new JsonObject { ["id"] = sId, ["name"] = sName, ["picture"] = new JsonObject { ["data"] = new JsonObject { ["url"] = BaseUrl + "/graph/" + sId + "/picture" } } };
		}

		private static JsonObject GraphError(string sMessage, string sType)
		{
			return new JsonObject { ["error"] = new JsonObject { ["message"] = sMessage, ["type"] = sType } };
		}
		#endregion

		#region Players' Facebook users
		/// <summary>
		/// For a verify (bOffer) or a progress request: the account of the sent player's Facebook user when the sent player is
		/// not that account (or not synched with it yet): offered for a switch (existing, not up to date, not mandatory), or
		/// handed over for the progress request. Null otherwise.
		/// </summary>
		private JsonObject FacebookAccount(string sPlayerJson, bool bOffer)
		{
			Dictionary<string, string> pSent = ParseRow(sPlayerJson);
			long iAccount;
			if (!m_vFacebookAccounts.TryGetValue(Get(pSent, "fb_id") ?? string.Empty, out iAccount)
				|| (iAccount == ToLong(Get(pSent, "id")) && Get(pSent, "synched") == "1"))
			{
				return null;
			}
			JsonObject pResult = AccountData(iAccount);
			if (bOffer)
			{
				pResult["existing"] = 1;
				pResult["uptodate"] = false;
				pResult["mandatory"] = false;
				pResult["segment_extra_data"] = "{}";
			}
			return pResult;
		}

		/// <summary>Makes a verified account its Facebook user's account, when that user has none yet.</summary>
		private JsonNode LinkFacebook(JsonNode pVerified)
		{
			string sFbId = (string)pVerified?["player"]?["fb_id"];
			if (!string.IsNullOrEmpty(sFbId) && !m_vFacebookAccounts.ContainsKey(sFbId))
			{
				m_vFacebookAccounts[sFbId] = ToLong((string)pVerified["player"]["id"]);
			}
			return pVerified;
		}

		/// <summary>
		/// Whether iOther is listed as iPlayerId's friend: it is its Facebook user's account, and either player sent the
		/// other's Facebook user among its friends (Facebook friends are each other's).
		/// </summary>
		private bool IsFriend(long iPlayerId, long iOther)
		{
			string sFbId = FacebookId(iOther);
			long iAccount;
			return iOther != iPlayerId && m_vFacebookAccounts.TryGetValue(sFbId, out iAccount) && iAccount == iOther
				&& (SentFriends(iPlayerId).Contains(sFbId) || SentFriends(iOther).Contains(FacebookId(iPlayerId)));
		}

		private string FacebookId(long iPlayerId)
		{
			Dictionary<string, string> pPlayer;
			return (m_vPlayers.TryGetValue(iPlayerId, out pPlayer) ? Get(pPlayer, "fb_id") : null) ?? string.Empty;
		}

		private HashSet<string> SentFriends(long iPlayerId)
		{
			HashSet<string> vFbIds;
			return m_vFacebookFriends.TryGetValue(iPlayerId, out vFbIds) ? vFbIds : new HashSet<string>();
		}
		#endregion
	}
}
