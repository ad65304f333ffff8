using System;
using UnityEngine;
using System.Collections.Generic;
using Solmevio.JSON;
using Solmevio.Patterns;
using Solmevio.Types;

namespace Solmevio.Social.Facebook
{
	public class ZendaLiaObjectModule
	{
		protected ZendaLia m_pZendaLia;
		
		public ZendaLiaObjectModule(ZendaLia pZendaLia)
		{
			m_pZendaLia = pZendaLia;
		}
		
		~ZendaLiaObjectModule()
		{
			
		}

		#region Object Functions

		/// <summary>
		/// Sends an object to specific facebook friend via direct message
		/// </summary>
		/// <param name="vFacebookIds">Array of frineds facebook ids to send the object to</param>
		/// <param name="sObjectId">The ID of the object to send</param>
		/// <param name="sMessage">The message that will be showed in the friend's notification window.</param>
		public void SendObject( string sMessage, string sObjectId, string[] vFacebookIds, Action<string, string[]> delOnSendObject = null )
		{
			// Unlike the invite module, the callback is passed straight through, so concurrent
			// sends each keep their own callback.
			m_pZendaLia.GetRequestModule().SendRequest(OktFBRequestType.Sent, sMessage, sObjectId, vFacebookIds, delOnSendObject);
		}

		/// <summary>
		/// Asks specific facebook friends for an object via direct message
		/// </summary>
		/// <param name="vFacebookIds">Array of frineds facebook ids to ask the object from</param>
		/// <param name="sObjectId">The ID of the object to ask for</param>
		/// <param name="sMessage">The message that will be showed in the friend's notification window.</param>
		public void AskForObject(string sMessage, string sObjectId, string[] vFacebookIds, Action<string, string[]> delOnSendObject = null)
		{
			m_pZendaLia.GetRequestModule().SendRequest(OktFBRequestType.AskFor, sMessage, sObjectId, vFacebookIds, delOnSendObject);
		}

		public void AskForObject(string sMessage, string sObjectId, List<object> lFilters, Action<string, string[]> delOnSendObject = null)
		{
			m_pZendaLia.GetRequestModule().SendRequest(OktFBRequestType.AskFor, sMessage, sObjectId, lFilters, delOnSendObject);
		}

		/// <summary>
		/// Received objects are the requests of type Sent that are addressed to this user.
		/// </summary>
		public void GetObjectsReceived(Action<FBRequest[]> delGetObjectsReceived, bool bForceReloadRequests = true)
		{
			m_pZendaLia.GetRequestModule().GetRequestsOfType (OktFBRequestType.Sent, delGetObjectsReceived, bForceReloadRequests);
		}

		public void GetObjectsAsked(Action<FBRequest[]> delGetObjectsAsked, bool bForceReloadRequests = true)
		{
			m_pZendaLia.GetRequestModule().GetRequestsOfType (OktFBRequestType.AskFor, delGetObjectsAsked, bForceReloadRequests);
		}

		/// <summary>
		/// Gets the information of an object in facebook.
		/// </summary>
		/// <param name="sId">The ID of the object in facebook.</param>
		/// <param name="delOnGetObjectInfo">Callback to get the resulting data.</param>
		public void GetObjectInfo(string sId, Action<FBObject> delOnGetObjectInfo)
		{
			// sId is inserted into the path unescaped.
			m_pZendaLia.API ("/" + sId, 
			                        OktFBApiMethod.GET, 
			                        (string result, string error) => {	OnGetObjectInfo(result, error, delOnGetObjectInfo); }, 
			                        null);
		}
		
		private void OnGetObjectInfo( string result, string error, Action<FBObject> delOnGetObjectInfo )
		{
			// With no callback, the response is dropped without being parsed.
			if (delOnGetObjectInfo == null)
			{
				return;
			}
			if (string.IsNullOrEmpty (error)) {
				FBObject pObject = new FBObject();
				// FromJson leaves the fields null on bad JSON, so the callback can get an object
				// with a null Id instead of null.
				pObject.FromJson(result);
				delOnGetObjectInfo(pObject);
			} else {
				delOnGetObjectInfo(null);
			}
		}

		#endregion
	}
}
