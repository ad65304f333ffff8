namespace Solmevio.Localization
{
	/// <summary>
	/// A text shown on screen that Lokaki re-localizes when the language or the texts change
	/// (registered with Lokaki.AddText).
	/// </summary>
	public interface ILokakiText
	{
		/// <summary>
		/// Sets the text again from Lokaki.
		/// </summary>
		void UpdateText();
	}
}
