using UnityEngine;

/// <summary>
/// Parsing uses the overloads without a culture argument, so it follows the current culture.
/// </summary>
public static class OktStringExtensions
{
	public static float ToFloat(this string sStr, float fDefault=0)
	{
		float fResult = fDefault;
		
		float.TryParse(sStr, out fResult);
		
		return fResult;
	}

    public static int ToInt(this string sStr, int iDefault = 0)
    {
        int iResult = iDefault;

        int.TryParse(sStr, out iResult);

        return iResult;
    }
}
