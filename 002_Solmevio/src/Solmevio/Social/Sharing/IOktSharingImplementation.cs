using UnityEngine;

namespace Solmevio.Social.Sharing {
    /// <summary>
    /// Channels a share can go through, each matched by an availability check below.
    /// </summary>
    public enum OktSharingMode{
        MAIL,
        WHATS_APP,
        TWITTER,
        FACEBOOK,
        SMS
    }

    /// <summary>
    /// Each channel pairs an availability query with a share call; check availability before
    /// sharing.
    /// </summary>
    public interface IOktSharingImplementation {

        bool IsEmailAvailable ();
        bool IsFacebookAvailable ();
        bool IsSMSAvailable ();
        bool IsTwitterAvailable ();
        bool IsWhatsAppAvailable ();

        /// <summary>
        /// Shares the by email.
        /// You may not change the message text in publicly distributed apps. If your users do change it anyway, you may not send them prefilled with a message.
        /// </summary>
        /// <returns><c>true</c>, if by email was shared, <c>false</c> otherwise.</returns>
        /// <param name="sMessage">Message.</param>
        /// <param name="sSubject">Subject of the mail</param>
        /// <param name="isHtml">If set to <c>true</c> body will be HTML.</param>
        /// <param name="vRecipients">Mail recipients.</param>
        /// <param name="vCCRecipients">Mail CC recipients.</param>
        /// <param name="vBCCRecipients">Mail BCC recipients.</param>
        /// <param name="vAttachmentPaths">Paths of the image to attach.</param>
        /// <param name="bAttachScreenshot">Set to true if you want to attach a screenshot.</param>
        /// <param name="dResultCallback">Callback delegate that returns a string with the result of the sharing operation.</param>
        bool ShareByEmail (string sMessage, string sSubject, bool isHtml, string[] vRecipients, string[] vCCRecipients = null, string[] vBCCRecipients = null, string[] vAttachmentPaths = null, bool bAttachScreenshot = false, System.Action<string> dResultCallback = null);

        /// <summary>
        /// Shares the by Facebook.
        /// You may do not change the user's default message. If you must change the default message, you must do so only if users request it.
        /// An image with dimensions of 1168 x 712 (at least), will be rendered as links in Wall posts.
        /// Apps cannot include referral links in prefilled messages.
        /// Use Feed Dialog to pre-publish stories in an updated app installation.
        /// </summary>
        /// <returns><c>true</c>, if operation was successful <c>false</c> otherwise.</returns>
        /// <param name="sMessage">Message.</param>
        /// <param name="sURL">URL to be shared on Facebook.</param>
        /// <param name="vImagePaths">Paths to the images to attach to the Wall post. </param>
        /// <param name="bAttachScreenshot">Set to true if you want to attach a screenshot.</param>
        /// <param name="dResultCallback">Callback delegate that returns a string with the result of the sharing operation.</param>
        bool ShareByFacebook (string sMessage, string sURL, string[] vImagePaths = null, bool bAttachScreenshot = false, System.Action<string> dResultCallback = null);

        /// <summary>
        /// Shares the by SMS.
        /// You may not change the message text in publicly distributed apps. If your users do change it anyway, you may not send them prefilled with a message.
        /// </summary>
        /// <returns><c>true</c>, if operation was successful<c>false</c> otherwise.</returns>
        /// <param name="sMessage">Message.</param>
        /// <param name="sRecipient">The recipient of the SMS.</param>
        /// <param name="dResultCallback">Callback delegate that returns a string with the result of the sharing operation.</param>
        bool ShareBySMS (string sMessage, string sRecipient, System.Action<string> dResultCallback = null);

        /// <summary>
        /// Shares the by twitter.
        /// You may not autopost to Twitter, or auto-share content through any other social networking service.
        /// Each Tweet must be initiated by a user gesture (e.g. clicking or tapping a button) that must clearly signify the user's intent to Tweet.
        /// You may not include more than four Hashtags in Tweets.
        /// Content attached should not be larger than 3MB and must have .jpg .gif .png extension.
        /// </summary>
        /// <returns><c>true</c>, if operation was successful <c>false</c> otherwise.</returns>
        /// <param name="sMessage">Message.</param>
        /// <param name="sURL">URL to be shared on Twitter.</param>
        /// <param name="vImagePaths">Paths to the images to attach to the Wall post. </param>
        /// <param name="bAttachScreenshot">Set to true if you want to attach a screenshot.</param>
        /// <param name="dResultCallback">Callback delegate that returns a string with the result of the sharing operation.</param>
        bool ShareByTwitter (string sMessage, string sURL, string[] vImagePaths = null, bool bAttachScreenshot = false, System.Action<string> dResultCallback = null);

        /// <summary>
        /// Shares the by WhatsApp.
        /// Because WhatsApp asks the user to use it with their phone number, prefilled messages are not allowed.
        /// Content attached should not be larger than 3MB and must have .jpg .gif .png extension.
        /// </summary>
        /// <returns><c>true</c>, if operation was successful<c>false</c> otherwise.</returns>
        /// <param name="sMessage">Message.</param>
        /// <param name="vImagePaths">Paths to the images to attach to the Wall post. </param>
        /// <param name="bAttachScreenshot">Set to true if you want to attach a screenshot.</param>
        /// <param name="dResultCallback">Callback delegate that returns a string with the result of the sharing operation.</param>
        bool ShareByWhatsApp (string sMessage, string[] vImagePaths = null, bool bAttachScreenshot = false, System.Action<string> dResultCallback = null);
    }
}
