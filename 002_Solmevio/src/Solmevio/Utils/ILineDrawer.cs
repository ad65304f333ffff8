namespace Solmevio.Utils
{
	/// <summary>
	/// Marks an object that draws the lines of a map (the map line generator, the mission map).
	/// </summary>
	public interface ILineDrawer
	{
	}
}
