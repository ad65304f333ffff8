using System.Globalization;
using UnityEngine;

/// <summary>
/// A colour written as hex text, "RRGGBB" or "RRGGBBAA" (a leading '#' is allowed); it converts
/// to and from UnityEngine.Color.
/// </summary>
public class OktColor
{
	#region Fields
	protected Color m_cColor;
	#endregion

	#region Constructors
	public OktColor(string sHex)
	{
		string sDigits = sHex.TrimStart('#');
		m_cColor = new Color(Channel(sDigits, 0), Channel(sDigits, 2), Channel(sDigits, 4), sDigits.Length >= 8 ? Channel(sDigits, 6) : 1f);
	}

	public OktColor(Color cColor)
	{
		m_cColor = cColor;
	}
	#endregion

	#region Conversions
	public static implicit operator Color(OktColor pColor)
	{
		return pColor.m_cColor;
	}

	public static explicit operator OktColor(Color cColor)
	{
		return new OktColor(cColor);
	}
	#endregion

	#region Methods
	/// <summary>
	/// The colour as "RRGGBB" hex text (as NGUI's colour tags want it).
	/// </summary>
	public string ToHex()
	{
		return Byte(m_cColor.r).ToString("x2") + Byte(m_cColor.g).ToString("x2") + Byte(m_cColor.b).ToString("x2");
	}

	private static float Channel(string sDigits, int iIndex)
	{
		return int.Parse(sDigits.Substring(iIndex, 2), NumberStyles.HexNumber) / 255f;
	}

	private static int Byte(float fChannel)
	{
		return Mathf.RoundToInt(Mathf.Clamp01(fChannel) * 255f);
	}
	#endregion
}
