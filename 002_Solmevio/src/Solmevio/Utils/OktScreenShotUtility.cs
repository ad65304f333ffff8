using UnityEngine;

namespace Solmevio.Utils
{
	/// <summary>
	/// Saves screenshots in the persistent data folder and remembers (in the player prefs) the
	/// file saved last, so any instance can find it later.
	/// </summary>
	public class OktScreenShotUtility
	{
		#region Constants
		public const string PREFS_LAST_SCREENSHOT = "OktScreenShotUtility.LastScreenShot";
		#endregion

		#region Methods
		/// <summary>
		/// Captures the screen to a new file and returns its name, relative to the persistent data
		/// folder. The engine writes the file at the end of the frame.
		/// </summary>
		public string TakeScreenshotNow()
		{
			string sFileName = "Screenshot_" + System.DateTime.UtcNow.Ticks + ".png";
			Application.CaptureScreenshot(sFileName);
			PlayerPrefs.SetString(PREFS_LAST_SCREENSHOT, sFileName);
			return sFileName;
		}

		/// <summary>
		/// The name of the screenshot saved last, or string.Empty when none was saved.
		/// </summary>
		public string GetLastScreenShotFilePath()
		{
			return PlayerPrefs.GetString(PREFS_LAST_SCREENSHOT, string.Empty);
		}
		#endregion
	}
}
