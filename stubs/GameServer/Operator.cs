// Stand-in for the game server's operator (part of GameServer.Server): the commands typed on the standalone server's
// console. "gift" leaves a gift for a player (RequestGifts and the sync's gift_list hand it out until the client consumes
// it); "season" ends the season: every player and every country is placed by the season's multiplayer ranking scores,
// the first three of each get a gold, silver or bronze medal, each player gets its placement and a season reward, and
// the scores start again from zero.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public partial class Server
	{
		#region Constants
		/// <summary>The season_reward ({"coin":n,"power_up":n}) of placements 1, 2 and 3, and of every later one.</summary>
		private static readonly string[] SEASON_REWARDS =
		{
			"{\"coin\":1000,\"power_up\":3}", "{\"coin\":500,\"power_up\":2}", "{\"coin\":250,\"power_up\":1}", "{\"coin\":100}"
		};

		private static readonly string[] MEDALS = { "gold", "silver", "bronze" };

		public const string OPERATOR_HELP = "commands: gift <player id> <item type> <item> <amount> | season";
		#endregion

		#region Fields
		private readonly Dictionary<long, int[]> m_vPlayerMedals = new Dictionary<long, int[]>();
		private readonly Dictionary<long, int[]> m_vCountryMedals = new Dictionary<long, int[]>();
		/// <summary>Players whose season end their device has not fetched yet.</summary>
		private readonly HashSet<long> m_vSeasonUnsent = new HashSet<long>();
		private int m_iSeason = 1;
		#endregion

		#region Commands
		/// <summary>Runs one typed operator command and returns what it did.</summary>
		public string Operate(string sLine)
		{
			string[] vWords = (sLine ?? string.Empty).Split(' ', StringSplitOptions.RemoveEmptyEntries);
			int iAmount;
			if (vWords.Length == 5 && vWords[0] == "gift" && int.TryParse(vWords[4], out iAmount))
			{
				return Gift(ToLong(vWords[1]), vWords[2], vWords[3], iAmount);
			}
			if (vWords.Length == 1 && vWords[0] == "season")
			{
				return EndSeason();
			}
			return OPERATOR_HELP;
		}

		/// <summary>Leaves a gift (not silent, from nobody) for a known player.</summary>
		public string Gift(long iPlayerId, string sItemType, string sItem, int iAmount)
		{
			lock (m_pLock)
			{
				if (!m_vPlayers.ContainsKey(iPlayerId))
				{
					return "no player " + iPlayerId;
				}
				GetOrAdd(m_vGifts, iPlayerId).Add(new JsonObject
				{
					["id"] = ++m_iLastGiftId, ["item_type"] = sItemType, ["item_name"] = sItem, ["quantity"] = iAmount, ["silent"] = 0,
					["sender_id"] = 0
				});
				return "gift " + m_iLastGiftId + " for player " + iPlayerId + ": " + iAmount + " " + sItem;
			}
		}

		/// <summary>
		/// Ends the season: places the players as RequestGlobalRankWithOffset and the countries as RequestCountriesRank
		/// list them, gives the medals, sets each player's last_season_placement and season_reward, and starts a new season.
		/// </summary>
		public string EndSeason()
		{
			lock (m_pLock)
			{
				List<long> vPlayers = m_vPlayers.Keys.OrderByDescending(MpScore).ThenBy(i => i).ToList();
				for (int i = 0; i < vPlayers.Count; i++)
				{
					m_vPlayers[vPlayers[i]]["last_season_placement"] = (i + 1).ToString();
					m_vPlayers[vPlayers[i]]["season_reward"] = SEASON_REWARDS[Math.Min(i, SEASON_REWARDS.Length - 1)];
					m_vSeasonUnsent.Add(vPlayers[i]);
					AddMedal(m_vPlayerMedals, vPlayers[i], i);
				}
				foreach (JsonNode pCountry in (JsonArray)CountriesRank()["ranking"])
				{
					AddMedal(m_vCountryMedals, (long)pCountry["id"], (int)pCountry["rank"] - 1);
				}
				m_vMpScores.Clear();
				return "season " + m_iSeason++ + " ended: " + vPlayers.Count + " players placed";
			}
		}
		#endregion

		#region Helpers
		private static void AddMedal(Dictionary<long, int[]> vMedals, long iId, int iPlace)
		{
			if (iPlace < MEDALS.Length)
			{
				if (!vMedals.ContainsKey(iId))
				{
					vMedals[iId] = new int[MEDALS.Length];
				}
				vMedals[iId][iPlace]++;
			}
		}

		/// <summary>The medals of a player or a country from the seasons ended so far.</summary>
		private static JsonObject Medals(Dictionary<long, int[]> vMedals, long iId)
		{
			int[] vCount;
			vMedals.TryGetValue(iId, out vCount);
			JsonObject pMedals = new JsonObject();
			for (int i = 0; i < MEDALS.Length; i++)
			{
				pMedals[MEDALS[i]] = vCount == null ? 0 : vCount[i];
			}
			return pMedals;
		}

		/// <summary>Until its device fetched the season end, a player sent by it keeps the server's placement and reward.</summary>
		private void KeepSeasonEnd(long iId, Dictionary<string, string> pSent)
		{
			if (m_vSeasonUnsent.Contains(iId))
			{
				pSent["last_season_placement"] = Get(m_vPlayers[iId], "last_season_placement");
				pSent["season_reward"] = Get(m_vPlayers[iId], "season_reward");
			}
		}
		#endregion
	}
}
