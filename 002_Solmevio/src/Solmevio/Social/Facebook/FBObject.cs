/*
 * Read-only holder for a Facebook object's id, title, type and creation time. Only FromJson fills
 * it, and ToJson is not supported and throws.
 */
using System;
using JsonFx.Json;
using UnityEngine;
using Solmevio.JSON;
using Solmevio.Types;

namespace Solmevio.Social.Facebook
{
	/// <summary>
	/// A wrapper class used by <c>FBApp</c> for storing properties of a membership object in Facebook.
	/// </summary>
	public class FBObject:IJsonObject
	{
		string m_sId;
		string m_sCreatedTime;
		string m_sTitle;
		string m_sType;
	
		public string Id {
			get { return m_sId; }
		}

		public string CreatedTime {
			get { return m_sCreatedTime; }
		}

		public string Title {
			get { return m_sTitle; }
		}

		public string Type {
			get { return m_sType; }
		}

		public string ToJson()
		{
			throw new NotImplementedException ();
		}

		public void FromJson (string sJson)
		{
			JsonObjectHelper pJson = new JsonObjectHelper (sJson);

			// If the text does not parse, every field keeps its previous value. Otherwise keys
			// that are absent fall back to null.
			if (pJson.IsInitialized ()) {
				m_sId = pJson.GetString ("id", null);
				m_sTitle = pJson.GetString ("title", null);
				m_sType = pJson.GetString ("type", null);
				m_sCreatedTime = pJson.GetString ("created_time", null);
			}

		}

		public override string ToString ()
		{
			// CreatedTime is not included in this text.
			return "Id: " + Id + " title:" + Title + " type:" + Type;
		}
	}
}
