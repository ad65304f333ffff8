/*
 * Fetches the current user's friends and invitable friends through ZendaLia's API call and turns
 * each Graph response into an FBUserData array for the caller. The regular friends list is cached
 * and reused when GetFriends is called with bReload false, while invitable friends are fetched
 * fresh each time. Entries that fail ParseFbData or have an empty name are dropped. When the API
 * reports an error, the callback receives null.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Solmevio.JSON;
using Solmevio.Patterns;
using Solmevio.Types;

namespace Solmevio.Social.Facebook
{
	public class ZendaLiaFriendsModule
	{
		protected ZendaLia m_pZendaLia;
		
		/// <summary>
		/// This is null until the first friends response arrives. Every callback replaces it with a
		/// new list, so after a failed fetch it is empty rather than null, and a later cached read
		/// then returns an empty array.
		/// </summary>
		private List<FBUserData> m_vFriendsListResult;

		public ZendaLiaFriendsModule(ZendaLia pZendaLia)
		{
			m_pZendaLia = pZendaLia;
		}

		~ZendaLiaFriendsModule()
		{
			
		}

		#region Friends functions

		/// <summary>
		/// Get the current friends list.
		/// </summary>
		/// <param name="delOnGetFriends">Del on get friends.</param>
		public void GetFriends( Action<FBUserData[]> delOnGetFriends, bool bReload = true )
		{
			// With bReload false, the cache is used only once a response has filled it; until then
			// a request is still sent.
			if (m_vFriendsListResult == null || bReload) {
				// Requests id, name and a 128x128 picture, the three keys ParseFbData requires for
				// an entry to count.
				string pPath = "/me/friends?fields=id,name,picture.height(128).width(128)";
				
				m_pZendaLia.API(pPath,
				                   OktFBApiMethod.GET,
				                   (string result, string error)=>
				                   {
					OnGetFriendsCallback(result, error,delOnGetFriends);
				},
				                   null);
			} else {
				// On the cached path the callback runs before GetFriends returns.
				delOnGetFriends(m_vFriendsListResult.ToArray());
			}
		}
		
		private void OnGetFriendsCallback( string result, string error,Action<FBUserData[]> delOnGetFriends)
		{
			m_vFriendsListResult = new List<FBUserData>();
			if (string.IsNullOrEmpty(error))
			{
				Log("Done fetching friends:" + result);
				Dictionary<string, object> dictionary = MiniJSON.Deserialize(result) as Dictionary<string, object>;
				
				if (dictionary.ContainsKey("data"))
				{
					var list = dictionary["data"] as List<object>;
					if (list != null)
					{
						foreach (var pFriend in list)
						{
							FBUserData pFriendObj = new FBUserData();
							bool validDataObject = pFriendObj.ParseFbData(pFriend as Dictionary<string, object>);
							
							if (!validDataObject)
							{
								LogError("Invalid Request data from friend");
							}
							else 
							{
								if (!string.IsNullOrEmpty(pFriendObj.name))
								{
									m_vFriendsListResult.Add(pFriendObj);
								}
							}
							
						}
					}
					
					if (delOnGetFriends != null)
					{
						delOnGetFriends(m_vFriendsListResult.ToArray());
					}
				}
				else
				{
					// A successful response without a "data" key is reported as null, while the
					// invitable-friends path reports an empty array in the same case.
					Log("Erro:" + error);
					if (delOnGetFriends != null)
					{
						delOnGetFriends(null);
					}
				}
			}
			else
			{
				Log("Error:" + error);
				if (delOnGetFriends != null)
				{
					delOnGetFriends(null);
				}
			}
		}


		/// <summary>
		/// Gets the invitable friends.
		/// </summary>
		/// <param name="delOnGetFriends">Del on get friends.</param>
		public void GetInvitableFriends( Action<FBUserData[]> delOnGetFriends)
		{
			// No fields are requested here, so an entry is kept only if the response already
			// carries picture, name and id.
			m_pZendaLia.API("/me/invitable_friends/", OktFBApiMethod.GET, (string result, string error) =>	{	OnGetInvitableFriendsCallBack(result, error, delOnGetFriends);}, null);

		}

		private void OnGetInvitableFriendsCallBack( string result, string error,Action<FBUserData[]> delOnGetFriends)
		{
			List<FBUserData> pFriendList = new List<FBUserData>();
			if (string.IsNullOrEmpty(error))
			{
				Log("Done fetching friends:" + result);
				Dictionary<string, object> dictionary = MiniJSON.Deserialize(result) as Dictionary<string, object>;
				Log("Checking Data");
				if (dictionary.ContainsKey("data"))
				{
					
					var list = dictionary["data"] as List<object>;
					Log("Checking Friends");
					if (list != null)
					{
						Log("Trying to parse friends:" + list.Count);
						foreach (var pFriend in list)
						{
							FBUserData pFriendObj = new FBUserData();
							bool validDataObject = pFriendObj.ParseFbData(pFriend as Dictionary<string, object>);
							if (!validDataObject)
							{
								Log("Invalid Request data from friend");
							}
							else
							{
								if (!string.IsNullOrEmpty(pFriendObj.name))
								{
									pFriendList.Add (pFriendObj);
								}
								else
								{
									Log("empty friend");
								}
							}
						}
						Log("Finished parsing the data");
					}
					
					
				}
				
				
				// This is reached even when "data" is missing or is not a list, and the caller
				// then gets an empty array.
				if (delOnGetFriends != null)
				{
					Log("Returning Friends:" + pFriendList.Count );
					delOnGetFriends (pFriendList.ToArray ());
				}
			}
			else
			{
				Log("Error:" + error);
				
				if (delOnGetFriends != null)
				{
					delOnGetFriends(null);
				}
			}
		}



		#endregion

		#region Private functions

		/// <summary>
		/// Log and LogError have empty bodies, so every message passed to them in this class is
		/// discarded.
		/// </summary>
		protected void Log(string s)
		{
		}
		
		protected void LogError(string s)
		{
		}
		#endregion


	}
}
