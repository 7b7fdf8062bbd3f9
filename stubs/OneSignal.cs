// Stand-in for the OneSignal push notification SDK: no push service is reached and no notification
// arrives; starting it is printed through Debug.Log.
using UnityEngine;

public class OneSignal
{
    public delegate void NotificationOpened(OSNotificationOpenedResult result);

    public enum OSInFocusDisplayOption { None, InAppAlert, Notification }

    public static OSInFocusDisplayOption inFocusDisplayType = OSInFocusDisplayOption.InAppAlert;

    public static UnityBuilder StartInit(string appId) => new UnityBuilder { appId = appId };

    public class UnityBuilder
    {
        internal string appId;
        internal NotificationOpened notificationOpened;

        public UnityBuilder HandleNotificationOpened(NotificationOpened handler)
        {
            notificationOpened = handler;
            return this;
        }

        public void EndInit() => Debug.Log("OneSignal: started for " + appId + (notificationOpened == null ? "" : ", opened notifications handled"));
    }
}

/// <summary>What the player opened; no notification arrives here, so it has no content.</summary>
public class OSNotificationOpenedResult { }
