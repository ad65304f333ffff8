namespace Solmevio.SDK
{
	/// <summary>
	/// The SDKs the framework wraps (BaseSDKBehaviour.GetSdkType).
	/// </summary>
	public enum AvailableSDKs
	{
		None,
		Facebook
	}
}
