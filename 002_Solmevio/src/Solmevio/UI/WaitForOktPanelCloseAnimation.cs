/// <summary>
/// Yielded from a coroutine: waits while the panel plays its close animation (a wait while the
/// panel animates, as for the open animation).
/// </summary>
public class WaitForOktPanelCloseAnimation : WaitForOktPanelOpenAnimation
{
	#region Constructor
	public WaitForOktPanelCloseAnimation(UIOktPanel pPanel) : base(pPanel)
	{
	}
	#endregion
}
