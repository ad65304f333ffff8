using System.Collections;

namespace Solmevio.JSON
{
	/// <summary>
	/// Base of the data objects read from a JSON object or array (see JsonObjectHelper.ParseJsonArray).
	/// </summary>
	public class JsonObjectData
	{
		/// <summary>
		/// Reads the fields from pData; the base reads none.
		/// </summary>
		public virtual void FromJsonObject(JsonObjectHelper pData)
		{
		}

		/// <summary>
		/// The fields as a table for JSON; the base has none.
		/// </summary>
		public virtual Hashtable ToJsonHashtable()
		{
			return new Hashtable();
		}
	}
}
