namespace Solmevio.JSON
{
	/// <summary>
	/// Object that round-trips through JSON text.
	/// </summary>
	public interface IJsonObject
	{
		string ToJson();

		void FromJson(string sJson);
	}
}
