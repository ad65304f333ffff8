/*
 * Declares what a Facebook back end must provide: login, initialization and user-id state, plus
 * login, logout, app requests, API calls, feed posts and app invites. Every method returns void,
 * so results reach the caller only through the optional callback delegates.
 */
using UnityEngine;
using System.Collections.Generic;
using Solmevio.Social.Facebook;
using Solmevio.Types;

namespace Solmevio.Social.Facebook
{
	public interface IFBImplementation
	{
    	///
    	/// Properties
    	///

    	bool IsLoggedIn{
        	get;
    	}

    	bool IsInitialized{
        	get;
    	}

    	void ActivateApp ();

    	string UserId{
        	get;
    	}
		///
		/// Methods
		///
		void Init( System.Action initDelegate, System.Action<bool> onHideUnityDelegate = null, string authResponse = "" );
		void Logout ();
		void Login( string permissions, System.Action<string, string> loginDelegate = null);
		
		/// <summary>
		/// The overloads differ in their second and third parameters: a recipient array here,
		/// against actionType and objectId strings. Optional arguments that are left out default to
		/// null or to empty strings.
		/// </summary>
		void AppRequest( string message, string[] to = null, List<object> filters = null, string[] excludeIds = null, int? maxRecipients = null, string data = "", string title = "", System.Action<string, string> callback = null);
		void AppRequest( string message, string actionType, string objectId, List<object> filters = null, string[] excludeIds = null, int? maxRecipients = null, string data = "", string title = "", System.Action<string, string> callback = null);
    		
    	void AppRequest( string message, string actionType, string objectId, string[] to, string data = "", string title = "", System.Action<string, string> callback = null);
		/// <summary>
		/// These two API overloads differ only in the callback type, so passing a bare null as the
		/// callback is ambiguous and needs a cast.
		/// </summary>
		void API(string endpoint, OktFBApiMethod method, System.Action<string, string> callback, WWWForm wwwform = null );
    	void API(string endpoint, OktFBApiMethod method, System.Action<Texture2D, string> callback, WWWForm wwwform = null);
		void Feed( string contentUrl = "", string contentTitle = "", string contentDescription = "", string pictureUrl = "", System.Action<bool, string, string> callback = null );
    	void AppInvite( string appLinkUrl, string appImageUrl = "", System.Action<bool, string, string> callback = null );
	}

}
