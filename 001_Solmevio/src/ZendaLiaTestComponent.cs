/*
 * Sets up ZendaLia in Start and draws a button panel on the left half of the screen, each button
 * calling into it. The buttons log in, list invitable friends, load the player's own picture into
 * a texture and post a feed. Results arrive through delegates passed with each call.
 */
using Solmevio.Social.Facebook;
using UnityEngine;
using Solmevio.Web; 

/// <summary>
/// Test panel for the ZendaLia social component, the game's Facebook (OktDirect.Facebook) with its
/// implementation set.
/// </summary>
public class ZendaLiaTestComponent : MonoBehaviour
{
	private ZendaLia m_pTest;
	[SerializeField] private UITexture m_pTexTest;
	private bool m_bStarted;
	void Start ()
	{
		// Init runs once at startup, and OnInit is called back with a result code and marks the
		// component started.
		m_pTest = OktDirect.Facebook;
		m_pTest.Init(OnInit);
	}
	void Update () {
	
	}

	void OnGUI()
	{
		// Each button is one seventh of the panel height, so the six buttons leave a seventh free
		// at the bottom.
		float fDivision = 7;
		Rect rect1 = new Rect(0, 10,  Screen.width/2, Screen.height/2 );
		GUI.Box(rect1, string.Empty);
		GUILayout.BeginArea(rect1);
		if ( GUILayout.Button("Login", GUILayout.Height(rect1.height/fDivision)) )
		{
			m_pTest.Login("user_friends,publish_actions", delegate(int result, string json) {return;} );
		}

		if ( GUILayout.Button("Test GetFriends", GUILayout.Height(rect1.height/fDivision)) )
		{
			m_pTest.GetFriendsModule().GetInvitableFriends( delegate(FBUserData[] friendsList) { if ( friendsList != null && friendsList.Length > 0 ) { for(int i=0;i<friendsList.Length;i++) Debug.Log("Friend:" + friendsList[i].ToJson());} });
		}
		if ( GUILayout.Button("Set profile picture", GUILayout.Height(rect1.height/fDivision)) )
		{
			// Requests data for "me" and starts an image download from the returned url into the
			// serialized texture's GameObject.
			m_pTest.GetPlayerFbInfo( 
				delegate(int result, FBUserData info)
					{
						ImageToDownload objToDownload = new ImageToDownload(m_pTexTest.gameObject, info.url);
						objToDownload.StartDownload();
					}, "me" );
		}
		if ( GUILayout.Button("Send Feed", GUILayout.Height(rect1.height/fDivision)) )
		{
			m_pTest.PostFeed(string.Empty, string.Empty, string.Empty, string.Empty, null);
		}
		if ( GUILayout.Button("Post to wall", GUILayout.Height(rect1.height/fDivision)) ) {}
		if ( GUILayout.Button("Get Permissions list", GUILayout.Height(rect1.height/fDivision)) ) {}
		GUILayout.EndArea();



		Rect rect2 = new Rect(Screen.width/2, 10,  Screen.width/2, Screen.height/2 );
		GUI.Box(rect2, string.Empty);
		GUILayout.BeginArea(rect1);
		GUILayout.EndArea();
	}

	private void OnInit(int result)
	{
		Debug.Log("started");
		m_bStarted = true;
	}
}
