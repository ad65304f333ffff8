namespace Solmevio.Web
{
	/// <summary>
	/// One game server: its base URL and the pattern that makes an action's URL from it
	/// (%SERVER_URL% and %ACTION% are replaced; an empty pattern appends the action to the URL).
	/// </summary>
	public class OktServerConfig
	{
		#region Constants
		public const string TAG_SERVER_URL = "%SERVER_URL%";
		public const string TAG_ACTION = "%ACTION%";
		#endregion

		#region Fields
		public string sName;
		public string sUrlPattern;
		public string sServerUrl;
		#endregion

		#region Constructors
		public OktServerConfig(string sName, string sUrlPattern, string sServerUrl)
		{
			this.sName = sName;
			this.sUrlPattern = sUrlPattern;
			this.sServerUrl = sServerUrl;
		}
		#endregion

		#region Methods
		public string GetServerUrl()
		{
			return sServerUrl;
		}

		/// <summary>
		/// The URL of sAct on this server; empty when the server has no URL.
		/// </summary>
		public string GetUrl(string sAct)
		{
			if (string.IsNullOrEmpty(sServerUrl))
			{
				return string.Empty;
			}
			if (string.IsNullOrEmpty(sUrlPattern))
			{
				return sServerUrl + sAct;
			}
			return sUrlPattern.Replace(TAG_SERVER_URL, sServerUrl).Replace(TAG_ACTION, sAct);
		}

		/// <summary>
		/// Forgets the URL: a web service whose selected server was reset is not ready until a
		/// server is added again.
		/// </summary>
		public void Reset()
		{
			sServerUrl = string.Empty;
		}
		#endregion
	}
}
