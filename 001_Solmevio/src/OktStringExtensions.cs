using UnityEngine;

/// <summary>
/// Parsing uses the invariant culture; a value that doesn't parse gives the default.
/// </summary>
public static class OktStringExtensions
{
	public static float ToFloat(this string sStr, float fDefault=0)
	{
		float fResult = fDefault;
		
		if (!float.TryParse(sStr, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out fResult))
			fResult = fDefault;
		
		return fResult;
	}

    public static int ToInt(this string sStr, int iDefault = 0)
    {
        int iResult = iDefault;

        if (!int.TryParse(sStr, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out iResult))
            iResult = iDefault;

        return iResult;
    }
}
