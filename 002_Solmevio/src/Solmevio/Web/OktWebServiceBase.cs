using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using Solmevio.JSON;
using Solmevio.Patterns;
using Solmevio.Utils;

namespace Solmevio.Web
{
	/// <summary>
	/// Sends calls to the selected game server and hands the responses to their callbacks.
	/// A call is a POST to the server's URL for its action (OktServerConfig.GetUrl) with the
	/// request's parameters, the configuration's default ones and, when signing is on, "sig": the
	/// md5 of the action and the sorted parameters with the secret. Parameters may be sent
	/// compressed (OktWebServerConfig.bEncodeEnabled). A reply is an envelope
	/// {"passed":..,"time":..,"result":..}: Completed and Passed, or NotPassed when "passed" is false
	/// or the body is no JSON object. No reply within the timeout is an error, retried while the
	/// request allows it. Callbacks always run on a later frame than the call.
	/// </summary>
	public class OktWebServiceBase : SingletonComponent<OktWebServiceBase>, IOktAsynchronousWebServer
	{
		#region Constants
		public const string TEST_ACT = "#test";
		public const string PARAM_SIGNATURE = "sig";
		public const string PARAM_ENCODED_DATA = "data";
		#endregion

		#region Fields
		protected OktWebServerConfig m_pConfig;
		protected readonly List<OktServerConfig> m_vServers = new List<OktServerConfig>();

		/// <summary>
		/// The server calls go to; one without URL while none is selected.
		/// </summary>
		protected OktServerConfig m_pSelectedServer = new OktServerConfig(string.Empty, string.Empty, string.Empty);
		protected bool m_bOnline = true;
		protected CacheManager m_CacheManager = new CacheManager();
		protected StringCompressionUtility m_pCompressionUtility = new StringCompressionUtility();
		protected readonly DESEncryptionUtility m_pEncryption = new DESEncryptionUtility();

		/// <summary>
		/// The requests being sent.
		/// </summary>
		protected readonly List<OktWebRequest> m_vRequests = new List<OktWebRequest>();
		#endregion

		#region Properties
		/// <summary>
		/// Callbacks by OktWSStandardCallback name (SetCallbacks).
		/// </summary>
		protected Dictionary<string, OktWebRequestCallback> Callbacks { get; } = new Dictionary<string, OktWebRequestCallback>();

		public OktServerConfig Server
		{
			get { return m_pSelectedServer; }
		}

		public List<OktServerConfig> Servers
		{
			get { return m_vServers; }
		}
		#endregion

		#region Configuration
		public void Init(OktWebServerConfig pConfig)
		{
			m_pConfig = pConfig;
		}

		/// <summary>
		/// Adds a server; it becomes the selected one when none is.
		/// </summary>
		public void AddServer(OktServerConfig pServer)
		{
			m_vServers.Add(pServer);
			RefreshServer(false);
		}

		public void ClearServers()
		{
			m_vServers.Clear();
			m_pSelectedServer = new OktServerConfig(string.Empty, string.Empty, string.Empty);
		}

		/// <summary>
		/// Selects the server added last, when bForce or when no server with a URL is selected.
		/// </summary>
		public void RefreshServer(bool bForce)
		{
			if ((bForce || string.IsNullOrEmpty(m_pSelectedServer.GetServerUrl())) && m_vServers.Count > 0)
			{
				m_pSelectedServer = m_vServers[m_vServers.Count - 1];
			}
		}

		public void SetCallbacks(string sCallbackName, OktWebRequestCallback pCallback)
		{
			Callbacks[sCallbackName] = pCallback;
		}

		public StringCompressionUtility GetCompressionUtility()
		{
			return m_pCompressionUtility;
		}

		public void SetCompressionUtility(StringCompressionUtility pCompressionUtility)
		{
			m_pCompressionUtility = pCompressionUtility;
		}
		#endregion

		#region State
		/// <summary>
		/// Configured, a server selected, and online.
		/// </summary>
		public bool IsReady()
		{
			return m_pConfig != null && m_bOnline && !string.IsNullOrEmpty(m_pSelectedServer.GetServerUrl());
		}

		public void SetOnline()
		{
			m_bOnline = true;
		}

		public void SetOffline()
		{
			m_bOnline = false;
		}
		#endregion

