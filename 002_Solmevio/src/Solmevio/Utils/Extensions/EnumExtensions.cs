using System;

namespace Solmevio.Utils.Extensions
{
	/// <summary>
	/// Extension methods on flag enums (values made of bits).
	/// </summary>
	public static class EnumExtensions
	{
		#region Methods
		/// <summary>
		/// eValue without the bits of eFlag.
		/// </summary>
		public static T Remove<T>(this T eValue, T eFlag) where T : struct, Enum
		{
			return (T)Enum.ToObject(typeof(T), Convert.ToInt64(eValue) & ~Convert.ToInt64(eFlag));
		}
		#endregion
	}
}
