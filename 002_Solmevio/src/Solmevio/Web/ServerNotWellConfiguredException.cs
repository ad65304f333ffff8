using System;

namespace Solmevio.Web
{
	/// <summary>
	/// Thrown when a web service's server configuration lacks a value it needs.
	/// </summary>
	public class ServerNotWellConfiguredException : Exception
	{
		public ServerNotWellConfiguredException(string sMessage) : base(sMessage)
		{
		}
	}
}
