namespace Solmevio.JSON
{
	/// <summary>
	/// The JSON encoders by name, for callers that pick one: <c>JSON.MiniJSON.JsonEncode(table)</c>.
	/// </summary>
	public sealed class JSON
	{
		#region Encoders
		/// <summary>
		/// The MiniJSON encoder.
		/// </summary>
		public static readonly JSON MiniJSON = new JSON();
		#endregion

		private JSON()
		{
		}

		/// <summary>
		/// Encodes with this encoder.
		/// </summary>
		public string JsonEncode(object pObject)
		{
			return global::Solmevio.JSON.MiniJSON.JsonEncode(pObject);
		}
	}
}
