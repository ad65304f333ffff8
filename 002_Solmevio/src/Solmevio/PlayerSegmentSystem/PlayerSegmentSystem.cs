using System;
using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;
using Solmevio.Patterns;

namespace Solmevio.PlayerSegmentSystem
{
	/// <summary>
	/// Sorts the player into segments. The validators (SegmentValidators settings file,
	/// &lt;Validator name value op arg/&gt;) compare a value of the player's device, Platform
	/// (Application.platform) or SystemLanguage (Application.systemLanguage), with arg, op being eq
	/// (equal) or ne (not equal). The player has the tag of each &lt;Segment tag validators/&gt; of
	/// the Segment settings file whose validators (comma-separated names) all pass.
	/// </summary>
	public class PlayerSegmentSystem : SingletonClass<PlayerSegmentSystem>
	{
		#region Types
		protected class Validator
		{
			public string m_sValue;
			public string m_sOperator;
			public string m_sArgument;
		}
		#endregion

		#region Fields
		protected Dictionary<string, Validator> m_vValidators;
		/// <summary>
		/// Tag to the names of its validators, in the order of the file.
		/// </summary>
		protected List<KeyValuePair<string, string[]>> m_vSegments;
		#endregion

		#region Static Methods
		public static bool HasTag(string sTag)
		{
			return Array.IndexOf(GetInstance().GetTags(), sTag) >= 0;
		}
		#endregion

		#region Methods
		/// <summary>
		/// Whether both settings files are loaded.
		/// </summary>
		public bool IsLoaded()
		{
			return m_vValidators != null && m_vSegments != null;
		}

		public void Clear()
		{
			m_vValidators = null;
			m_vSegments = null;
		}

		public void LoadXmlValidatorsEval(string sXml)
		{
			if (string.IsNullOrEmpty(sXml))
			{
				return;
			}
			m_vValidators = new Dictionary<string, Validator>();
			foreach (XElement pNode in XDocument.Parse(sXml).Root.Elements("Validator"))
			{
				m_vValidators[(string)pNode.Attribute("name")] = new Validator
				{
					m_sValue = (string)pNode.Attribute("value"),
					m_sOperator = (string)pNode.Attribute("op"),
					m_sArgument = (string)pNode.Attribute("arg")
				};
			}
		}

		public void LoadXmlSegments(string sXml)
		{
			if (string.IsNullOrEmpty(sXml))
			{
				return;
			}
			m_vSegments = new List<KeyValuePair<string, string[]>>();
			foreach (XElement pNode in XDocument.Parse(sXml).Root.Elements("Segment"))
			{
				string[] vValidators = ((string)pNode.Attribute("validators") ?? string.Empty).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
				m_vSegments.Add(new KeyValuePair<string, string[]>((string)pNode.Attribute("tag"), vValidators));
			}
		}

		/// <summary>
		/// The tags of the player now; none until both files are loaded.
		/// </summary>
		public string[] GetTags()
		{
			List<string> vTags = new List<string>();
			if (IsLoaded())
			{
				foreach (KeyValuePair<string, string[]> pSegment in m_vSegments)
				{
					if (Array.TrueForAll(pSegment.Value, Passes))
					{
						vTags.Add(pSegment.Key);
					}
				}
			}
			return vTags.ToArray();
		}

		/// <summary>
		/// Whether the validator sName passes; an unknown validator or value fails.
		/// </summary>
		protected bool Passes(string sName)
		{
			Validator pValidator;
			if (!m_vValidators.TryGetValue(sName, out pValidator))
			{
				return false;
			}
			string sValue;
			switch (pValidator.m_sValue)
			{
				case "Platform":
					sValue = Application.platform.ToString();
					break;
				case "SystemLanguage":
					sValue = Application.systemLanguage.ToString();
					break;
				default:
					return false;
			}
			bool bEqual = sValue == pValidator.m_sArgument;
			return pValidator.m_sOperator == "ne" ? !bEqual : (pValidator.m_sOperator == "eq" && bEqual);
		}
		#endregion
	}
}
