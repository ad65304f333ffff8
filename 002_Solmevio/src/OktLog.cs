/// <summary>
/// Tagged log lines: "[tag] message".
/// </summary>
public static class OktLog
{
	public static void Log(string sTag, string sMessage)
	{
		UnityEngine.Debug.Log("[" + sTag + "] " + sMessage);
	}
}
