using System;
using UnityEngine;

namespace Solmevio.UI
{
	/// <summary>
	/// A named look for widgets: per state index (0 normal, 1 hover, 2 pressed, 3 disabled, or any
	/// index a caller uses) a colour, a sprite name, a scale, a font and a text case, and the name of
	/// a sub-style for the widgets inside. An index outside an array, or an empty entry, has no value.
	/// </summary>
	[Serializable]
	public class SpriteStyle
	{
		#region Fields
		/// <summary>
		/// The name the SpriteStyleManager finds the style by.
		/// </summary>
		public string m_sName = string.Empty;

		[SerializeField] protected Color[] m_vColors = new Color[0];
		[SerializeField] protected string[] m_vSpriteNames = new string[0];
		[SerializeField] protected Vector3[] m_vScales = new Vector3[0];
		[SerializeField] protected int[] m_vFontSizes = new int[0];
		[SerializeField] protected string[] m_vFontNames = new string[0];
		[SerializeField] protected string[] m_vTrueTypeFontNames = new string[0];
		[SerializeField] protected string[] m_vTextCases = new string[0];
		[SerializeField] protected string[] m_vSubStyles = new string[0];
		/// <summary>
		/// Seconds of a button's colour tween; zero or less: none set.
		/// </summary>
		[SerializeField] protected float m_fDuration;
		#endregion

		#region Values
		public bool HasColor(int iIndex) { return Has(m_vColors, iIndex); }
		public Color GetColor(int iIndex) { return Has(m_vColors, iIndex) ? m_vColors[iIndex] : Color.white; }

		public bool HasSpriteName(int iIndex) { return HasText(m_vSpriteNames, iIndex); }
		public string GetSpriteName(int iIndex) { return Get(m_vSpriteNames, iIndex); }

		public bool HasScale(int iIndex) { return Has(m_vScales, iIndex); }
		public Vector3 GetScale(int iIndex) { return Has(m_vScales, iIndex) ? m_vScales[iIndex] : Vector3.one; }

		public bool HasFontSize(int iIndex) { return Has(m_vFontSizes, iIndex) && m_vFontSizes[iIndex] > 0; }
		public int GetFontSize(int iIndex) { return Has(m_vFontSizes, iIndex) ? m_vFontSizes[iIndex] : 0; }

		public bool HasFontName(int iIndex) { return HasText(m_vFontNames, iIndex); }
		public string GetFontName(int iIndex) { return Get(m_vFontNames, iIndex); }

		public bool HasTrueTypeFontName(int iIndex) { return HasText(m_vTrueTypeFontNames, iIndex); }
		public string GetTrueTypeFontName(int iIndex) { return Get(m_vTrueTypeFontNames, iIndex); }

		public bool HasTextCase(int iIndex) { return HasText(m_vTextCases, iIndex); }
		public string GetTextCase(int iIndex) { return Get(m_vTextCases, iIndex); }

		public bool HasSubStyle(int iIndex) { return HasText(m_vSubStyles, iIndex); }
		public string GetSubStyle(int iIndex) { return Get(m_vSubStyles, iIndex); }

		public bool HasDuration() { return m_fDuration > 0f; }
		public float GetDuration() { return m_fDuration; }
		#endregion

		#region Helpers
		private static bool Has<T>(T[] vValues, int iIndex)
		{
			return vValues != null && iIndex >= 0 && iIndex < vValues.Length;
		}

		private static bool HasText(string[] vValues, int iIndex)
		{
			return Has(vValues, iIndex) && !string.IsNullOrEmpty(vValues[iIndex]);
		}

		private static string Get(string[] vValues, int iIndex)
		{
			return Has(vValues, iIndex) ? vValues[iIndex] : null;
		}
		#endregion
	}
}
