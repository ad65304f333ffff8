using System;
using OutsideServices;

/// <summary>
/// Registers this device for remote push notifications: its token from the push service, sent to
/// the push server at the given address with the game, the player and the language. Token keeps
/// the token once registered.
/// </summary>
public class OktRemotePushNotification
{
	#region Properties
	public string Token { get; private set; }
	#endregion

	#region Methods
	/// <summary>
	/// dOnDone gets (whether there was an error, the error).
	/// </summary>
	public void RegisterToken(int iGameId, string sPlayerId, string sLanguage, string sAddress, Action<bool, string> dOnDone)
	{
		string sToken = PushService.DeviceToken;
		PushService.Register(sAddress, sToken, new string[] { iGameId.ToString(), sPlayerId, sLanguage }, (bHasError, sError) =>
		{
			if (!bHasError)
			{
				Token = sToken;
			}
			if (dOnDone != null)
			{
				dOnDone(bHasError, sError);
			}
		});
	}
	#endregion
}
