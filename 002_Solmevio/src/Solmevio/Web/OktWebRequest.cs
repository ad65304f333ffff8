using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Solmevio.JSON;

namespace Solmevio.Web
{
	/// <summary>
	/// One call on its way: its data, its callbacks, the WWW that carries it and, once done, its
	/// response. ToJson/FromJson keep a call that could not be sent, to send it later.
	/// </summary>
	public class OktWebRequest
	{
		#region Fields
		protected OktWebRequestCallback[] m_vCallbacks;

		/// <summary>
		/// Sends made so far (counting retries).
		/// </summary>
		internal int m_iAttempts;

		/// <summary>
		/// The coroutine that sends it, while it runs.
		/// </summary>
		internal IEnumerator m_pRoutine;
		#endregion

		#region Properties
		public OktWebRequestData RequestData { get; protected set; }
		public OktWebRequestResponse RequestResponse { get; set; }
		public WWW WWW { get; internal set; }
		#endregion

		#region Constructors
		public OktWebRequest()
			: this(new OktWebRequestData(), null)
		{
		}

		public OktWebRequest(OktWebRequestData pData, OktWebRequestCallback[] pCallbacks)
		{
			RequestData = pData;
			m_vCallbacks = pCallbacks ?? new OktWebRequestCallback[0];
		}

		/// <summary>
		/// A request that was not sent: its response is an error with no text.
		/// </summary>
		public static OktWebRequest CreateFailureRequest(OktWebRequestData pData, OktWebRequestCallback[] pCallbacks)
		{
			OktWebRequest pRequest = new OktWebRequest(pData, pCallbacks);
			pRequest.RequestResponse = new OktWebRequestResponse(pData.sAct, string.Empty, OktWebRequestResponseCode.Error | OktWebRequestResponseCode.NotPassed);
			return pRequest;
		}
		#endregion

		#region Methods
		/// <summary>
		/// Adds vParams to the request's parameters; a parameter already there takes the new value.
		/// </summary>
		public void AddParameters(Dictionary<string, string> vParams)
		{
			if (vParams == null)
			{
				return;
			}
			foreach (KeyValuePair<string, string> pParam in vParams)
			{
				RequestData.lParams[pParam.Key] = pParam.Value;
			}
		}

		/// <summary>
		/// Whether a send that got no reply may be repeated.
		/// </summary>
		public bool CanAutoRetry()
		{
			return RequestData.bAutoRetry && m_iAttempts <= RequestData.iRetries;
		}

		/// <summary>
		/// Calls each callback (nulls skipped) with the data and the response.
		/// </summary>
		public void ExecuteCallbacks()
		{
			foreach (OktWebRequestCallback pCallback in m_vCallbacks)
			{
				if (pCallback != null)
				{
					pCallback(RequestData, RequestResponse);
				}
			}
		}
		#endregion

		#region JSON
		/// <summary>
		/// The request data as JSON (custom data and callbacks are not kept).
		/// </summary>
		public string ToJson()
		{
			Hashtable vJson = new Hashtable();
			vJson["act"] = RequestData.sAct;
			vJson["params"] = RequestData.lParams;
			vJson["sig"] = RequestData.sSignature;
			vJson["show_loading"] = RequestData.bShowLoading;
			vJson["close_loading"] = RequestData.bCloseLoading;
			vJson["use_cache"] = RequestData.bUseCache;
			vJson["retries"] = RequestData.iRetries;
			vJson["auto_retry"] = RequestData.bAutoRetry;
			vJson["encode"] = RequestData.bEncode;
			vJson["timeout"] = RequestData.fTimeout;
			return MiniJSON.JsonEncode(vJson);
		}

		/// <summary>
		/// Replaces the request data with the one sJson (from ToJson) holds.
		/// </summary>
		public void FromJson(string sJson)
		{
			JsonObjectHelper pJson = new JsonObjectHelper(sJson);
			Dictionary<string, string> vParams = new Dictionary<string, string>();
			Hashtable vJsonParams = pJson.GetHastable("params");
			if (vJsonParams != null)
			{
				foreach (DictionaryEntry pParam in vJsonParams)
				{
					vParams[(string)pParam.Key] = pParam.Value == null ? null : pParam.Value.ToString();
				}
			}
			RequestData = new OktWebRequestData(pJson.GetString("act"), vParams, pJson.GetBool("show_loading"), pJson.GetBool("close_loading"), pJson.GetBool("use_cache"),
				pJson.GetInt("retries"), pJson.GetBool("auto_retry"), pJson.GetBool("encode"), pJson.GetFloat("timeout"));
			RequestData.sSignature = pJson.GetString("sig");
		}
		#endregion
	}
}
