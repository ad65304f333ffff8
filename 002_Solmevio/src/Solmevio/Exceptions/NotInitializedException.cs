using System;

namespace Solmevio.Exceptions
{
	/// <summary>
	/// Thrown when a system is used before it was initialized.
	/// </summary>
	public class NotInitializedException : Exception
	{
		public NotInitializedException(string sMessage) : base(sMessage)
		{
		}
	}
}
