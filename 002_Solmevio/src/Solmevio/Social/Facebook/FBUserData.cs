/*
 * Plain name, id and picture-URL record for a Facebook user. It serialises to JSON through a
 * hashtable and loads either from JSON text or from an already-parsed Graph-style dictionary. The
 * default constructor sets every field to an empty string, so an unfilled instance has no nulls.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Solmevio.JSON;

namespace Solmevio.Social.Facebook
{
	public class FBUserData:IJsonObject
	{
		public string name;

		public string fbId;

		public string url;

		public FBUserData ()
		{
			fbId = string.Empty;
			name = string.Empty;
			url = string.Empty;
		}

		public FBUserData (string id, string sName, string sUrl)
		{
			fbId = id;
			name = sName;
			url = sUrl;
		}

		public System.Collections.Hashtable ToHashtable ()
		{
			System.Collections.Hashtable h = new System.Collections.Hashtable ();

			h ["name"] = name;
			// The key is "fbid", not "id"; FromJson accepts either key.
			h ["fbid"] = fbId;
			h ["url"] = url;
			
			return h;
		}

		public string ToJson ()
		{
			return MiniJSON.Serialize (ToHashtable ());
		}

		/// <summary>
		/// When a dictionary is parsed, "name" and either "id" or "fbid" must be present, or the indexer throws
		/// KeyNotFoundException. The picture URL is optional.
		/// </summary>
		public void FromJson (string sJson)
		{
			Dictionary<string, object> dictionary = MiniJSON.Deserialize (sJson) as Dictionary<string, object>;
			// The picture lookup happens first, so a nested picture.data.url, applied after the
			// top-level fields, overrides any top-level "url".
			Dictionary<string, object> dictionaryPic = (dictionary != null && dictionary.ContainsKey ("picture")) ? dictionary ["picture"] as Dictionary<string, object> : null;
			if (dictionary != null) {
				name = dictionary ["name"].ToString ();
				// "id" is preferred over "fbid", so Graph data and the text produced by ToJson
				// both load.
				fbId = (dictionary.ContainsKey ("id") ? dictionary ["id"] : dictionary ["fbid"]).ToString ();
				if (dictionary.ContainsKey ("url") && dictionary ["url"] != null) {
					url = dictionary ["url"].ToString ();
				}
			}
			// For example, if the JSON has both "url" and picture.data.url, url ends up holding
			// the picture.data.url value.
			if (dictionaryPic != null) {
				Dictionary<string, object> dictionaryPicData = dictionaryPic ["data"] as Dictionary<string, object>;
				if (dictionaryPicData != null) {
					url = dictionaryPicData ["url"].ToString ();
				}
			}
		}

		public bool ParseFbData (Dictionary<string, object> pUserData)
		{
			bool validDataObject = false;
			// It returns false and leaves all fields untouched unless picture, name and id are all
			// present.
			if (pUserData != null && pUserData.ContainsKey ("picture") && pUserData.ContainsKey ("name") && pUserData.ContainsKey ("id")) {
				name = pUserData ["name"].ToString ();
				fbId = pUserData ["id"].ToString ();
				Dictionary<string, object> dictionaryPic = pUserData ["picture"] as Dictionary<string, object>;
				Dictionary<string, object> dictionaryPicData = dictionaryPic ["data"] as Dictionary<string, object>;
				if (dictionaryPicData != null) {
					url = dictionaryPicData ["url"].ToString ();
				}
				// The data counts as valid even when picture has no "data" dictionary. In that
				// case url keeps whatever it held before.
				validDataObject = true;
			}
			return validDataObject;
		}
	}
}
