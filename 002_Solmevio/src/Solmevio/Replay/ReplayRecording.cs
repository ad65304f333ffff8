/*
 * Turns a recording into JSON and back. ToJson builds Hashtables and ArrayLists from the fields
 * and encodes them with MiniJSON, and ToCompressedJson compresses that text. FromJson first undoes
 * any compression, then replaces the seeds table and both lists with what it decoded. It casts the
 * decoded values without checks, so a missing or mistyped key can throw partway through, leaving
 * some fields already overwritten.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Solmevio.JSON;
using Solmevio.Utils;

namespace Solmevio.Replay
{
	/// <summary>
	/// A recording: its actions, static data and random seeds, and its end time (-1 while it is
	/// still recording). As JSON: {"version","full","end","seeds":{},"actions":[{"type","time",
	/// "data":[]}],"static":[{"name","data":[]}]}. Numbers read back from JSON are long or double.
	/// </summary>
	public class ReplayRecording
	{
		#region Fields
		public string m_sReplaySystemVersion;
		public bool m_bIsFullRecording;
		public float m_fEndTime;
		public Hashtable m_dSeedsDictionary = new Hashtable();
		public List<ReplayBattleAction> m_lActions = new List<ReplayBattleAction>();
		public List<ReplayStaticData> m_lStaticDataList = new List<ReplayStaticData>();
		#endregion

		#region Methods
		public string ToJson()
		{
			ArrayList vActions = new ArrayList();
			foreach (ReplayBattleAction pAction in m_lActions)
			{
				vActions.Add(new Hashtable { { "type", pAction.m_eType }, { "time", pAction.m_iOccurredTime }, { "data", pAction.m_lData } });
			}
			ArrayList vStatic = new ArrayList();
			foreach (ReplayStaticData pData in m_lStaticDataList)
			{
				vStatic.Add(new Hashtable { { "name", pData.m_sName }, { "data", pData.m_lData } });
			}
			return MiniJSON.JsonEncode(new Hashtable
			{
				{ "version", m_sReplaySystemVersion },
				{ "full", m_bIsFullRecording },
				{ "end", m_fEndTime },
				{ "seeds", m_dSeedsDictionary },
				{ "actions", vActions },
				{ "static", vStatic }
			});
		}

		/// <summary>
		/// ToJson, compressed (StringCompressionUtility).
		/// </summary>
		public string ToCompressedJson()
		{
			return new StringCompressionUtility().Compress(ToJson());
		}

		/// <summary>
		/// Reads the recording from sJson, plain or compressed.
		/// </summary>
		public void FromJson(string sJson)
		{
			StringCompressionUtility pCompression = new StringCompressionUtility();
			if (pCompression.IsCompressed(sJson))
			{
				sJson = pCompression.UnCompress(sJson);
			}
			Hashtable pRoot = (Hashtable)MiniJSON.JsonDecode(sJson);
			m_sReplaySystemVersion = (string)pRoot["version"];
			// Unboxing to bool is used here, so a recording without a "full" key throws instead of
			// reading as false.
			m_bIsFullRecording = (bool)pRoot["full"];
			// Convert.ToSingle turns the long or double that MiniJSON reads back into a float: an
			// end written as -1 comes back as the long -1 and becomes -1f again.
			m_fEndTime = Convert.ToSingle(pRoot["end"]);
			m_dSeedsDictionary = (Hashtable)pRoot["seeds"];
			m_lActions = new List<ReplayBattleAction>();
			foreach (Hashtable pAction in (ArrayList)pRoot["actions"])
			{
				m_lActions.Add(new ReplayBattleAction
				{
					m_eType = (string)pAction["type"],
					m_iOccurredTime = Convert.ToSingle(pAction["time"]),
					m_lData = ToList(pAction["data"])
				});
			}
			m_lStaticDataList = new List<ReplayStaticData>();
			foreach (Hashtable pData in (ArrayList)pRoot["static"])
			{
				m_lStaticDataList.Add(new ReplayStaticData { m_sName = (string)pData["name"], m_lData = ToList(pData["data"]) });
			}
		}

		private static List<object> ToList(object pArray)
		{
			// A missing or null data array stays null rather than becoming an empty list;
			// otherwise the ArrayList's elements are copied into a new List<object>.
			return pArray == null ? null : new List<object>(((ArrayList)pArray).ToArray());
		}
		#endregion
	}
}
