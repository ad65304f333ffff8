// Stand-in for the game's web server (the real one is not part of this repository; see
// shared/reference/data-and-server.md section 4). Plain HTTP on 127.0.0.1 only, through HttpListener. It answers the
// server list, "#test", the settings-file change dates and downloads (served from the settings folder), and every
// "act" in the client's envelope {"passed":1,"time":...,"result":...} (an unknown act or path: passed 0); also house
// ads and their images (HouseAds.cs) and its operator's commands (Operator.cs). What it returns comes only from what
// clients sent to it (kept in memory, per player id), from its operator or from the settings files. Signatures are
// ignored. The Facebook stand-in lives here too (FacebookGraph.cs): players are friends when they are linked to
// Facebook friends.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web;
using System.Xml.Linq;

namespace GameServer
{
	/// <summary>
	/// The game server stand-in. Construct with a port and the settings folder, then Start() / Stop().
	/// </summary>
	public partial class Server : IDisposable
	{
		#region Constants
		public const int DEFAULT_PORT = 8765;

		/// <summary>Server file names of GameDataDownloader.FILES, except QuestionData (one entry per language).</summary>
		private static readonly string[] SETTINGS_FILES =
		{
			"ServerDefs.xml", "PlayerDefsNormal.xml", "PlayerDefsVip.xml", "PlayerDefsTrial.xml", "MapStyle.xml",
			"PlayerLevel.xml", "GameData.db", "Lokakit.txt", "DbConfig.xml", "AppConfig.xml", "AdSystemConfig.xml",
			"CountriesConfig.xml", "PlayerDataScheme.txt", "IAPInfo.xml", "ShoppingInfo.xml", "OfferPopup.xml",
			"Segment.xml", "SegmentValidators.xml", "MinigameSettings.xml", "BoaCompraConfig.xml"
		};

		/// <summary>Save tables and the column that keys one row per player.</summary>
		private static readonly Dictionary<string, string> PROGRESS_KEYS = new Dictionary<string, string>
		{
			{ "missionsave", "mission_id" }, { "worldsave", "world_id" }, { "inventory", "item" }, { "achievementsave", "achievement_id" }
		};

		/// <summary>Plain escaping (\" rather than \u0022) for the client's MiniJSON.</summary>
		private static readonly JsonSerializerOptions JSON_OPTIONS = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
		#endregion

		#region Fields
		private readonly int m_iPort;
		private readonly string m_sSettingsFolder;
		private HttpListener m_pListener;
		private readonly object m_pLock = new object();
		private readonly Random m_pRandom = new Random();

		private readonly Dictionary<long, Dictionary<string, string>> m_vPlayers = new Dictionary<long, Dictionary<string, string>>();
		private readonly Dictionary<long, Dictionary<string, Dictionary<string, string>>> m_vProgress = new Dictionary<long, Dictionary<string, Dictionary<string, string>>>();
		private readonly Dictionary<long, Dictionary<long, int>> m_vMissionScores = new Dictionary<long, Dictionary<long, int>>();
		private readonly Dictionary<long, long> m_vMpScores = new Dictionary<long, long>();
		private readonly Dictionary<long, Dictionary<string, string>> m_vChallenges = new Dictionary<long, Dictionary<string, string>>();
		private readonly Dictionary<long, List<JsonObject>> m_vGifts = new Dictionary<long, List<JsonObject>>();
		private readonly Dictionary<long, List<JsonObject>> m_vEnergyRequests = new Dictionary<long, List<JsonObject>>();
		private readonly Dictionary<string, int> m_vOfferViews = new Dictionary<string, int>();
		private readonly Dictionary<long, List<string>> m_vLogs = new Dictionary<long, List<string>>();
		private long m_iLastChallengeId = 0;
		private long m_iLastGiftId = 0;
		private long m_iLastMessageId = 0;
		#endregion

		#region Properties
		public string BaseUrl { get { return "http://127.0.0.1:" + m_iPort; } }
		public string SettingsFolder { get { return m_sSettingsFolder; } }
		#endregion

		#region Life cycle
		/// <param name="iPort">Port on 127.0.0.1.</param>
		/// <param name="sSettingsFolder">Folder of the settings files; null finds 001_Solmevio/Resources/GameSettings.</param>
		public Server(int iPort = DEFAULT_PORT, string sSettingsFolder = null)
		{
			m_iPort = iPort;
			m_sSettingsFolder = Path.GetFullPath(string.IsNullOrEmpty(sSettingsFolder) ? FindSettingsFolder() : sSettingsFolder);
		}

