// Stand-in for the device's native sharing (mail, SMS, WhatsApp, Twitter and Facebook share sheets).
// Sharing can't be had here: no channel is available, and nothing is shared.
namespace OutsideServices
{
	public static class NativeSharing
	{
		public static bool IsAvailable(string sChannel)
		{
			return false;
		}

		/// <summary>Opens the share sheet of sChannel with sMessage; false, as no channel is available.</summary>
		public static bool Share(string sChannel, string sMessage)
		{
			return false;
		}
	}
}
