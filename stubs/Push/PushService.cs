// Stand-in for remote push notifications: the platform's push provider and the push server the game
// registers with. Nothing is sent here: the provider hands out one token for this device, and the
// server accepts every registration, remembers it (Registrations) and answers at once without error.
using System;
using System.Collections.Generic;

namespace OutsideServices
{
	public static class PushService
	{
		public static readonly string DeviceToken = Guid.NewGuid().ToString("N");

		/// <summary>Each registration: the server address, the token, then the fields sent with it.</summary>
		public static readonly List<string[]> Registrations = new List<string[]>();

		/// <summary>Registers sToken with the push server at sAddress; dOnDone gets (error?, error text).</summary>
		public static void Register(string sAddress, string sToken, string[] vFields, Action<bool, string> dOnDone)
		{
			List<string> vEntry = new List<string> { sAddress, sToken };
			vEntry.AddRange(vFields);
			Registrations.Add(vEntry.ToArray());
			dOnDone?.Invoke(false, null);
		}
	}
}
