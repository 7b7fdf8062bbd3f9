using UnityEngine;

/// <summary>
/// Starts OneSignal once on Start and routes opened notifications to a static handler, so no
/// instance state is touched by the callback.
/// </summary>
public class NotificationManager : MonoBehaviour
{
    
    static OneSignal.NotificationOpened notificationOpenedCallback;
    // Start is called before the first frame update
    void Start()
    {
        // The app id here is a literal placeholder value passed straight through.
        OneSignal.StartInit("YOUR_ONESIGNAL_APP_ID")
        .HandleNotificationOpened( HandleNotificationOpened)
        .EndInit();

        OneSignal.inFocusDisplayType = OneSignal.OSInFocusDisplayOption.Notification;
    }

    // Gets called when the player opens the notification.
    static void HandleNotificationOpened(OSNotificationOpenedResult result){
    }
}
