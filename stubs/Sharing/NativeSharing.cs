// Stand-in for the device's native sharing (mail, SMS, WhatsApp, Twitter and Facebook share sheets). The device's
// share sheet offers Twitter and WhatsApp; a share through them is accepted and written to the game's log, and
// nothing leaves the machine. Mail, SMS and the Facebook share sheet are not available.
using UnityEngine;

namespace OutsideServices
{
	public static class NativeSharing
	{
		public static bool IsAvailable(string sChannel)
		{
			return sChannel == "TWITTER" || sChannel == "WHATS_APP";
		}

		/// <summary>Opens the share sheet of sChannel with sMessage; true when the channel is available.</summary>
		public static bool Share(string sChannel, string sMessage)
		{
			if (IsAvailable(sChannel))
			{
				Debug.Log("NativeSharing: shared through " + sChannel + ": " + sMessage);
			}
			return IsAvailable(sChannel);
		}
	}
}
