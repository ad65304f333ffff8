namespace Solmevio.Localization
{
	/// <summary>
	/// Object with a display name (players and countries filtered by name).
	/// </summary>
	public interface INamedObject
	{
		string GetName();
	}
}
