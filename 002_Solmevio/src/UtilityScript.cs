using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// General helpers of the game. ConvertEnum, ThousandFormat and ToUnixDate are extension methods
/// too (this class is in the global namespace, so every file sees them): "POWER".ConvertEnum&lt;T&gt;(),
/// iCoins.ThousandFormat(false), DateTime.UtcNow.ToUnixDate().
/// </summary>
public static class UtilityScript
{
	#region Enums
	/// <summary>
	/// The member of T named sValue (case ignored); throws when there is none.
	/// </summary>
	public static T ConvertEnum<T>(this string sValue) where T : struct, Enum
	{
		return (T)Enum.Parse(typeof(T), sValue, true);
	}

	/// <summary>
	/// The member of T named sValue (case ignored), or eDefault when sValue names none.
	/// </summary>
	public static T ConvertEnum<T>(this string sValue, T eDefault) where T : struct, Enum
	{
		T eValue;
		return Enum.TryParse(sValue, true, out eValue) ? eValue : eDefault;
	}

	/// <summary>
	/// Every member of T in declaration order.
	/// </summary>
	public static T[] GetEnumValues<T>() where T : struct, Enum
	{
		return (T[])Enum.GetValues(typeof(T));
	}
	#endregion

	#region Arrays
	/// <summary>
	/// A random item of vValues.
	/// </summary>
	public static T GetRandomValue<T>(T[] vValues)
	{
		return vValues[UnityEngine.Random.Range(0, vValues.Length)];
	}

	/// <summary>
	/// Puts the items of vValues in random order, in place.
	/// </summary>
	public static void Shuffle<T>(T[] vValues)
	{
		for (int i = vValues.Length - 1; i > 0; i--)
		{
			int j = UnityEngine.Random.Range(0, i + 1);
			T pItem = vValues[i];
			vValues[i] = vValues[j];
			vValues[j] = pItem;
		}
	}

	/// <summary>
	/// One array with the items of every array in order; null arrays are skipped.
	/// </summary>
	public static T[] Merge<T>(params T[][] vArrays)
	{
		List<T> lItems = new List<T>();
		foreach (T[] vArray in vArrays)
		{
			if (vArray != null)
			{
				lItems.AddRange(vArray);
			}
		}
		return lItems.ToArray();
	}
	#endregion

	#region Text
	/// <summary>
	/// iValue with its digits grouped in thousands (12345 reads "12,345"): with the current
	/// culture's separator when bLocalized, else with ','.
	/// </summary>
	public static string ThousandFormat(this int iValue, bool bLocalized = true)
	{
		return iValue.ToString("#,0", bLocalized ? CultureInfo.CurrentCulture : CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// fValue grouped in thousands, with up to two decimals.
	/// </summary>
	public static string ThousandFormatFloat(float fValue)
	{
		return fValue.ToString("#,0.##", CultureInfo.CurrentCulture);
	}

	/// <summary>
	/// The text before the first space ("John Smith" gives "John").
	/// </summary>
	public static string GetFirstWord(string sText)
	{
		if (string.IsNullOrEmpty(sText))
		{
			return sText;
		}
		int iSpace = sText.Trim().IndexOf(' ');
		return iSpace < 0 ? sText.Trim() : sText.Trim().Substring(0, iSpace);
	}

	public static string Join(string sSeparator, string[] vValues)
	{
		return string.Join(sSeparator, vValues);
	}

	/// <summary>
	/// sText with its first sOld replaced by sNew.
	/// </summary>
	public static string ReplaceOneOccurrance(string sText, string sOld, string sNew)
	{
		int iIndex = sText.IndexOf(sOld, StringComparison.Ordinal);
		return iIndex < 0 ? sText : sText.Substring(0, iIndex) + sNew + sText.Substring(iIndex + sOld.Length);
	}
	#endregion

	#region Time
	/// <summary>
	/// Seconds from 1970-01-01 UTC to pDate.
	/// </summary>
	public static int ToUnixDate(this DateTime pDate)
	{
		return (int)(pDate.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
	}
	#endregion

	#region Unity
	public static Vector2 GetApplicationScreenSize()
	{
		return new Vector2(Screen.width, Screen.height);
	}

	public static Vector3 Vector3Center(Vector3 vFirst, Vector3 vSecond)
	{
		return (vFirst + vSecond) * 0.5f;
	}

	/// <summary>
	/// Puts pRoot and everything under it on the layer named sLayer.
	/// </summary>
	public static void ChangeLayersRecursively(Transform pRoot, string sLayer)
	{
		int iLayer = LayerMask.NameToLayer(sLayer);
		pRoot.gameObject.layer = iLayer;
		foreach (Transform pChild in pRoot)
		{
			ChangeLayersRecursively(pChild, sLayer);
		}
	}

	/// <summary>
	/// A copy of the resource of type T at sPath (for a component type, the component of the
	/// copied object); null, with an error logged, when there is no such resource. The copy survives scene loads when
	/// bDontDestroyOnLoad, and keeps the resource's name (without "(Clone)") when bKeepName.
	/// </summary>
	public static T SafeInstantiateResource<T>(string sPath, bool bDontDestroyOnLoad, bool bKeepName) where T : UnityEngine.Object
	{
		UnityEngine.Object pResource = Resources.Load(sPath, typeof(T));
		if (pResource == null)
		{
			UnityEngine.Debug.LogError("UtilityScript: no resource at " + sPath);
			return null;
		}
		UnityEngine.Object pCopy = UnityEngine.Object.Instantiate(pResource);
		if (bKeepName)
		{
			pCopy.name = pResource.name;
		}
		if (bDontDestroyOnLoad)
		{
			UnityEngine.Object.DontDestroyOnLoad(pCopy);
		}
		return pCopy as T;
	}
	#endregion
}
