using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace Solmevio.Utils.Extensions
{
	/// <summary>
	/// Extension methods on collections and values.
	/// </summary>
	public static class CollectionExtensions
	{
		#region Methods
		/// <summary>
		/// A Hashtable holding the entries of dDictionary; null for a null dictionary.
		/// </summary>
		public static Hashtable ToHashtable<K, V>(this Dictionary<K, V> dDictionary)
		{
			if (dDictionary == null)
			{
				return null;
			}
			Hashtable pTable = new Hashtable();
			foreach (KeyValuePair<K, V> pEntry in dDictionary)
			{
				pTable[pEntry.Key] = pEntry.Value;
			}
			return pTable;
		}

		/// <summary>
		/// A text dump of pValue. A collection (other than a string) reads "[" then each item
		/// with sPrefix before it and a space after it, then "]": {"a", "b"} gives "[a b ]"; nested
		/// collections the same way. Anything else gives its ToString(), null gives "null".
		/// </summary>
		public static string toString(this object pValue, string sPrefix = "")
		{
			if (pValue == null)
			{
				return "null";
			}
			IEnumerable vItems = pValue as IEnumerable;
			if (vItems == null || pValue is string)
			{
				return pValue.ToString();
			}
			StringBuilder pText = new StringBuilder("[");
			foreach (object pItem in vItems)
			{
				pText.Append(sPrefix).Append(pItem.toString(sPrefix)).Append(' ');
			}
			return pText.Append(']').ToString();
		}
		#endregion
	}
}
