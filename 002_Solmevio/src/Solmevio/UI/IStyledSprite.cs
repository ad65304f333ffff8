namespace Solmevio.UI
{
	/// <summary>
	/// A widget that takes its look from a SpriteStyle of the SpriteStyleManager, by style name.
	/// </summary>
	public interface IStyledSprite
	{
		/// <summary>
		/// The name of the style in use; setting it applies that style.
		/// </summary>
		string SpriteStyleName { get; set; }
	}
}
