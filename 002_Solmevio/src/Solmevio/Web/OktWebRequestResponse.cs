namespace Solmevio.Web
{
	/// <summary>
	/// The outcome of one call: the response text and its code, a set of OktWebRequestResponseCode
	/// flags. A reply gets Completed plus Passed or NotPassed (the envelope's "passed"); no reply
	/// (transport error, timeout, offline) gets Error and NotPassed.
	/// </summary>
	public class OktWebRequestResponse
	{
		#region Fields
		public string sAct;

		/// <summary>
		/// The reply body (after OktWebServiceBase.ParseResponse), or the error text.
		/// </summary>
		public string sResponse;
		#endregion

		#region Properties
		public OktWebRequestResponseCode ResultCode { get; set; }
		#endregion

		#region Constructors
		public OktWebRequestResponse(string sAct, string sResponse, OktWebRequestResponseCode eResultCode)
		{
			this.sAct = sAct;
			this.sResponse = sResponse;
			ResultCode = eResultCode;
		}
		#endregion

		#region Methods
		public bool Passed()
		{
			return Has(OktWebRequestResponseCode.Passed);
		}

		/// <summary>
		/// Whether the server replied at all.
		/// </summary>
		public bool Completed()
		{
			return Has(OktWebRequestResponseCode.Completed);
		}

		/// <summary>
		/// Whether no reply came (transport error, timeout, or not sent).
		/// </summary>
		public bool IsError()
		{
			return Has(OktWebRequestResponseCode.Error) || Has(OktWebRequestResponseCode.FatalError);
		}

		protected bool Has(OktWebRequestResponseCode eFlag)
		{
			return (ResultCode & eFlag) != 0;
		}
		#endregion
	}
}
