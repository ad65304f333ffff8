/*
 * Holds one country's id, Lokaki name id, rank and gold, silver and bronze medal counts, plus a
 * flag. These are read from and written to a JSON object. FromJsonObject overwrites only the keys
 * present in the data and leaves every other field at its previous or default value.
 * ToJsonHashtable writes id, name id, rank and medals back, but not Flag.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

using Solmevio.JSON;
using Solmevio.Localization;
using Solmevio.Utils;
using Solmevio.Utils.Extensions;

/// <summary>
/// The debugger shows the DebuggerDisplay property below.
/// </summary>
[DebuggerDisplay("{DebuggerDisplay}")]
public class CountryData : JsonObjectData
{
	public const string MEDAL_KEY_GOLD = "gold";
	public const string MEDAL_KEY_SILVER = "silver";
	public const string MEDAL_KEY_BRONZE = "bronze";

	public const string JSON_KEY_ID = "id";
	public const string JSON_KEY_LOKAKI_ID = "lokaki_id_name";
	public const string JSON_KEY_MEDALS = "medals";
	public const string JSON_KEY_RANK = "rank";

	public CountryData()
	{
		// -1 means not loaded. The three medal keys start at 0, so ToString and the indexer writes
		// always find them.
		Id = -1;
		NameLokakiId = -1;

		Medals = new Dictionary<string, int>();
		Medals.Add(MEDAL_KEY_GOLD, 0);
		Medals.Add(MEDAL_KEY_SILVER, 0);
		Medals.Add(MEDAL_KEY_BRONZE, 0);
		
		Rank = -1;
	}
	
	public int Id { get; set; }
	public int NameLokakiId { get; set; }
	public Dictionary<string, int> Medals { get; set; }
	public int Rank { get; set; }
	
	/// <summary>
	/// Not part of the JSON here; CountryMetaData.ToCountryData fills it.
	/// </summary>
	public string Flag { get; set; }
	
	public override void FromJsonObject(JsonObjectHelper pData)
	{
		// The base class reads its part first.
		base.FromJsonObject(pData);

		if (pData.ContainsKey(JSON_KEY_ID))
		{
			Id = pData.GetInt(JSON_KEY_ID, -1);
		}
		
		if (pData.ContainsKey(JSON_KEY_LOKAKI_ID))
		{
			NameLokakiId = pData.GetInt(JSON_KEY_LOKAKI_ID, -1);
		}
		
		if (pData.ContainsKey(JSON_KEY_RANK))
		{
			Rank = pData.GetInt(JSON_KEY_RANK, -1);
		}

		if (pData.ContainsKey(JSON_KEY_MEDALS))
		{
			// Medals come as a nested object. A missing medal key keeps its previous count, and a
			// present one is read with -1 as GetInt's fallback.
			JsonObjectHelper pMedalData = new JsonObjectHelper(pData.GetHastable(JSON_KEY_MEDALS));

			if (pMedalData.ContainsKey(MEDAL_KEY_GOLD))
			{
				Medals[MEDAL_KEY_GOLD] = pMedalData.GetInt(MEDAL_KEY_GOLD, -1);
			}

			if (pMedalData.ContainsKey(MEDAL_KEY_SILVER))
			{
				Medals[MEDAL_KEY_SILVER] = pMedalData.GetInt(MEDAL_KEY_SILVER, -1);
			}

			if (pMedalData.ContainsKey(MEDAL_KEY_BRONZE))
			{
				Medals[MEDAL_KEY_BRONZE] = pMedalData.GetInt(MEDAL_KEY_BRONZE, -1);
			}
		}
	}
	
	public override Hashtable ToJsonHashtable()
	{
		Hashtable hData = new Hashtable();

		hData.Add(JSON_KEY_ID, Id);
		hData.Add(JSON_KEY_LOKAKI_ID, NameLokakiId);
		hData.Add(JSON_KEY_RANK, Rank);
		hData.Add(JSON_KEY_MEDALS, Medals.ToHashtable());

		return hData;
	}

	public override string ToString()
	{
		string sData = string.Empty;
		
		sData += "ID [" + Id + "] ";
		sData += "Rank [" + Rank + "] ";
		sData += "Gold Medals [" + Medals[MEDAL_KEY_GOLD] + "]";
		sData += "Silver Medals [" + Medals[MEDAL_KEY_SILVER] + "]";
		sData += "Bronze Medals [" + Medals[MEDAL_KEY_BRONZE] + "]";
		
		return sData;
	}
	
	
	public string DebuggerDisplay
	{
		get
		{
			// Resolves the localized name through Lokaki.GetText.
			return string.Format("id = {0}, name = \"{1}\"", this.Id, Lokaki.GetText(this.NameLokakiId));
		}
	}
}
