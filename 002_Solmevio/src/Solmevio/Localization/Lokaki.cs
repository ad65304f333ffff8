using System;
using System.Collections.Generic;
using System.Reflection;
using Solmevio.Text;
using UnityEngine;

namespace Solmevio.Localization
{
	/// <summary>
	/// The game's texts in every language, by int id or by string key. They come from the Lokakit
	/// text given to SetLanguageDatabase or, until one is given, from the built-in
	/// Resources/GameSettings/Lokakit: a tab-separated table (TextTable) whose header is
	/// <c>ID, KEY, EN[, other languages]</c>, each language column named by its LANGUAGES member.
	/// A text missing in the language in use falls back to EN; missing in both, it reads as its
	/// key (or id), never throws.
	/// </summary>
	public static class Lokaki
	{
		#region Types
		/// <summary>
		/// The languages. The names reach data (the Lokakit header, QuestionData_&lt;name&gt;, the
		/// Language pref), so EN comes first: its aliases en and ENGLISH print as EN.
		/// </summary>
		public enum LANGUAGES
		{
			[LokakiID(931)] EN = 0,
			en = EN,
			ENGLISH = EN,
			[LokakiID(932)] PT,
			ES,
			FR,
			DE,
			IT,
			RU,
			ZH,
			JA,
			KO
		}
		#endregion

		#region Fields
		private const string RESOURCES_FILE = "GameSettings/Lokakit";

		private const LANGUAGES DEFAULT_LANGUAGE = LANGUAGES.EN;

		private static bool m_bLoaded;

		private static LANGUAGES m_eCurrentLanguage = DEFAULT_LANGUAGE;

		/// <summary>
		/// The column of each language in a row.
		/// </summary>
		private static Dictionary<LANGUAGES, int> m_vColumns = new Dictionary<LANGUAGES, int>();

		private static Dictionary<int, string[]> m_vById = new Dictionary<int, string[]>();

		private static Dictionary<string, string[]> m_vByKey = new Dictionary<string, string[]>();

		/// <summary>
		/// The texts on screen to re-localize.
		/// </summary>
		private static List<ILokakiText> m_vTexts = new List<ILokakiText>();
		#endregion

		#region Database
		/// <summary>
		/// Replaces all texts with those of the Lokakit text sText; bUpdateTexts re-localizes the
		/// registered texts.
		/// </summary>
		public static void SetLanguageDatabase(string sText, bool bUpdateTexts = true)
		{
			m_bLoaded = true;
			m_vColumns.Clear();
			m_vById.Clear();
			m_vByKey.Clear();

			List<string[]> vRows = TextTable.Parse(sText);
			if (vRows.Count > 0)
			{
				string[] vHeader = vRows[0];
				for (int i = 2; i < vHeader.Length; i++)
				{
					LANGUAGES eLanguage;
					if (Enum.TryParse(vHeader[i], out eLanguage) && !m_vColumns.ContainsKey(eLanguage))
					{
						m_vColumns[eLanguage] = i;
					}
				}
			}
			for (int i = 1; i < vRows.Count; i++)
			{
				string[] vRow = vRows[i];
				int iId;
				if (int.TryParse(vRow[0], out iId))
				{
					m_vById[iId] = vRow;
				}
				if (vRow.Length > 1 && vRow[1].Length > 0)
				{
					m_vByKey[vRow[1]] = vRow;
				}
			}

			if (bUpdateTexts)
			{
				UpdateTexts();
			}
		}

		/// <summary>
		/// Loads the built-in texts if no database was given yet.
		/// </summary>
		private static void Load()
		{
			if (!m_bLoaded)
			{
				TextAsset pAsset = Resources.Load(RESOURCES_FILE, typeof(TextAsset)) as TextAsset;
				SetLanguageDatabase(pAsset != null ? pAsset.text : null, false);
			}
		}
		#endregion

