using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace Solmevio.JSON
{
	/// <summary>
	/// JSON text to and from plain collections. JsonEncode/JsonDecode work with Hashtable and
	/// ArrayList, Serialize/Deserialize with Dictionary&lt;string, object&gt; and List&lt;object&gt;.
	/// Decoded numbers are long when integral, else double; text that is not JSON decodes to null.
	/// </summary>
	public static class MiniJSON
	{
		#region Decode
		/// <summary>
		/// Decodes to Hashtable, ArrayList, string, long, double, bool or null.
		/// </summary>
		public static object JsonDecode(string sJson)
		{
			return Decode(sJson, true);
		}

		/// <summary>
		/// Decodes to Dictionary&lt;string, object&gt;, List&lt;object&gt;, string, long, double, bool or null.
		/// </summary>
		public static object Deserialize(string sJson)
		{
			return Decode(sJson, false);
		}

		private static object Decode(string sJson, bool bHashtable)
		{
			if (string.IsNullOrEmpty(sJson))
			{
				return null;
			}
			try
			{
				using (JsonDocument pDocument = JsonDocument.Parse(sJson))
				{
					return ToObject(pDocument.RootElement, bHashtable);
				}
			}
			catch (JsonException)
			{
				return null;
			}
		}

		private static object ToObject(JsonElement pElement, bool bHashtable)
		{
			switch (pElement.ValueKind)
			{
				case JsonValueKind.Object:
					IDictionary vObject = bHashtable ? (IDictionary)new Hashtable() : new Dictionary<string, object>();
					foreach (JsonProperty pProperty in pElement.EnumerateObject())
					{
						vObject[pProperty.Name] = ToObject(pProperty.Value, bHashtable);
					}
					return vObject;
				case JsonValueKind.Array:
					IList vArray = bHashtable ? (IList)new ArrayList() : new List<object>();
					foreach (JsonElement pItem in pElement.EnumerateArray())
					{
						vArray.Add(ToObject(pItem, bHashtable));
					}
					return vArray;
				case JsonValueKind.String:
					return pElement.GetString();
				case JsonValueKind.Number:
					long lValue;
					if (pElement.TryGetInt64(out lValue))
					{
						return lValue;
					}
					return pElement.GetDouble();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				default:
					return null;
			}
		}
		#endregion

		#region Encode
		/// <summary>
		/// Encodes dictionaries as objects, other enumerables as arrays, numbers and booleans as
		/// such; anything else (enums included) as the string of its ToString().
		/// </summary>
		public static string JsonEncode(object pObject)
		{
			StringBuilder pBuilder = new StringBuilder();
			Encode(pObject, pBuilder);
			return pBuilder.ToString();
		}

		/// <summary>
		/// Same text as JsonEncode.
		/// </summary>
		public static string Serialize(object pObject)
		{
			return JsonEncode(pObject);
		}

		private static void Encode(object pObject, StringBuilder pBuilder)
		{
			if (pObject == null)
			{
				pBuilder.Append("null");
			}
			else if (pObject is string || pObject is char || pObject is Enum)
			{
				EncodeString(pObject.ToString(), pBuilder);
			}
			else if (pObject is bool)
			{
				pBuilder.Append((bool)pObject ? "true" : "false");
			}
			else if (pObject is IDictionary)
			{
				IDictionary vObject = (IDictionary)pObject;
				pBuilder.Append('{');
				bool bFirst = true;
				foreach (DictionaryEntry pEntry in vObject)
				{
					if (!bFirst)
					{
						pBuilder.Append(',');
					}
					bFirst = false;
					EncodeString(pEntry.Key.ToString(), pBuilder);
					pBuilder.Append(':');
					Encode(pEntry.Value, pBuilder);
				}
				pBuilder.Append('}');
			}
			else if (pObject is IEnumerable)
			{
				pBuilder.Append('[');
				bool bFirst = true;
				foreach (object pItem in (IEnumerable)pObject)
				{
					if (!bFirst)
					{
						pBuilder.Append(',');
					}
					bFirst = false;
					Encode(pItem, pBuilder);
				}
				pBuilder.Append(']');
			}
			else if (pObject is sbyte || pObject is byte || pObject is short || pObject is ushort || pObject is int || pObject is uint
				|| pObject is long || pObject is ulong || pObject is float || pObject is double || pObject is decimal)
			{
				pBuilder.Append(Convert.ToString(pObject, CultureInfo.InvariantCulture));
			}
			else
			{
				EncodeString(pObject.ToString(), pBuilder);
			}
		}

		private static void EncodeString(string sValue, StringBuilder pBuilder)
		{
			pBuilder.Append('"');
			foreach (char c in sValue)
			{
				switch (c)
				{
					case '"': pBuilder.Append("\\\""); break;
					case '\\': pBuilder.Append("\\\\"); break;
					case '\b': pBuilder.Append("\\b"); break;
					case '\f': pBuilder.Append("\\f"); break;
					case '\n': pBuilder.Append("\\n"); break;
					case '\r': pBuilder.Append("\\r"); break;
					case '\t': pBuilder.Append("\\t"); break;
					default:
						if (c < ' ')
						{
							pBuilder.Append("\\u").Append(((int)c).ToString("x4"));
						}
						else
						{
							pBuilder.Append(c);
						}
						break;
				}
			}
			pBuilder.Append('"');
		}
		#endregion
	}
}
