/*
 * Wraps Facebook app requests: it fetches one request, deletes one, lists /me/apprequests, sends
 * requests and filters them by type. Each public call hands a lambda to the implementation, and
 * that lambda passes the raw reply to a handler that parses the JSON and calls the caller's
 * delegate. GetRequestsOfType stores the last unfiltered list in m_vRequests and can serve later
 * calls from it without a new fetch.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using Solmevio.Trigger;
using Solmevio.Types;
using Solmevio.JSON;

namespace Solmevio.Social.Facebook
{
	public class ZendaLiaRequestModule
	{
		/// <summary>
		/// Copied from the owner in the constructor, so this module keeps using the implementation
		/// that was set when it was first created.
		/// </summary>
		protected IFBImplementation m_pFBImpl = null;
		protected ZendaLia m_pZendaLia = null;

		/// <summary>
		/// Last list stored by OnGetRequestsOfType; a failed load stores null, and that forces a
		/// reload on the next call.
		/// </summary>
		protected FBRequest[] m_vRequests = null;
		private OktFBRequestType m_eCurrentFilter;
		//----------------------------------------------------------------------------/
		public ZendaLiaRequestModule(ZendaLia pZendaLia)
		{
			m_pZendaLia = pZendaLia;
			m_pFBImpl = pZendaLia.GetFBImplementation();
		}
		//----------------------------------------------------------------------------/
		~ZendaLiaRequestModule()
		{
		}
		//----------------------------------------------------------------------------/
		public void GetRequestInfo(string sRequestId, Action<FBRequest> delOnGetRequestInfo)
		{
			m_pFBImpl.API("/" + sRequestId, OktFBApiMethod.GET, 
				(result, error) => 
				{
					OnGetRequestInfo(result, error, delOnGetRequestInfo);
				}, null);
		}
		//----------------------------------------------------------------------------/
		private void OnGetRequestInfo(string result, string error, Action<FBRequest> delOnGetRequestInfo)
		{
			// The network call has already been made by this point; a null delegate only means its
			// reply is ignored.
			if(delOnGetRequestInfo == null)
				return;

			if(string.IsNullOrEmpty(error))
			{
				FBRequest pRequest = new FBRequest();
				pRequest.FromJson(result);
				delOnGetRequestInfo(pRequest);
			}
			else
			{
				delOnGetRequestInfo(null);
			}
		}
		//----------------------------------------------------------------------------/
		public void DeleteRequest(string sRequestIdToDelete, Action<string, bool> delOnDeleteRequest)
		{
			m_pFBImpl.API("/" + sRequestIdToDelete, OktFBApiMethod.DELETE, 
				(result, error) => 
				{
					OnDeleteRequest(sRequestIdToDelete, result, error, delOnDeleteRequest);
				}, null);
		}
		//----------------------------------------------------------------------------/
		public void OnDeleteRequest(string sRequestIdToDelete, string result, string error, Action<string, bool> delOnDeleteRequest)
		{
			if(delOnDeleteRequest == null)
				return;

			if(string.IsNullOrEmpty(error))
			{
				// Only a parsed reply with "success" true reports true; parse failures, a false
				// flag and API errors all report false, and each case echoes the request id.
				JsonObjectHelper pJsonResult = new JsonObjectHelper(result);
				if(pJsonResult.IsInitialized())
				{
					if(pJsonResult.GetBool("success"))
					{
						delOnDeleteRequest(sRequestIdToDelete, true);
					}
					else
					{
						delOnDeleteRequest(sRequestIdToDelete, false);
					}
				}
				else
				{
					delOnDeleteRequest(sRequestIdToDelete, false);
				}
				
			}
			else
			{
				delOnDeleteRequest(sRequestIdToDelete, false);
			}
		}
		//----------------------------------------------------------------------------/
		public void GetAppRequests(Action<FBRequest[]> delOnGetRequests)
		{
			m_pFBImpl.API("/me/apprequests", OktFBApiMethod.GET, 
				(result, error) => 
				{
					OnGetAppRequests(delOnGetRequests, result, error);
				}, null);
		}
		//----------------------------------------------------------------------------/
		private void OnGetAppRequests(Action<FBRequest[]> delOnGetRequests, string result, string error)
		{
			if(delOnGetRequests == null)
				return;

			if(string.IsNullOrEmpty(error))
			{
				List<FBRequest> vRequests = new List<FBRequest>();
				JsonObjectHelper pResult = new JsonObjectHelper(result);
				// Each element of "data" is read as a Hashtable; a missing array gives an empty
				// result rather than null, and null is returned only on an API error.
				ArrayList vDataArray = pResult.ToArray("data");

				if(vDataArray != null)
				{
					foreach(Hashtable dataHash in vDataArray)
					{
						FBRequest pRequest = new FBRequest();
						pRequest.FromHashtable(dataHash);
						vRequests.Add(pRequest);
					}
				}
				delOnGetRequests(vRequests.ToArray());	
			}
			else
			{
				delOnGetRequests(null);
			}
			delOnGetRequests = null;
		}
		//----------------------------------------------------------------------------/
		public void SendRequest(string sMessage, string sObjectId, string[] vFacebookIds, Action<string, string[]> delOnSendObject = null)
		{
			// This overload tags the request with the Sent type name and sends no data payload.
			m_pFBImpl.AppRequest(sMessage, OktFBRequestType.Sent.ToString(), sObjectId, vFacebookIds, null, string.Empty, 
						(result, error) => 
						{
							OnAppRequestSent(result, error, delOnSendObject);	
						});
		}
		//----------------------------------------------------------------------------/
		public void SendRequest(OktFBRequestType eType, string sMessage, string sObjectId, string[] vFacebookIds, Action<string, string[]> delOnSendObject = null)
		{

			// The payload records type and object, e.g. Sent with object "123" serializes to
			// {"type":"Sent","object":"123"}.
			Dictionary<string, string> vMessage = new Dictionary<string, string>();
			vMessage.Add("type", eType.ToString());
			vMessage.Add("object", sObjectId);

			// The data carries eType, while the second argument stays the Sent name, unlike the
			// filter overload below.
			m_pFBImpl.AppRequest(sMessage, OktFBRequestType.Sent.ToString(), sObjectId, vFacebookIds, Solmevio.JSON.MiniJSON.Serialize(vMessage), string.Empty, 
						(result, error) => 
						{
							OnAppRequestSent(result, error, delOnSendObject);	
						});
		}
		//----------------------------------------------------------------------------/
		public void SendRequest(OktFBRequestType eType, string sMessage, string sObjectId, List<object> lFilters, Action<string, string[]> delOnSendObject = null)
		{

			Dictionary<string, string> vMessage = new Dictionary<string, string>();
			vMessage.Add("type", eType.ToString());
			vMessage.Add("object", sObjectId);

			// Here eType is passed directly, and recipients come from lFilters rather than an
			// explicit id list.
			m_pFBImpl.AppRequest(sMessage, eType.ToString(), sObjectId, lFilters, null, null, Solmevio.JSON.MiniJSON.Serialize(vMessage), string.Empty, 
						(result, error) => 
						{
							OnAppRequestSent(result, error, delOnSendObject);	
						});
		}
		//----------------------------------------------------------------------------/
		public FBRequest[] FilterRequests(FBRequest[] vRequests, OktFBRequestType eType)
		{
			List<FBRequest> vFilteredRequests = new List<FBRequest>();
			// vRequests must not be null.
			foreach(FBRequest pRequest in vRequests)
			{
				// Any matches every request; other types keep only requests whose own type is
				// equal.
				if(eType == OktFBRequestType.Any || pRequest.GetRequestType() == eType)
				{
					vFilteredRequests.Add(pRequest);
				}
			}

			return vFilteredRequests.ToArray();
		}
		//----------------------------------------------------------------------------/
		public void GetRequestsOfType(OktFBRequestType eType, Action<FBRequest[]> delOnLoadRequests, bool bForceReloadRequests = true)
		{
			// Reloading is the default; a cached list is used only when bForceReloadRequests is
			// false and a list exists.
			if(m_vRequests == null || bForceReloadRequests)
			{
				GetAppRequests((FBRequest[] vRequests) =>
				{
					OnGetRequestsOfType(delOnLoadRequests, vRequests, eType);
				});
			}
			else
			{
				OnGetRequestsOfType(delOnLoadRequests, m_vRequests, eType);
			}
		}
		//----------------------------------------------------------------------------/
		protected void OnGetRequestsOfType(Action<FBRequest[]> delOnLoadRequests, FBRequest[] vRequests, OktFBRequestType eType)
		{
			// The cache is replaced even by null, which makes the next call fetch again.
			m_vRequests = vRequests;

			// The delegate is called without a null check, unlike the other handlers here. A failed
			// load is reported as null.
			delOnLoadRequests(vRequests != null ? FilterRequests(vRequests, eType) : null);

		}
		//----------------------------------------------------------------------------/
		protected void OnAppRequestSent(string result, string error, Action<string, string[]> delOnAppRequestSent)
		{
			if(delOnAppRequestSent == null)
				return;
			
			if(string.IsNullOrEmpty(error))
			{
				JsonObjectHelper pResult = new JsonObjectHelper(result);
				if(pResult.IsInitialized())
				{
					// Passes the new request id and the "to" recipient ids; if the reply does not
					// parse, the delegate is not called at all.
					delOnAppRequestSent(pResult.GetString("request", null), pResult.ToStringArray("to"));
				}
			}
			else
			{
				// Errors report the literal "Error" as the request id, with no recipients.
				delOnAppRequestSent("Error", null);
			}
			delOnAppRequestSent = null;
		}
		//----------------------------------------------------------------------------/
		private void OnGetAppRequests(FBRequest[] vRequests)
		{
			m_vRequests = vRequests;
		}
	}
}
