/*
 * Read-only wrapper for an incoming Facebook request. It is filled from a Hashtable, or from a
 * JSON string that is parsed and routed through FromHashtable. The sender becomes an FBUserData
 * with a constructed picture URL. GetRequestType reads a "type" field from the JSON nested in
 * Data. ToJson and ToHashtable throw NotImplementedException.
 */
using System;
using UnityEngine;
using System.Collections;
using Solmevio.JSON;
using Solmevio.Utils.Extensions;
using Solmevio.Types;

namespace Solmevio.Social.Facebook
{
	/// <summary>
	/// A wrapper class used by <c>ZendaLia</c> for storing properties of a membership request in Facebook.
	/// </summary>
	public class FBRequest:IHashtableObject
	{
		string m_sId;
		FBUserData m_pFrom;
		string m_sCreatedTime;
		string m_sMessage;
		string m_sData;

		public string Id {
			get { return m_sId; }
		}
		

		public string CreatedTime {
			get { return m_sCreatedTime; }
		}

		public string Message {
			get { return m_sMessage; }
		}

		public string Data {
			get { return m_sData; }
		}

		public FBUserData From {
			get { return m_pFrom; }
		}

		public string ToJson ()
		{
			throw new NotImplementedException ();
		}


		/// <summary>
		/// Gets the type of the object.
		/// </summary>
		/// <returns>The request type stored in the wrapper.</returns>
		public OktFBRequestType GetRequestType ()
		{
			// The result stays Default when Data is null, does not parse, lacks "type", or names
			// no enum member. Enum.Parse here is case-sensitive, so a value that differs only in
			// case also gives Default, because its exception is swallowed.
			OktFBRequestType requestType = OktFBRequestType.Default;

			if (Data != null) {
				JsonObjectHelper sDataJson = new JsonObjectHelper (Data);
				
				if (sDataJson.IsInitialized ()) {
					string type = sDataJson.GetString ("type", null);
					if (!string.IsNullOrEmpty (type)) {
						try {
							requestType = (OktFBRequestType)Enum.Parse (typeof(OktFBRequestType), type);
						} catch(Exception) {

						}
					}
				}
			}

			return requestType;
		}

		public void FromHashtable (Hashtable pHash)
		{
			JsonObjectHelper pJson = new JsonObjectHelper (pHash);
			
			if (pJson.IsInitialized ()) {
				m_sId = pJson.GetString ("id", null);
				m_sCreatedTime = pJson.GetString ("created_time", null);
				m_sMessage = pJson.GetString ("message", null);
				m_sData = pJson.GetString ("data", null);

				// From stays null when the hashtable has no usable "from" entry, which is why
				// ToString checks From before reading its name.
				JsonObjectHelper pFrom = new JsonObjectHelper (pJson.GetHastable ("from"));
				if (pFrom.IsInitialized ()) {
					// The picture URL is built from the sender's id and not read from the payload.
					string picUrl = "http://graph.facebook.com/" + pFrom.GetString ("id", null) + "/picture?type=large";

					m_pFrom = new FBUserData (pFrom.GetString ("id", null), pFrom.GetString ("name", null), picUrl);
				}
			}
			
		}

		public Hashtable ToHashtable ()
		{
			throw new NotImplementedException ();
		}

		public void FromJson (string sJson)
		{
			JsonObjectHelper sHashJson = new JsonObjectHelper (sJson);
			if (sHashJson.IsInitialized ()) {
				FromHashtable (sHashJson.ToHashtable ());
			}
		}

		public override string ToString ()
		{
			return "Request id: " + m_sId + " from " + (From != null ? From.name : null) + " Message:" + Message;
		}

		public void Dump ()
		{
			UnityEngine.Debug.Log (ToString ());
		}
	}
}
