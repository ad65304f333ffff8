/// <summary>
/// Shared constants of the framework.
/// </summary>
public static class GeneralDefine
{
	/// <summary>
	/// Lokaki ids of the general texts (cast to int for Lokaki.GetText).
	/// </summary>
	public enum eGeneralString
	{
		Ok = 901,
		Cancel = 902,
		LevelUp_Level = 903
	}
}
