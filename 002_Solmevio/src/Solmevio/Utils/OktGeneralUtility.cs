using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace Solmevio.Utils
{
	/// <summary>
	/// Conversions between the untyped collections of the JSON layer and typed ones, and time units.
	/// </summary>
	public static class OktGeneralUtility
	{
		#region Methods
		/// <summary>
		/// A Dictionary of the entries of pTable, keys and values converted to K and V (a string
		/// takes the invariant text of the value; a null value stays default).
		/// </summary>
		public static Dictionary<K, V> HashtabletoDictionary<K, V>(Hashtable pTable)
		{
			Dictionary<K, V> dResult = new Dictionary<K, V>();
			foreach (DictionaryEntry pEntry in pTable)
			{
				dResult[Convert<K>(pEntry.Key)] = Convert<V>(pEntry.Value);
			}
			return dResult;
		}

		/// <summary>
		/// A Hashtable holding the entries of dDictionary.
		/// </summary>
		public static Hashtable DictionarytoHashtable<K, V>(Dictionary<K, V> dDictionary)
		{
			Hashtable pTable = new Hashtable();
			foreach (KeyValuePair<K, V> pEntry in dDictionary)
			{
				pTable[pEntry.Key] = pEntry.Value;
			}
			return pTable;
		}

		/// <summary>
		/// fSeconds in DateTime ticks.
		/// </summary>
		public static long SecondsToTick(float fSeconds)
		{
			return (long)(fSeconds * TimeSpan.TicksPerSecond);
		}

		private static T Convert<T>(object pValue)
		{
			if (pValue == null || pValue is T)
			{
				return (T)pValue;
			}
			return (T)System.Convert.ChangeType(pValue, typeof(T), CultureInfo.InvariantCulture);
		}
		#endregion
	}
}
