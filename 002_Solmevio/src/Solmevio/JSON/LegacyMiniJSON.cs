using System.Collections;

namespace Solmevio.JSON
{
	/// <summary>
	/// The older entry points of MiniJSON, kept for the data written with them: the same text and
	/// the same Hashtable/ArrayList values.
	/// </summary>
	public static class LegacyMiniJSON
	{
		/// <summary>
		/// Decodes to Hashtable, ArrayList or a plain value; null when the text is not JSON.
		/// </summary>
		public static object JsonDecode(string sJson)
		{
			return MiniJSON.JsonDecode(sJson);
		}

		public static string JsonEncode(object pObject)
		{
			return MiniJSON.JsonEncode(pObject);
		}
	}
}
