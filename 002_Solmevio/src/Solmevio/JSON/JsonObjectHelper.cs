using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Solmevio.JSON
{
	/// <summary>
	/// Typed reads over a decoded JSON object (or array). Every getter returns its default when the
	/// key is missing or its value does not convert; numbers, numeric strings and booleans convert
	/// into each other ("1", 1 and true all read as true and as 1).
	/// </summary>
	public class JsonObjectHelper
	{
		#region Fields
		/// <summary>
		/// The object, when the JSON is an object.
		/// </summary>
		protected Hashtable m_vData;

		/// <summary>
		/// The array, when the JSON is an array.
		/// </summary>
		protected ArrayList m_vArray;
		#endregion

		#region Constructors
		/// <summary>
		/// Decodes sJson; the helper is not initialized if it is not a JSON object or array.
		/// </summary>
		public JsonObjectHelper(string sJson)
			: this(MiniJSON.JsonDecode(sJson))
		{
		}

		/// <summary>
		/// Wraps an already decoded object; null leaves the helper uninitialized.
		/// </summary>
		public JsonObjectHelper(Hashtable vData)
			: this((object)vData)
		{
		}

		private JsonObjectHelper(object pData)
		{
			m_vData = pData as Hashtable;
			m_vArray = pData as ArrayList;
		}
		#endregion

		#region Static Methods
		/// <summary>
		/// Reads a JSON array whose items (objects or arrays) each become one T; not an array gives
		/// an empty array.
		/// </summary>
		public static T[] ParseJsonArray<T>(string sJson) where T : JsonObjectData, new()
		{
			List<T> vItems = new List<T>();
			ArrayList vArray = MiniJSON.JsonDecode(sJson) as ArrayList;
			if (vArray != null)
			{
				foreach (object pItem in vArray)
				{
					T pData = new T();
					pData.FromJsonObject(new JsonObjectHelper(pItem));
					vItems.Add(pData);
				}
			}
			return vItems.ToArray();
		}
		#endregion

		#region Methods
		/// <summary>
		/// Whether the JSON was an object or an array.
		/// </summary>
		public bool IsInitialized()
		{
			return m_vData != null || m_vArray != null;
		}

		public bool ContainsKey(string sKey)
		{
			return m_vData != null && sKey != null && m_vData.ContainsKey(sKey);
		}

		/// <summary>
		/// The object itself (not a copy); null for an array.
		/// </summary>
		public Hashtable ToHashtable()
		{
			return m_vData;
		}

		/// <summary>
		/// The array itself, when the JSON is an array.
		/// </summary>
		public ArrayList ToArray()
		{
			return m_vArray;
		}

		/// <summary>
		/// The array under sKey, or null.
		/// </summary>
		public ArrayList ToArray(string sKey)
		{
			return GetValue(sKey) as ArrayList;
		}

		/// <summary>
		/// The array under sKey with each item as text, or null.
		/// </summary>
		public string[] ToStringArray(string sKey)
		{
			ArrayList vArray = ToArray(sKey);
			if (vArray == null)
			{
				return null;
			}
			string[] vResult = new string[vArray.Count];
			for (int i = 0; i < vResult.Length; i++)
			{
				vResult[i] = ToText(vArray[i]);
			}
			return vResult;
		}

		/// <summary>
		/// The object under sKey, or null.
		/// </summary>
		public Hashtable GetHastable(string sKey)
		{
			return GetValue(sKey) as Hashtable;
		}

		/// <summary>
		/// The value as text: numbers in invariant form, objects and arrays as JSON.
		/// </summary>
		public string GetString(string sKey, string sDefault = null)
		{
			object pValue = GetValue(sKey);
			return pValue != null ? ToText(pValue) : sDefault;
		}

		public long GetLong(string sKey, long lDefault = 0)
		{
			double fValue;
			object pValue = GetValue(sKey);
			if (pValue is long)
			{
				return (long)pValue;
			}
			long lValue;
			if (pValue is string && long.TryParse((string)pValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out lValue))
			{
				return lValue;
			}
			return TryGetNumber(pValue, out fValue) ? (long)fValue : lDefault;
		}

		public int GetInt(string sKey, int iDefault = 0)
		{
			return (int)GetLong(sKey, iDefault);
		}

		public float GetFloat(string sKey, float fDefault = 0f)
		{
			double fValue;
			return TryGetNumber(GetValue(sKey), out fValue) ? (float)fValue : fDefault;
		}

		/// <summary>
		/// true, "true" (any case) and any non-zero number or numeric string read as true.
		/// </summary>
		public bool GetBool(string sKey, bool bDefault = false)
		{
			object pValue = GetValue(sKey);
			bool bValue;
			if (pValue is string && bool.TryParse((string)pValue, out bValue))
			{
				return bValue;
			}
			double fValue;
			return TryGetNumber(pValue, out fValue) ? fValue != 0 : bDefault;
		}

		/// <summary>
		/// An array of up to three numbers [x, y, z] as a vector (missing parts are 0); zero when absent.
		/// </summary>
		public Vector3 GetVector3(string sKey)
		{
			Vector3 vResult = Vector3.zero;
			ArrayList vArray = ToArray(sKey);
			if (vArray != null)
			{
				double fValue;
				if (vArray.Count > 0 && TryGetNumber(vArray[0], out fValue)) vResult.x = (float)fValue;
				if (vArray.Count > 1 && TryGetNumber(vArray[1], out fValue)) vResult.y = (float)fValue;
				if (vArray.Count > 2 && TryGetNumber(vArray[2], out fValue)) vResult.z = (float)fValue;
			}
			return vResult;
		}
		#endregion

		#region Helpers
		protected object GetValue(string sKey)
		{
			return ContainsKey(sKey) ? m_vData[sKey] : null;
		}

		protected static string ToText(object pValue)
		{
			if (pValue == null || pValue is string)
			{
				return (string)pValue;
			}
			if (pValue is IEnumerable)
			{
				return MiniJSON.JsonEncode(pValue);
			}
			return System.Convert.ToString(pValue, CultureInfo.InvariantCulture);
		}

		protected static bool TryGetNumber(object pValue, out double fValue)
		{
			fValue = 0;
			if (pValue is bool)
			{
				fValue = (bool)pValue ? 1 : 0;
				return true;
			}
			if (pValue is string)
			{
				return double.TryParse((string)pValue, NumberStyles.Float, CultureInfo.InvariantCulture, out fValue);
			}
			if (pValue is long || pValue is double || pValue is int || pValue is float)
			{
				fValue = System.Convert.ToDouble(pValue, CultureInfo.InvariantCulture);
				return true;
			}
			return false;
		}
		#endregion
	}
}
