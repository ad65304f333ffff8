namespace Solmevio.Utils.Extensions
{
	/// <summary>
	/// Extension methods on strings.
	/// </summary>
	public static class StringExtensions
	{
		#region Methods
		/// <summary>
		/// string.Format with sFormat as the format: "{0}:{1}".FormatString(a, b).
		/// </summary>
		public static string FormatString(this string sFormat, params object[] vArgs)
		{
			return string.Format(sFormat, vArgs);
		}
		#endregion
	}
}
