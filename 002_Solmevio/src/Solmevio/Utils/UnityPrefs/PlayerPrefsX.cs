using System;
using System.Text;
using UnityEngine;

namespace Solmevio.Utils.UnityPrefs
{
	/// <summary>
	/// PlayerPrefs for the types Unity's lacks: a bool is kept as the int 1 or 0, a long as its
	/// text, a string array as its items in Base64, each after a '|'.
	/// </summary>
	public static class PlayerPrefsX
	{
		#region Bool
		public static void SetBool(string sKey, bool bValue)
		{
			PlayerPrefs.SetInt(sKey, bValue ? 1 : 0);
		}

		/// <summary>
		/// The bool under sKey, or bDefault when the key was never set.
		/// </summary>
		public static bool GetBool(string sKey, bool bDefault)
		{
			return PlayerPrefs.GetInt(sKey, bDefault ? 1 : 0) != 0;
		}
		#endregion

		#region Long
		public static void SetLong(string sKey, long iValue)
		{
			PlayerPrefs.SetString(sKey, iValue.ToString(System.Globalization.CultureInfo.InvariantCulture));
		}
		#endregion

		#region String Array
		public static void SetStringArray(string sKey, string[] vValues)
		{
			StringBuilder pStored = new StringBuilder();
			foreach (string sValue in vValues)
			{
				pStored.Append('|').Append(Convert.ToBase64String(Encoding.UTF8.GetBytes(sValue ?? string.Empty)));
			}
			PlayerPrefs.SetString(sKey, pStored.ToString());
		}

		/// <summary>
		/// The array under sKey; empty when the key was never set.
		/// </summary>
		public static string[] GetStringArray(string sKey)
		{
			string sStored = PlayerPrefs.GetString(sKey, string.Empty);
			string[] vValues = sStored.Length == 0 ? new string[0] : sStored.Substring(1).Split('|');
			for (int i = 0; i < vValues.Length; i++)
			{
				vValues[i] = Encoding.UTF8.GetString(Convert.FromBase64String(vValues[i]));
			}
			return vValues;
		}
		#endregion
	}
}
