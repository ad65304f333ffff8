namespace Solmevio.SDK
{
	/// <summary>
	/// An SDK wrapper: which SDK it is, starting it once, and whether it can be used.
	/// </summary>
	public interface IOktSDK
	{
		AvailableSDKs GetSdkType();
		void Initialize();
		bool IsAvailable();
	}
}
