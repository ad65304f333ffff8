using System.Collections.Generic;

namespace Solmevio.Web
{
	/// <summary>
	/// How a web service talks to its servers: the signing secret, timeout and retry delay, the
	/// parameters added to every request, signing and request encoding.
	/// </summary>
	public class OktWebServerConfig
	{
		#region Fields
		public string sSecret;

		/// <summary>
		/// Seconds to wait for a reply, unless the request sets its own.
		/// </summary>
		public float fTimeout;

		/// <summary>
		/// Seconds before a request without reply is sent again.
		/// </summary>
		public float fRetryDelay;

		/// <summary>
		/// Added to the parameters of every request (e.g. "ci").
		/// </summary>
		public Dictionary<string, string> lDefaultParams;

		/// <summary>
		/// Requests carry their signature as the parameter "sig".
		/// </summary>
		public bool bSignedRequestEnabled;

		/// <summary>
		/// The signature's hash; md5 is the one there is.
		/// </summary>
		public string sSignatureType;

		/// <summary>
		/// Parameters whose JSON is at least fMinEncodeSize long are sent compressed, as the one
		/// parameter "data".
		/// </summary>
		public bool bEncodeEnabled;
		public float fMinEncodeSize;
		#endregion

		#region Constructors
		public OktWebServerConfig(string sSecret, float fTimeout, float fRetryDelay, Dictionary<string, string> lDefaultParams, bool bSignedRequestEnabled, string sSignatureType = "md5", bool bEncodeEnabled = false, float fMinEncodeSize = 0f)
		{
			this.sSecret = sSecret;
			this.fTimeout = fTimeout;
			this.fRetryDelay = fRetryDelay;
			this.lDefaultParams = lDefaultParams ?? new Dictionary<string, string>();
			this.bSignedRequestEnabled = bSignedRequestEnabled;
			this.sSignatureType = sSignatureType;
			this.bEncodeEnabled = bEncodeEnabled;
			this.fMinEncodeSize = fMinEncodeSize;
		}
		#endregion
	}
}
