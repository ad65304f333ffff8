/*
 * Constants for native wrappers: an Android class path, a connector object name, log tags, a Game
 * Center timeout and a compile-time debug switch.
 */
namespace Solmevio.Wrappers
{
	public static class OktWrapperDefs
	{
		public const bool DEBUG_ENABLED = false;

		public const string ANDROID_CLASS_PATH       = "com.solmeviogames.Solmevio";
		public const string CONNECTOR_OBJ_NAME       = "Connector";
		
		public const string OKT_DEBUG_TAG            = "UniDroidActivity";
		public const string OKT_DEBUG_MESSAGE_TAG    = "Message";
		
		public const int OKT_GAMECENTER_TIMEOUT_TIME = 300;
	}
}
