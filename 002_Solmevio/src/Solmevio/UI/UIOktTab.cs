namespace Solmevio.UI
{
	/// <summary>
	/// A button that is one tab of a UIOktTabManager, which finds its tabs among its children.
	/// </summary>
	public class UIOktTab : UIOktButton
	{
	}
}