		#region Requests
		/// <summary>
		/// Sends pData to the selected server; each callback gets the data and the response.
		/// </summary>
		public virtual OktWebRequest CallWebServer(OktWebRequestData pData, params OktWebRequestCallback[] pCallbacks)
		{
			RefreshServer(false);
			OktWebRequest pRequest = new OktWebRequest(pData, pCallbacks);
			pRequest.AddParameters(m_pConfig.lDefaultParams);
			GenerateSignature(pRequest);
			m_vRequests.Add(pRequest);
			if (pData.bShowLoading)
			{
				ShowLoadingScreen();
				ExecuteCallback(OktWSStandardCallback.OnShowLoadScreen, pData, null);
			}
			Send(pRequest, 0f);
			return pRequest;
		}

		/// <summary>
		/// Sends "#test" to the selected server; a passed reply sets the service online. False when
		/// there is no server to test.
		/// </summary>
		public bool TestServer(OktWebRequestCallback pCallback = null)
		{
			RefreshServer(false);
			if (string.IsNullOrEmpty(m_pSelectedServer.GetServerUrl()))
			{
				return false;
			}
			CallWebServer(new OktWebRequestData(TEST_ACT, null, false, false, false, 0, false, false), OnTestServerDone, pCallback);
			return true;
		}

		/// <summary>
		/// Stops the requests of sAct; their callbacks are not called.
		/// </summary>
		public void StopRequest(string sAct)
		{
			foreach (OktWebRequest pRequest in m_vRequests.Where(r => r.RequestData.sAct == sAct).ToList())
			{
				StopCoroutine(pRequest.m_pRoutine);
				m_vRequests.Remove(pRequest);
			}
		}

		public void StopAllRequests()
		{
			foreach (OktWebRequest pRequest in m_vRequests)
			{
				StopCoroutine(pRequest.m_pRoutine);
			}
			m_vRequests.Clear();
		}

		protected void Send(OktWebRequest pRequest, float fDelay)
		{
			pRequest.m_pRoutine = _Send(pRequest, fDelay);
			StartCoroutine(pRequest.m_pRoutine);
		}

		protected IEnumerator _Send(OktWebRequest pRequest, float fDelay)
		{
			OktWebRequestData pData = pRequest.RequestData;
			if (fDelay > 0f)
			{
				yield return new WaitForSeconds(fDelay);
			}

			string sCached = pData.bUseCache ? m_CacheManager.GetResponse(pData) : null;
			if (sCached != null)
			{
				// Callers note the returned request before its callbacks run.
				yield return null;
				pRequest.RequestResponse = new OktWebRequestResponse(pData.sAct, sCached, OktWebRequestResponseCode.Completed | OktWebRequestResponseCode.Passed);
				OnRequestResponseDone(pRequest);
				yield break;
			}

			pRequest.m_iAttempts++;
			WWW pWWW = new WWW(m_pSelectedServer.GetUrl(pData.sAct), CreateForm(pRequest));
			pRequest.WWW = pWWW;
			float fEnd = Time.realtimeSinceStartup + (pData.fTimeout > 0f ? pData.fTimeout : m_pConfig.fTimeout);
			while (!pWWW.isDone && Time.realtimeSinceStartup < fEnd)
			{
				yield return null;
			}

			if (!pWWW.isDone || pWWW.error != null)
			{
				string sError = pWWW.isDone ? ParseResponse(pWWW) : "Request timeout";
				pRequest.RequestResponse = new OktWebRequestResponse(pData.sAct, sError, OktWebRequestResponseCode.Error | OktWebRequestResponseCode.NotPassed);
				OnRequestError(pRequest);
				yield break;
			}

			string sResponse = ParseResponse(pWWW);
			JsonObjectHelper pJson = new JsonObjectHelper(sResponse);
			bool bPassed = pJson.IsInitialized() && pJson.GetBool("passed");
			pRequest.RequestResponse = new OktWebRequestResponse(pData.sAct, sResponse, OktWebRequestResponseCode.Completed | (bPassed ? OktWebRequestResponseCode.Passed : OktWebRequestResponseCode.NotPassed));
			OnRequestResponseReceived(pRequest);
			m_CacheManager.OnResponse(pData, pRequest.RequestResponse);
			OnRequestResponseDone(pRequest);
		}

