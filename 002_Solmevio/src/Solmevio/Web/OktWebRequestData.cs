using System.Collections.Generic;

namespace Solmevio.Web
{
	/// <summary>
	/// What one call to the game server is: the action, its string parameters and how the web
	/// service treats it (loading screen, response cache, retries, encoding, timeout).
	/// </summary>
	public class OktWebRequestData
	{
		#region Fields
		/// <summary>
		/// The action: the last part of the request URL.
		/// </summary>
		public string sAct;

		/// <summary>
		/// The parameters sent with the request (the web service adds its default ones).
		/// </summary>
		public Dictionary<string, string> lParams;

		/// <summary>
		/// The md5 of the action and parameters with the secret (OktWebServiceBase.GenerateSignature):
		/// the same call always has the same signature.
		/// </summary>
		public string sSignature;

		/// <summary>
		/// Anything the caller wants back in its callback; not sent.
		/// </summary>
		public object pCustomData;

		public bool bShowLoading;
		public bool bCloseLoading;

		/// <summary>
		/// A passed response is kept by the CacheManager, and the same call is answered from it.
		/// </summary>
		public bool bUseCache;

		/// <summary>
		/// How many times a request that got no reply is sent again, when bAutoRetry.
		/// </summary>
		public int iRetries;
		public bool bAutoRetry;

		/// <summary>
		/// The parameters may be sent encoded when the server configuration enables encoding.
		/// </summary>
		public bool bEncode;

		/// <summary>
		/// Seconds to wait for the reply; 0 uses the server configuration's timeout.
		/// </summary>
		public float fTimeout;
		#endregion

		#region Constructors
		public OktWebRequestData()
			: this(string.Empty, null, false, false, false)
		{
		}

		public OktWebRequestData(string sAct, Dictionary<string, string> lParams, bool bShowLoading, bool bCloseLoading, bool bUseCache, int iRetries = 1, bool bAutoRetry = true, bool bEncode = true, float fTimeout = 0f)
		{
			this.sAct = sAct;
			this.lParams = lParams ?? new Dictionary<string, string>();
			this.bShowLoading = bShowLoading;
			this.bCloseLoading = bCloseLoading;
			this.bUseCache = bUseCache;
			this.iRetries = iRetries;
			this.bAutoRetry = bAutoRetry;
			this.bEncode = bEncode;
			this.fTimeout = fTimeout;
		}
		#endregion
	}
}
