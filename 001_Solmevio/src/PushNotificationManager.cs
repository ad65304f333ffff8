using Solmevio.Patterns;
using UnityEngine;

/// <summary>
/// Manages the game's push notifications, avoiding bloated code in GameManager
/// </summary>
public class PushNotificationManager : MonoBehaviour
{
    /// <summary>
    /// When the app starts/restarts
    /// </summary>
    protected void Start()
    {
        // DontDestroyOnLoad keeps this object, and so its pause callbacks, alive across scene
        // loads. Unity applies it only to root GameObjects, so this component must not sit under a
        // parent.
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// When the app is paused
    /// </summary>
    /// <param name="bPaused">True when the app paused, false when it resumed</param>
    protected void OnApplicationPause(bool bPaused)
    {
        if (!bPaused)
        {
        }
    }

    /// <summary>
    /// On Android it clears all notifications created by this app and cancels all scheduled notifications
    /// This clears the StatusBar, but not the notifications that are currently resting in the PN tray in the phone itself.
    /// </summary>
    public static void CancelAllLocalNotifications()
    {
        // Every public member here is static, so it can run before Start or after this object is
        // gone; none of them touches the component instance.
        NotificationServices.CancelAllLocalNotifications();
    }

    /// <summary>
    /// Clear local notifications
    /// </summary>
    public static void ClearLocalNotifications()
    {
    }

    /// <summary>
    /// Schedule a game PN
    /// </summary>
    /// <param name="dDuration">The value in seconds from now</param>
    /// <param name="sText">The PN text</param>
    /// <param name="sName">The PN name (optional)</param>
    public static void SchedulePN(double dDuration, string sText, string sName = null)
    {
    }

    /// <summary>
    /// Schedule a game PN
    /// </summary>
    /// <param name="iId">The ID for this notification</param>
    /// <param name="iDuration">The duration in seconds from now</param>
    /// <param name="sTitle">The title of this notification</param>
    /// <param name="sText">The PN text</param>
    public static void SchedulePN(int iId, long iDuration, string sTitle, string sText)
    {
        // The same iId is the value CancelPushNotificationById takes, so a caller must keep it to
        // cancel this notification later. iDuration counts seconds from now, not an absolute time.
        NotificationServices.ScheduleNotification(iId, iDuration, sTitle, sText, true, true, true);
    }

    /// <summary>
    /// Cancel a game PN by it's android ID
    /// </summary>
    /// <param name="iAndroidNotificationId">Android PN ID</param>
    public static void CancelPushNotificationById(int iAndroidNotificationId)
    {
        NotificationServices.CancelNotification(iAndroidNotificationId);
    }

    /// <summary>
    /// Cancel a Push Notification by it's text
    /// </summary>
    /// <param name="pText">The PN text</param>
    public static void CancelPushNotificationByText(string pText)
    {
    }

    /// <summary>
    /// Cancel a PN by it's name
    /// </summary>
    /// <param name="sName">The name of the PN</param>
    /// <returns>True if it was cancelled, false if not found</returns>
    public static bool CancelPushNotificationByName(string sName)
    {
        return false;
    }

    /// <summary>
    /// Updates the PN badge order
    /// </summary>
    public static void BadgeOrderUpdate()
    {
    }

    /// <summary>
    /// Reset the PN badge order
    /// </summary>
    public static void BadgeOrderReset()
    {
    }

    /// <summary>
    /// Clears the badge counter AND the notifications on the notification tray
    /// </summary>
    public static void ClearApplicationBadge()
    {
    }
}