		/// <summary>
		/// 001_Solmevio/Resources/GameSettings under the first folder holding 001_Solmevio, looking up from the current
		/// directory and then from the program's folder.
		/// </summary>
		public static string FindSettingsFolder()
		{
			string sRelative = Path.Combine("001_Solmevio", "Resources", "GameSettings");
			foreach (string sStart in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
			{
				for (DirectoryInfo pDir = new DirectoryInfo(sStart); pDir != null; pDir = pDir.Parent)
				{
					if (Directory.Exists(Path.Combine(pDir.FullName, "001_Solmevio")))
					{
						return Path.Combine(pDir.FullName, sRelative);
					}
				}
			}
			return Path.Combine(Directory.GetCurrentDirectory(), sRelative);
		}

		public void Start()
		{
			m_pListener = new HttpListener();
			m_pListener.Prefixes.Add("http://127.0.0.1:" + m_iPort + "/");
			m_pListener.Prefixes.Add("http://localhost:" + m_iPort + "/");
			m_pListener.Start();
			HttpListener pListener = m_pListener;
			Task.Run(async () =>
			{
				while (pListener.IsListening)
				{
					HttpListenerContext pContext;
					try
					{
						pContext = await pListener.GetContextAsync();
					}
					catch (Exception)
					{
						break;
					}
					_ = Task.Run(() => Handle(pContext));
				}
			});
		}

		public void Stop()
		{
			if (m_pListener != null)
			{
				m_pListener.Close();
				m_pListener = null;
			}
		}

		public void Dispose()
		{
			Stop();
		}
		#endregion

		#region HTTP
		private void Handle(HttpListenerContext pContext)
		{
			HttpListenerResponse pResponse = pContext.Response;
			try
			{
				string sPath = Uri.UnescapeDataString(pContext.Request.Url.AbsolutePath);
				string sLast = sPath.Substring(sPath.LastIndexOf('/') + 1);
				byte[] vBody;
				int iStatus = 200;
				string sType = "application/json; charset=utf-8";

				if (sPath.Contains("/RequestConfigPath/"))
				{
					string sFile = FindSettingsFile(Path.GetFileName(sLast));
					if (sFile != null)
					{
						vBody = SettingsFileBody(sFile);
						sType = sLast.EndsWith(".db") ? "application/octet-stream" : "text/plain; charset=utf-8";
					}
					else
					{
						iStatus = 404;
						vBody = Encoding.UTF8.GetBytes("ERROR_NO_DATA");
						sType = "text/plain";
					}
				}
				else if (sPath.StartsWith("/availableads/") || sPath.StartsWith("/images/"))
				{
					vBody = HouseAdsBody(sPath, ref iStatus, ref sType);
				}
				else if (sPath.StartsWith("/graph/"))
				{
					vBody = Encoding.UTF8.GetBytes(Graph(pContext.Request.HttpMethod, sPath.Substring(7), ReadParameters(pContext.Request)));
				}
				else if (sLast.StartsWith("server.list."))
				{
					vBody = Encoding.UTF8.GetBytes(new JsonArray(BaseUrl).ToJsonString(JSON_OPTIONS));
				}
				else
				{
					string sAct = sLast == string.Empty ? "#test" : sLast;
					NameValueCollection vParams = ReadParameters(pContext.Request);
					string sJson;
					lock (m_pLock)
					{
						sJson = Dispatch(sAct, vParams);
					}
					vBody = Encoding.UTF8.GetBytes(sJson);
				}

				pResponse.StatusCode = iStatus;
				pResponse.ContentType = sType;
				pResponse.ContentLength64 = vBody.Length;
				pResponse.OutputStream.Write(vBody, 0, vBody.Length);
			}
			catch (Exception pException)
			{
				Console.Error.WriteLine("GameServer: " + pException);
				try { pResponse.StatusCode = 500; } catch (Exception) { }
			}
			finally
			{
				try { pResponse.Close(); } catch (Exception) { }
			}
		}

		/// <summary>
		/// Query string plus the body: application/x-www-form-urlencoded or multipart/form-data (Unity's WWWForm).
		/// </summary>
		private static NameValueCollection ReadParameters(HttpListenerRequest pRequest)
		{
			NameValueCollection vParams = HttpUtility.ParseQueryString(pRequest.Url.Query);
			if (!pRequest.HasEntityBody)
			{
				return vParams;
			}
			string sBody;
			using (StreamReader pReader = new StreamReader(pRequest.InputStream, Encoding.UTF8))
			{
				sBody = pReader.ReadToEnd();
			}
			string sType = pRequest.ContentType ?? string.Empty;
			Match pBoundary = Regex.Match(sType, "boundary=\"?([^\";]+)\"?");
			if (sType.StartsWith("multipart/form-data") && pBoundary.Success)
			{
				foreach (string sPart in sBody.Split("--" + pBoundary.Groups[1].Value))
				{
					int iSplit = sPart.IndexOf("\r\n\r\n", StringComparison.Ordinal);
					Match pName = Regex.Match(iSplit < 0 ? string.Empty : sPart.Substring(0, iSplit), "name=\"([^\"]*)\"");
					if (pName.Success)
					{
						string sValue = sPart.Substring(iSplit + 4);
						vParams[pName.Groups[1].Value] = sValue.EndsWith("\r\n") ? sValue.Substring(0, sValue.Length - 2) : sValue;
					}
				}
			}
			else
			{
				NameValueCollection vForm = HttpUtility.ParseQueryString(sBody);
				foreach (string sKey in vForm.AllKeys)
				{
					vParams[sKey] = vForm[sKey];
				}
			}
			return vParams;
		}
		#endregion

		#region Settings files
		/// <summary>
		/// The stored file for a requested server name: the name itself, or the same name stored as .bytes
		/// (databases), .xml or .txt.
		/// </summary>
		private string FindSettingsFile(string sName)
		{
			string sBase = Path.GetFileNameWithoutExtension(sName);
			foreach (string sCandidate in new[] { sName, sBase + ".bytes", sBase + ".xml", sBase + ".txt" })
			{
				string sPath = Path.Combine(m_sSettingsFolder, sCandidate);
				if (sCandidate.Length > 0 && File.Exists(sPath))
				{
					return sPath;
				}
			}
			return null;
		}

		/// <summary>
		/// Every settings file with its change date (the stored file's write time), or "SKIP" when it is not stored,
		/// so the client keeps its cached or bundled copy. QuestionData is listed for EN and for every stored language.
		/// </summary>
		private JsonObject SettingsChangedDates()
		{
			List<string> vNames = new List<string>(SETTINGS_FILES) { "QuestionData_EN.db" };
			if (Directory.Exists(m_sSettingsFolder))
			{
				foreach (string sFile in Directory.GetFiles(m_sSettingsFolder, "QuestionData_*.bytes"))
				{
					string sName = Path.GetFileNameWithoutExtension(sFile) + ".db";
					if (!vNames.Contains(sName))
					{
						vNames.Add(sName);
					}
				}
			}
			JsonObject pResult = new JsonObject();
			foreach (string sName in vNames)
			{
				string sFile = FindSettingsFile(sName);
				pResult[sName] = sFile == null ? "SKIP" : File.GetLastWriteTimeUtc(sFile).ToString("yyyy-MM-dd HH:mm:ss");
			}
			return pResult;
		}
		#endregion

		#region Acts
		private string Dispatch(string sAct, NameValueCollection p)
		{
			long iPlayerId = ToLong(p["player_id"]);
			JsonNode pResult;
			switch (sAct)
			{
				case "#test": pResult = new JsonObject { ["fu"] = "0", ["um"] = "0" }; break;
				case "RequestSettingsChangedDates": pResult = SettingsChangedDates(); break;
				case "ProcessVerifyAccountSynchronization":
				case "ProcessVerifyPlayerSyncFacebook": pResult = FacebookAccount(p["player_json"], true) ?? LinkFacebook(VerifyAccount(p["player_json"])); break;
				case "RequestPlayerProgress": pResult = FacebookAccount(p["player_json"], false) ?? PlayerProgress(p["player_json"]); break;
				case "ProcessSavePlayerProgress": pResult = SavePlayerProgress(p["player_json"], p["progress_data_json"]); break;
				case "ProcessMissionRankUpdate": pResult = MissionRankUpdate(iPlayerId, ToLong(p["mission_id"]), (int)ToLong(p["score"])); break;
				case "RequestMissionRank": pResult = MissionRank(iPlayerId, ToLong(p["mission_id"])); break;
				case "ProcessMprankUpdate": pResult = MprankUpdate(iPlayerId, ToLong(p["score"]), p["replace"] == "1"); break;
				case "RequestGlobalRankWithOffset": pResult = GlobalRank(iPlayerId, p["only_friends"] == "1", ToLong(p["offset"]), ToLong(p["step"], 20)); break;
				case "RequestCountriesRank": pResult = CountriesRank(); break;
				case "RequestPlayerMedals": pResult = new JsonObject { ["Medals"] = Medals(m_vPlayerMedals, iPlayerId) }; break;
				case "RequestPlayerFriends": pResult = new JsonObject { ["list"] = Friends(iPlayerId, -1, -1) }; break;
				case "RequestWorldFriends": pResult = new JsonObject { ["list"] = Friends(iPlayerId, ToLong(p["world_id"]), -1) }; break;
				case "RequestMissionFriends": pResult = new JsonObject { ["list"] = Friends(iPlayerId, ToLong(p["world_id"]), ToLong(p["mission_id"], -1)) }; break;
				case "RequestPlayerData": pResult = PlayerData(p["id_list"]); break;
				case "ProcessFacebookFriends": pResult = FacebookFriends(iPlayerId, p["friends_json"]); break;
				case "RequestRandomOpponent": pResult = RandomOpponent(iPlayerId); break;
				case "ProcessPreChallengeVerification": pResult = PreChallengeVerification(iPlayerId, ToLong(p["opponent_id"])); break;
				case "RequestMPData": pResult = MPData(iPlayerId); break;
				case "ProcessNewChallenge": pResult = NewChallenge(iPlayerId, p["challenge_json"]); break;
				case "ProcessChallengeResults": pResult = ChallengeResults(iPlayerId, p["challenge_json"]); break;
				case "RequestGifts": pResult = Gifts(iPlayerId); break;
				case "ProcessConsumeGift": pResult = ConsumeGift(iPlayerId, ToLong(p["gift_id"])); break;
				case "ProcessSendEnergyMessage": pResult = SendEnergy(ToLong(p["sender_id"]), p["player_id"]); break;
				case "RequestEnergyMessages": pResult = EnergyMessages(iPlayerId); break;
				case "ProcessRequestEnergyMessage": pResult = RequestEnergy(ToLong(p["sender_id"]), p["player_id"]); break;
				case "ProcessOfferView": pResult = OfferView(iPlayerId, p["offer_id"]); break;
				case "ProcessCollectPlayerLog": pResult = CollectLog(iPlayerId, p["content"]); break;
				default: pResult = null; break;
			}
			JsonObject pEnvelope = new JsonObject
			{
				["passed"] = pResult == null ? 0 : 1,
				["time"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
				["result"] = pResult ?? "ACTION_NOT_COMPLETED"
			};
			return pEnvelope.ToJsonString(JSON_OPTIONS);
		}

		#region Accounts and progress
		/// <summary>
		/// Stores the sent player (adopting its id, unless that id belongs to another device) with synched=1. A known,
		/// already synched account is up to date, unless a season ended since its last start; otherwise the reply is
		/// mandatory, so the client takes the stored player.
		/// </summary>
		private JsonNode VerifyAccount(string sPlayerJson)
		{
			Dictionary<string, string> pSent = ParseRow(sPlayerJson);
			if (pSent == null)
			{
				return null;
			}
			bool bKnown, bSynched = Get(pSent, "synched") == "1";
			long iId = StorePlayer(pSent, true, out bKnown);
			bool bUptodate = !m_vSeasonUnsent.Remove(iId) && bKnown && bSynched;
			JsonObject pResult = AccountData(iId);
			pResult["existing"] = bKnown ? 1 : 0;
			pResult["uptodate"] = bUptodate;
			pResult["mandatory"] = !bUptodate;
			pResult["segment_extra_data"] = "{}";
			return pResult;
		}

		/// <summary>The stored account (registered from the sent player if unknown) with its progress.</summary>
		private JsonNode PlayerProgress(string sPlayerJson)
		{
			Dictionary<string, string> pSent = ParseRow(sPlayerJson);
			if (pSent == null)
			{
				return null;
			}
			bool bKnown;
			return AccountData(StorePlayer(pSent, false, out bKnown));
		}

		private JsonNode SavePlayerProgress(string sPlayerJson, string sProgressJson)
		{
			Dictionary<string, string> pSent = ParseRow(sPlayerJson);
			JsonArray vRows = ParseNode(sProgressJson) as JsonArray;
			if (pSent == null)
			{
				return null;
			}
			bool bKnown;
			long iId = StorePlayer(pSent, true, out bKnown);
			Dictionary<string, Dictionary<string, string>> vProgress = GetOrAdd(m_vProgress, iId);
			foreach (JsonNode pNode in vRows ?? new JsonArray())
			{
				Dictionary<string, string> pRow = ToRow(pNode as JsonObject);
				string sTable = Get(pRow, "tablename");
				if (sTable != null && PROGRESS_KEYS.ContainsKey(sTable))
				{
					pRow.Remove("tablename");
					pRow.Remove("id");
					pRow["changed"] = "0";
					vProgress[sTable + "/" + Get(pRow, PROGRESS_KEYS[sTable])] = pRow;
				}
			}
			return new JsonObject();
		}

		/// <summary>
		/// Stores a sent player row and returns its id: the sent id when free or when it is the same device's account
		/// (same uid or device_uid), else this device's account under another id, else a new id. A known account is
		/// overwritten only when bOverwrite.
		/// </summary>
		private long StorePlayer(Dictionary<string, string> pSent, bool bOverwrite, out bool bKnown)
		{
			long iId = ToLong(Get(pSent, "id"));
			Dictionary<string, string> pStored;
			bKnown = iId > 0 && m_vPlayers.TryGetValue(iId, out pStored) && IsSameOwner(pStored, pSent);
			if (!bKnown && iId > 0 && m_vPlayers.ContainsKey(iId))
			{
				// The id is another device's: this device may already have an account under another id.
				long iOwn = m_vPlayers.Where(p => !string.IsNullOrEmpty(Get(p.Value, "device_uid")) && IsSameOwner(p.Value, pSent)).Select(p => p.Key).FirstOrDefault();
				bKnown = iOwn > 0;
				iId = bKnown ? iOwn : iId;
			}
			if (bKnown && !bOverwrite)
			{
				return iId;
			}
			if (!bKnown && (iId <= 0 || m_vPlayers.ContainsKey(iId)))
			{
				iId = m_vPlayers.Keys.DefaultIfEmpty(0).Max() + 1;
			}
			KeepSeasonEnd(iId, pSent);
			pSent.Remove("Cyvoria");
			pSent["id"] = iId.ToString();
			pSent["synched"] = "1";
			if (string.IsNullOrEmpty(Get(pSent, "json")))
			{
				pSent["json"] = bKnown ? Get(m_vPlayers[iId], "json") ?? "{}" : "{}";
			}
			m_vPlayers[iId] = pSent;
			return iId;
		}

		private static bool IsSameOwner(Dictionary<string, string> pStored, Dictionary<string, string> pSent)
		{
			string sUid = Get(pStored, "uid"), sDevice = Get(pStored, "device_uid");
			if (string.IsNullOrEmpty(sUid) && string.IsNullOrEmpty(sDevice))
			{
				return true;
			}
			// A synched account loaded on another device through its Facebook user is the same account.
			return (!string.IsNullOrEmpty(sUid) && sUid == Get(pSent, "uid")) || (!string.IsNullOrEmpty(sDevice) && sDevice == Get(pSent, "device_uid"))
				|| (Get(pSent, "synched") == "1" && !string.IsNullOrEmpty(Get(pStored, "fb_id")) && Get(pStored, "fb_id") == Get(pSent, "fb_id"));
		}

		/// <summary>player, progress {missionsave, worldsave, inventorysave} and syncdata {friend_list, gift_list}.</summary>
		private JsonObject AccountData(long iId)
		{
			JsonObject pProgress = new JsonObject { ["missionsave"] = new JsonArray(), ["worldsave"] = new JsonArray(), ["inventorysave"] = new JsonArray() };
			Dictionary<string, Dictionary<string, string>> vProgress;
			if (m_vProgress.TryGetValue(iId, out vProgress))
			{
				foreach (KeyValuePair<string, Dictionary<string, string>> pEntry in vProgress)
				{
					string sTable = pEntry.Key.Substring(0, pEntry.Key.IndexOf('/'));
					JsonArray vList = pProgress[sTable == "inventory" ? "inventorysave" : sTable] as JsonArray;
					vList?.Add(ToJson(pEntry.Value));
				}
			}
			// Friend ids must be strings: the client reads them with foreach (string ...).
			JsonArray vFriends = new JsonArray();
			foreach (long iOther in m_vPlayers.Keys.Where(i => IsFriend(iId, i)))
			{
				vFriends.Add(iOther.ToString());
			}
			return new JsonObject
			{
				["player"] = ToJson(m_vPlayers[iId]),
				["progress"] = pProgress,
				["syncdata"] = new JsonObject { ["friend_list"] = vFriends, ["gift_list"] = Gifts(iId) }
			};
		}
		#endregion

		#region Ranking and friends
		private JsonNode MissionRankUpdate(long iPlayerId, long iMissionId, int iScore)
		{
			Dictionary<long, int> vScores = GetOrAdd(m_vMissionScores, iMissionId);
			int iOld;
			if (!vScores.TryGetValue(iPlayerId, out iOld) || iScore > iOld)
			{
				vScores[iPlayerId] = iScore;
			}
			return new JsonObject();
		}

		/// <summary>The other players' best scores for the mission, highest first (the client adds its own entry).</summary>
		private JsonNode MissionRank(long iPlayerId, long iMissionId)
		{
			JsonArray vList = new JsonArray();
			Dictionary<long, int> vScores;
			if (m_vMissionScores.TryGetValue(iMissionId, out vScores))
			{
				foreach (KeyValuePair<long, int> pScore in vScores.Where(s => s.Key != iPlayerId).OrderByDescending(s => s.Value))
				{
					vList.Add(new JsonObject
					{
						["player"] = PublicPlayer(pScore.Key),
						["score"] = pScore.Value,
						["id"] = vList.Count + 1,
						["player_id"] = pScore.Key,
						["mission_id"] = iMissionId
					});
				}
			}
			return new JsonObject { ["mission_id"] = iMissionId, ["list"] = vList };
		}

		private JsonNode MprankUpdate(long iPlayerId, long iScore, bool bReplace)
		{
			long iOld;
			m_vMpScores.TryGetValue(iPlayerId, out iOld);
			m_vMpScores[iPlayerId] = bReplace ? iScore : iOld + iScore;
			return new JsonObject();
		}

		private long MpScore(long iPlayerId)
		{
			long iScore;
			return m_vMpScores.TryGetValue(iPlayerId, out iScore) ? iScore : 0;
		}

		/// <summary>Every player (or the player and its friends) by multiplayer score, highest first; top-level array of players
		/// with score, coin and rank.</summary>
		private JsonNode GlobalRank(long iPlayerId, bool bOnlyFriends, long iOffset, long iStep)
		{
			List<long> vIds = m_vPlayers.Keys.Where(i => !bOnlyFriends || i == iPlayerId || IsFriend(iPlayerId, i)).OrderByDescending(MpScore).ThenBy(i => i).ToList();
			JsonArray vList = new JsonArray();
			for (int i = (int)Math.Max(0, iOffset); i < vIds.Count && i < iOffset + iStep; i++)
			{
				JsonObject pPlayer = PublicPlayer(vIds[i]);
				pPlayer["score"] = MpScore(vIds[i]);
				pPlayer["coin"] = Get(m_vPlayers[vIds[i]], "coins");
				pPlayer["rank"] = i + 1;
				vList.Add(pPlayer);
			}
			return vList;
		}

		/// <summary>The countries of CountriesConfig, ranked by the multiplayer scores of the players representing them.</summary>
		private JsonNode CountriesRank()
		{
			List<(long iId, string sLokaki, long iScore)> vCountries = new List<(long, string, long)>();
			string sFile = FindSettingsFile("CountriesConfig.xml");
			if (sFile != null)
			{
				foreach (XElement pCountry in XDocument.Load(sFile).Descendants("Country"))
				{
					long iId = ToLong((string)pCountry.Attribute("id"));
					long iScore = m_vPlayers.Where(p => ToLong(Get(p.Value, "rep_country_id")) == iId).Sum(p => MpScore(p.Key));
					vCountries.Add((iId, (string)pCountry.Attribute("lokaki") ?? "0", iScore));
				}
			}
			JsonArray vRanking = new JsonArray();
			foreach (var pCountry in vCountries.OrderByDescending(c => c.iScore))
			{
				vRanking.Add(new JsonObject
				{
					["id"] = pCountry.iId,
					["lokaki_id_name"] = ToLong(pCountry.sLokaki),
					["rank"] = vRanking.Count + 1,
					["medals"] = Medals(m_vCountryMedals, pCountry.iId)
				});
			}
			return new JsonObject { ["ranking"] = vRanking };
		}

		/// <summary>The player's friends, optionally only those at a world (and mission, when above 0).</summary>
		private JsonArray Friends(long iPlayerId, long iWorldId, long iMissionId)
		{
			JsonArray vList = new JsonArray();
			foreach (KeyValuePair<long, Dictionary<string, string>> pPlayer in m_vPlayers)
			{
				if (IsFriend(iPlayerId, pPlayer.Key)
					&& (iWorldId < 0 || ToLong(Get(pPlayer.Value, "current_world")) == iWorldId)
					&& (iMissionId <= 0 || ToLong(Get(pPlayer.Value, "current_mission")) == iMissionId))
				{
					vList.Add(PublicPlayer(pPlayer.Key));
				}
			}
			return vList;
		}

		private JsonNode PlayerData(string sIdList)
		{
			JsonArray vList = new JsonArray();
			foreach (JsonNode pId in ParseNode(sIdList) as JsonArray ?? new JsonArray())
			{
				long iId = ToLong(pId?.ToString());
				if (m_vPlayers.ContainsKey(iId))
				{
					vList.Add(PublicPlayer(iId));
				}
			}
			return vList;
		}

		/// <summary>Keeps the player's Facebook friends (their fbid); answers the number of its friends among the players.</summary>
		private JsonNode FacebookFriends(long iPlayerId, string sFriendsJson)
		{
			HashSet<string> vFbIds = new HashSet<string>();
			foreach (JsonNode pFriend in ParseNode(sFriendsJson) as JsonArray ?? new JsonArray())
			{
				string sFbId = pFriend?["fbid"]?.ToString();
				if (!string.IsNullOrEmpty(sFbId))
				{
					vFbIds.Add(sFbId);
				}
			}
			m_vFacebookFriends[iPlayerId] = vFbIds;
			return m_vPlayers.Keys.Count(i => IsFriend(iPlayerId, i));
		}
		#endregion

		#region Challenges
		private JsonNode RandomOpponent(long iPlayerId)
		{
			List<long> vOthers = m_vPlayers.Keys.Where(i => i != iPlayerId).ToList();
			if (vOthers.Count == 0)
			{
				return null;
			}
			return new JsonObject { ["player_data"] = PublicPlayer(vOthers[m_pRandom.Next(vOthers.Count)]) };
		}

		/// <summary>Passes when the opponent is another known player with no running challenge against this one.</summary>
		private JsonNode PreChallengeVerification(long iPlayerId, long iOpponentId)
		{
			bool bRunning = LatestChallenges(iPlayerId).Any(c => ToLong(Get(c, "player1_id")) == iOpponentId || ToLong(Get(c, "player2_id")) == iOpponentId);
			return iOpponentId != iPlayerId && m_vPlayers.ContainsKey(iOpponentId) && !bRunning ? new JsonObject() : null;
		}

		/// <summary>The last challenge of each thread the player is in.</summary>
		private IEnumerable<Dictionary<string, string>> LatestChallenges(long iPlayerId)
		{
			return m_vChallenges.Values.Where(c => ToLong(Get(c, "next_challenge")) <= 0
				&& (ToLong(Get(c, "player1_id")) == iPlayerId || ToLong(Get(c, "player2_id")) == iPlayerId));
		}

		/// <summary>notifications (challenges waiting for this player) and challenges.</summary>
		private JsonObject MPData(long iPlayerId)
		{
			JsonArray vList = new JsonArray();
			int iNotifications = 0;
			foreach (Dictionary<string, string> pChallenge in LatestChallenges(iPlayerId).OrderBy(c => ToLong(Get(c, "id"))))
			{
				string sStage = Get(pChallenge, "stage");
				long iTurn = sStage == "SETUP_REMATCH" ? ToLong(Get(pChallenge, "player1_id"))
					: sStage == "FIRST_MATCH" || sStage == "REMATCH" ? ToLong(Get(pChallenge, "player2_id")) : 0;
				iNotifications += iTurn == iPlayerId ? 1 : 0;
				vList.Add(ChallengeFor(pChallenge, iPlayerId));
			}
			return new JsonObject { ["notifications"] = iNotifications, ["challenges"] = vList };
		}

		/// <summary>The challenge with opponent_data (the other player) and last_challenge_data (the previous match).</summary>
		private JsonObject ChallengeFor(Dictionary<string, string> pChallenge, long iPlayerId)
		{
			JsonObject pResult = ToJson(pChallenge);
			long iPlayer1 = ToLong(Get(pChallenge, "player1_id"));
			long iOther = iPlayer1 == iPlayerId ? ToLong(Get(pChallenge, "player2_id")) : iPlayer1;
			pResult["opponent_data"] = PublicPlayer(iOther);
			Dictionary<string, string> pLast;
			if (m_vChallenges.TryGetValue(ToLong(Get(pChallenge, "last_challenge")), out pLast))
			{
				pResult["last_challenge_data"] = ToJson(pLast);
			}
			return pResult;
		}

		/// <summary>
		/// Stores a sent challenge: a new one (id 0 or unknown) gets an id and starts a thread; a known one is updated,
		/// keeping the server's id, thread and links.
		/// </summary>
		private Dictionary<string, string> StoreChallenge(string sChallengeJson)
		{
			Dictionary<string, string> pSent = ParseRow(sChallengeJson);
			if (pSent == null)
			{
				return null;
			}
			long iId = ToLong(Get(pSent, "id"));
			Dictionary<string, string> pStored;
			if (iId > 0 && m_vChallenges.TryGetValue(iId, out pStored))
			{
				foreach (string sKey in new[] { "thread_id", "last_challenge", "next_challenge", "date" })
				{
					pSent[sKey] = Get(pStored, sKey);
				}
			}
			else
			{
				iId = ++m_iLastChallengeId;
				pSent["thread_id"] = iId.ToString();
				pSent["last_challenge"] = "0";
				pSent["next_challenge"] = "0";
				pSent["date"] = DateTime.UtcNow.Ticks.ToString();
			}
			pSent["id"] = iId.ToString();
			// questions_json null or empty throws on the client.
			if (string.IsNullOrEmpty(Get(pSent, "questions_json")))
			{
				pSent["questions_json"] = "[]";
			}
			m_vChallenges[iId] = pSent;
			return pSent;
		}

		private JsonNode NewChallenge(long iPlayerId, string sChallengeJson)
		{
			return StoreChallenge(sChallengeJson) == null ? null : MPData(iPlayerId);
		}

		/// <summary>
		/// Stores the finished match and opens the follow-up match of the thread (SETUP_REMATCH, the sender as player1,
		/// who picks the next theme), returned as new_challenge.
		/// </summary>
		private JsonNode ChallengeResults(long iPlayerId, string sChallengeJson)
		{
			Dictionary<string, string> pDone = StoreChallenge(sChallengeJson);
			if (pDone == null)
			{
				return null;
			}
			Dictionary<string, string> pNext;
			if (!m_vChallenges.TryGetValue(ToLong(Get(pDone, "next_challenge")), out pNext))
			{
				long iPlayer1 = ToLong(Get(pDone, "player1_id"));
				long iId = ++m_iLastChallengeId;
				pNext = new Dictionary<string, string>
				{
					["id"] = iId.ToString(), ["theme_id"] = Get(pDone, "theme_id"), ["date"] = DateTime.UtcNow.Ticks.ToString(),
					["expiration"] = string.Empty, ["player1_id"] = iPlayerId.ToString(),
					["player2_id"] = (iPlayer1 == iPlayerId ? ToLong(Get(pDone, "player2_id")) : iPlayer1).ToString(),
					["player1_answers_json"] = string.Empty, ["player2_answers_json"] = string.Empty,
					["thread_id"] = Get(pDone, "thread_id"), ["questions_json"] = "[]", ["winner_id"] = "-1", ["stage"] = "SETUP_REMATCH",
					["scores_json"] = string.Empty, ["last_challenge"] = Get(pDone, "id"), ["next_challenge"] = "0",
					["scoreboard_json"] = Get(pDone, "scoreboard_json") ?? "{}"
				};
				m_vChallenges[iId] = pNext;
				pDone["next_challenge"] = iId.ToString();
			}
			JsonObject pResult = MPData(iPlayerId);
			pResult["new_challenge"] = ChallengeFor(pNext, iPlayerId);
			return pResult;
		}
		#endregion

		#region Gifts, offers, logs
		/// <summary>Top-level array of the player's gifts not consumed yet.</summary>
		private JsonNode Gifts(long iPlayerId)
		{
			JsonArray vList = new JsonArray();
			foreach (JsonObject pGift in GetOrAdd(m_vGifts, iPlayerId))
			{
				vList.Add(pGift.DeepClone());
			}
			return vList;
		}

		private JsonNode ConsumeGift(long iPlayerId, long iGiftId)
		{
			GetOrAdd(m_vGifts, iPlayerId).RemoveAll(g => (long)g["id"] == iGiftId);
			return new JsonObject();
		}

		/// <summary>One energy gift from the sender to each listed player id (comma separated).</summary>
		private JsonNode SendEnergy(long iSenderId, string sPlayerIds)
		{
			foreach (string sId in (sPlayerIds ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries))
			{
				JsonObject pGift = new JsonObject
				{
					["id"] = ++m_iLastGiftId, ["item_type"] = "Energy", ["item_name"] = "Energy", ["quantity"] = 1, ["silent"] = 0,
					["sender_id"] = iSenderId
				};
				if (m_vPlayers.ContainsKey(iSenderId))
				{
					pGift["sender"] = PublicPlayer(iSenderId);
				}
				GetOrAdd(m_vGifts, ToLong(sId.Trim())).Add(pGift);
			}
			return new JsonObject();
		}

		/// <summary>Top-level array of energy messages to the player: the energy asked of it (AskFor) and its energy gifts (Sent).</summary>
		private JsonNode EnergyMessages(long iPlayerId)
		{
			JsonArray vList = new JsonArray();
			foreach (JsonObject pAsk in GetOrAdd(m_vEnergyRequests, iPlayerId))
			{
				vList.Add(pAsk.DeepClone());
			}
			foreach (JsonObject pGift in GetOrAdd(m_vGifts, iPlayerId).Where(g => (string)g["item_type"] == "Energy"))
			{
				vList.Add(EnergyMessage((long)pGift["id"], (long)pGift["sender_id"], iPlayerId, "Sent"));
			}
			return vList;
		}

		/// <summary>Asks each listed player id (comma separated) for energy on the sender's behalf.</summary>
		private JsonNode RequestEnergy(long iSenderId, string sPlayerIds)
		{
			foreach (string sId in (sPlayerIds ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries))
			{
				GetOrAdd(m_vEnergyRequests, ToLong(sId.Trim())).Add(EnergyMessage(++m_iLastMessageId, iSenderId, ToLong(sId.Trim()), "AskFor"));
			}
			return new JsonObject();
		}

		/// <summary>An energy message in the shape of a Facebook app request, with the sending player.</summary>
		private JsonObject EnergyMessage(long iId, long iSenderId, long iPlayerId, string sType)
		{
			return new JsonObject
			{
				["id"] = iId, ["from"] = new JsonObject { ["id"] = iSenderId }, ["to"] = new JsonObject { ["id"] = iPlayerId },
				["data"] = new JsonObject { ["type"] = sType }, ["created_time"] = DateTime.UtcNow.ToString("s"), ["sender"] = PublicPlayer(iSenderId)
			};
		}

		private JsonNode OfferView(long iPlayerId, string sOfferId)
		{
			string sKey = iPlayerId + "/" + sOfferId;
			int iCount;
			m_vOfferViews.TryGetValue(sKey, out iCount);
			m_vOfferViews[sKey] = iCount + 1;
			return new JsonObject();
		}

		private JsonNode CollectLog(long iPlayerId, string sContent)
		{
			GetOrAdd(m_vLogs, iPlayerId).Add(sContent ?? string.Empty);
			return new JsonObject();
		}
		#endregion
		#endregion

		#region Helpers
		/// <summary>
		/// A stored player as shown to other clients: the strings the owner sent, without its device ids (a client that
		/// caches it must not take it for its own account).
		/// </summary>
		private JsonObject PublicPlayer(long iId)
		{
			Dictionary<string, string> pPlayer;
			if (!m_vPlayers.TryGetValue(iId, out pPlayer))
			{
				return new JsonObject { ["id"] = iId.ToString() };
			}
			JsonObject pResult = ToJson(pPlayer);
			pResult.Remove("uid");
			pResult.Remove("device_uid");
			return pResult;
		}

		private static JsonNode ParseNode(string sJson)
		{
			try
			{
				return string.IsNullOrEmpty(sJson) ? null : JsonNode.Parse(sJson);
			}
			catch (Exception)
			{
				return null;
			}
		}

		private static Dictionary<string, string> ParseRow(string sJson)
		{
			JsonObject pObject = ParseNode(sJson) as JsonObject;
			return pObject == null ? null : ToRow(pObject);
		}

		/// <summary>A flat JSON object as strings: strings as they are, other values as their JSON text, null as null.</summary>
		private static Dictionary<string, string> ToRow(JsonObject pObject)
		{
			Dictionary<string, string> pRow = new Dictionary<string, string>();
			foreach (KeyValuePair<string, JsonNode> pEntry in pObject ?? new JsonObject())
			{
				pRow[pEntry.Key] = pEntry.Value == null ? null
					: pEntry.Value.GetValueKind() == JsonValueKind.String ? pEntry.Value.GetValue<string>()
					: pEntry.Value.ToJsonString(JSON_OPTIONS);
			}
			return pRow;
		}

		private static JsonObject ToJson(Dictionary<string, string> pRow)
		{
			JsonObject pObject = new JsonObject();
			foreach (KeyValuePair<string, string> pEntry in pRow)
			{
				pObject[pEntry.Key] = pEntry.Value;
			}
			return pObject;
		}

		private static string Get(Dictionary<string, string> pRow, string sKey)
		{
			string sValue;
			return pRow != null && pRow.TryGetValue(sKey, out sValue) ? sValue : null;
		}

		private static long ToLong(string sValue, long iDefault = 0)
		{
			long iValue;
			return long.TryParse(sValue, out iValue) ? iValue : iDefault;
		}

		private static T GetOrAdd<T>(Dictionary<long, T> vMap, long iKey) where T : new()
		{
			T pValue;
			if (!vMap.TryGetValue(iKey, out pValue))
			{
				pValue = new T();
				vMap[iKey] = pValue;
			}
			return pValue;
		}
		#endregion
	}
}