		/// <summary>
		/// The POST form of a request: its parameters (or, encoded, their compressed JSON as
		/// "data") and, when signing is on, "sig".
		/// </summary>
		protected WWWForm CreateForm(OktWebRequest pRequest)
		{
			OktWebRequestData pData = pRequest.RequestData;
			WWWForm pForm = new WWWForm();
			string sParams = MiniJSON.JsonEncode(pData.lParams);
			if (m_pConfig.bEncodeEnabled && pData.bEncode && sParams.Length >= m_pConfig.fMinEncodeSize)
			{
				pForm.AddField(PARAM_ENCODED_DATA, GetCompressionUtility().Compress(sParams));
			}
			else
			{
				foreach (KeyValuePair<string, string> pParam in pData.lParams)
				{
					pForm.AddField(pParam.Key, pParam.Value);
				}
			}
			if (m_pConfig.bSignedRequestEnabled)
			{
				pForm.AddField(PARAM_SIGNATURE, pData.sSignature);
			}
			return pForm;
		}
		#endregion

		#region Signature
		/// <summary>
		/// The md5 (lower-case hex) of sRaw followed by the secret.
		/// </summary>
		public string GenerateSignature(string sRaw)
		{
			return m_pEncryption.ToMD5(sRaw + m_pConfig.sSecret);
		}

		/// <summary>
		/// Signs the request: the signature of "act&amp;key=value&amp;..." with the parameters in
		/// ordinal key order. Sets RequestData.sSignature and returns it.
		/// </summary>
		public string GenerateSignature(OktWebRequest pRequest)
		{
			OktWebRequestData pData = pRequest.RequestData;
			StringBuilder pRaw = new StringBuilder(pData.sAct);
			foreach (KeyValuePair<string, string> pParam in pData.lParams.OrderBy(p => p.Key, System.StringComparer.Ordinal))
			{
				pRaw.Append('&').Append(pParam.Key).Append('=').Append(pParam.Value);
			}
			pData.sSignature = GenerateSignature(pRaw.ToString());
			return pData.sSignature;
		}
		#endregion

		#region Hooks
		/// <summary>
		/// The body of a finished WWW, or its error.
		/// </summary>
		protected virtual string ParseResponse(WWW www)
		{
			return www.error ?? www.text;
		}

		/// <summary>
		/// Called with each reply before the cache and the callbacks see it; may change its code.
		/// </summary>
		protected virtual void OnRequestResponseReceived(OktWebRequest pRequest)
		{
		}

		/// <summary>
		/// No reply: sends again after the retry delay while the request allows, else finishes it.
		/// </summary>
		protected virtual void OnRequestError(OktWebRequest pRequest)
		{
			if (pRequest.CanAutoRetry())
			{
				ExecuteCallback(OktWSStandardCallback.OnRetry, pRequest.RequestData, pRequest.RequestResponse);
				Send(pRequest, m_pConfig.fRetryDelay);
			}
			else
			{
				OnRequestResponseDone(pRequest);
			}
		}

		/// <summary>
		/// Finishes a request: closes the loading screen if asked, then runs its callbacks.
		/// </summary>
		protected void OnRequestResponseDone(OktWebRequest pRequest)
		{
			m_vRequests.Remove(pRequest);
			if (pRequest.RequestData.bCloseLoading)
			{
				CloseLoadingScreen();
				ExecuteCallback(OktWSStandardCallback.OnCloseLoadScreen, pRequest.RequestData, pRequest.RequestResponse);
			}
			pRequest.ExecuteCallbacks();
			ExecuteCallback(OktWSStandardCallback.OnRequestFinish, pRequest.RequestData, pRequest.RequestResponse);
		}

		protected virtual void ShowLoadingScreen()
		{
		}

		protected virtual void CloseLoadingScreen()
		{
		}

		/// <summary>
		/// Runs the callback registered under eCallback's name, if any.
		/// </summary>
		protected void ExecuteCallback(OktWSStandardCallback eCallback, OktWebRequestData pData, OktWebRequestResponse pResponse)
		{
			OktWebRequestCallback pCallback;
			if (Callbacks.TryGetValue(eCallback.ToString(), out pCallback) && pCallback != null)
			{
				pCallback(pData, pResponse);
			}
		}

		private void OnTestServerDone(OktWebRequestData pRequest, OktWebRequestResponse pResponse)
		{
			if (pResponse.Passed())
			{
				SetOnline();
			}
			ExecuteCallback(OktWSStandardCallback.OnTestServer, pRequest, pResponse);
		}
		#endregion
	}
}
