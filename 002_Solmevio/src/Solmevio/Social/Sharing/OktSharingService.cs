/*
 * Wraps NativeSharing with one channel string per OktSharingMode. Each IsXAvailable asks
 * NativeSharing about its channel, and each ShareByX checks the matching IsXAvailable before
 * calling Share with the text.
 */
using System;
using OutsideServices;

namespace Solmevio.Social.Sharing
{
	/// <summary>
	/// Sharing through the device's share sheets (NativeSharing), one channel per OktSharingMode. The
	/// result callbacks are not called: a share returns whether the sheet opened.
	/// </summary>
	public class OktSharingService : IOktSharingImplementation
	{
		#region Methods
		public bool IsEmailAvailable()
		{
			// The channel is named by the enum member's ToString, so renaming a member changes the
			// string NativeSharing receives.
			return NativeSharing.IsAvailable(OktSharingMode.MAIL.ToString());
		}

		public bool IsFacebookAvailable()
		{
			return NativeSharing.IsAvailable(OktSharingMode.FACEBOOK.ToString());
		}

		public bool IsSMSAvailable()
		{
			return NativeSharing.IsAvailable(OktSharingMode.SMS.ToString());
		}

		public bool IsTwitterAvailable()
		{
			return NativeSharing.IsAvailable(OktSharingMode.TWITTER.ToString());
		}

		public bool IsWhatsAppAvailable()
		{
			return NativeSharing.IsAvailable(OktSharingMode.WHATS_APP.ToString());
		}

		public bool ShareByEmail(string sMessage, string sSubject, bool isHtml, string[] vRecipients, string[] vCCRecipients = null, string[] vBCCRecipients = null, string[] vAttachmentPaths = null, bool bAttachScreenshot = false, Action<string> dResultCallback = null)
		{
			// The && short-circuits, so Share is never called for an unavailable channel and the
			// method returns false.
			return IsEmailAvailable() && NativeSharing.Share(OktSharingMode.MAIL.ToString(), sMessage);
		}

		public bool ShareByFacebook(string sMessage, string sURL, string[] vImagePaths = null, bool bAttachScreenshot = false, Action<string> dResultCallback = null)
		{
			// Share takes a single string, so the URL goes into the same text as the message,
			// after one space.
			return IsFacebookAvailable() && NativeSharing.Share(OktSharingMode.FACEBOOK.ToString(), sMessage + " " + sURL);
		}

		public bool ShareBySMS(string sMessage, string sRecipient, Action<string> dResultCallback = null)
		{
			return IsSMSAvailable() && NativeSharing.Share(OktSharingMode.SMS.ToString(), sMessage);
		}

		public bool ShareByTwitter(string sMessage, string sURL = null, string[] vImagePaths = null, bool bAttachScreenshot = false, Action<string> dResultCallback = null)
		{
			// A null string concatenates as empty in C#, so with the default null sURL the text is
			// the message plus one trailing space.
			return IsTwitterAvailable() && NativeSharing.Share(OktSharingMode.TWITTER.ToString(), sMessage + " " + sURL);
		}

		public bool ShareByWhatsApp(string sMessage, string[] vImagePaths = null, bool bAttachScreenshot = false, Action<string> dResultCallback = null)
		{
			return IsWhatsAppAvailable() && NativeSharing.Share(OktSharingMode.WHATS_APP.ToString(), sMessage);
		}
		#endregion
	}
}