		#region Texts
		/// <summary>
		/// The text of iId; the id itself when there is none.
		/// </summary>
		public static string GetText(int iId)
		{
			Load();
			string[] vRow;
			return m_vById.TryGetValue(iId, out vRow) ? GetText(vRow, iId.ToString()) : iId.ToString();
		}

		/// <summary>
		/// The text of sKey; the key itself when there is none.
		/// </summary>
		public static string GetText(string sKey)
		{
			if (sKey == null)
			{
				return string.Empty;
			}
			Load();
			string[] vRow;
			return m_vByKey.TryGetValue(sKey, out vRow) ? GetText(vRow, sKey) : sKey;
		}

		/// <summary>
		/// The text of an enum member: of its LokakiID if it has one, else of its name as a key.
		/// </summary>
		public static string GetEnumLokakiText(Enum eValue)
		{
			FieldInfo pField = eValue.GetType().GetField(eValue.ToString());
			LokakiID pId = pField != null ? pField.GetCustomAttribute<LokakiID>() : null;
			if (pId != null)
			{
				return GetText(pId.m_iId);
			}
			return GetText(eValue.ToString());
		}

		private static string GetText(string[] vRow, string sMissing)
		{
			int iColumn;
			if (m_vColumns.TryGetValue(GetUsingLanguage(), out iColumn) && iColumn < vRow.Length && vRow[iColumn].Length > 0)
			{
				return vRow[iColumn];
			}
			if (m_vColumns.TryGetValue(DEFAULT_LANGUAGE, out iColumn) && iColumn < vRow.Length && vRow[iColumn].Length > 0)
			{
				return vRow[iColumn];
			}
			return sMissing;
		}

		public static void AddText(ILokakiText pText)
		{
			if (!m_vTexts.Contains(pText))
			{
				m_vTexts.Add(pText);
			}
		}

		public static void RemoveText(ILokakiText pText)
		{
			m_vTexts.Remove(pText);
		}

		private static void UpdateTexts()
		{
			foreach (ILokakiText pText in m_vTexts.ToArray())
			{
				pText.UpdateText();
			}
		}
		#endregion

		#region Languages
		/// <summary>
		/// Chooses the language and re-localizes the registered texts.
		/// </summary>
		public static void SetCurrentLanguage(LANGUAGES eLanguage)
		{
			m_eCurrentLanguage = eLanguage;
			UpdateTexts();
		}

		/// <summary>
		/// The chosen language, whether or not the texts have it.
		/// </summary>
		public static LANGUAGES GetCurrentLanguage()
		{
			return m_eCurrentLanguage;
		}

		/// <summary>
		/// The language the texts are shown in: the chosen one if the texts have it, else EN.
		/// </summary>
		public static LANGUAGES GetUsingLanguage()
		{
			Load();
			return m_vColumns.ContainsKey(m_eCurrentLanguage) ? m_eCurrentLanguage : DEFAULT_LANGUAGE;
		}

		/// <summary>
		/// The languages the texts have, in their column order.
		/// </summary>
		public static LANGUAGES[] GetSupportedLanguages()
		{
			Load();
			return new List<LANGUAGES>(m_vColumns.Keys).ToArray();
		}

		/// <summary>
		/// The device's language (Application.systemLanguage) if it is one of LANGUAGES, else EN.
		/// </summary>
		public static LANGUAGES GetSystemLanguage()
		{
			switch (Application.systemLanguage.ToString())
			{
				case "Portuguese": return LANGUAGES.PT;
				case "Spanish": return LANGUAGES.ES;
				case "French": return LANGUAGES.FR;
				case "German": return LANGUAGES.DE;
				case "Italian": return LANGUAGES.IT;
				case "Russian": return LANGUAGES.RU;
				case "Chinese": return LANGUAGES.ZH;
				case "Japanese": return LANGUAGES.JA;
				case "Korean": return LANGUAGES.KO;
				default: return LANGUAGES.EN;
			}
		}
		#endregion
	}
}
