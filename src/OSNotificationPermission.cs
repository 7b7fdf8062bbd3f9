/// <summary>
/// Notification permission states, running from not determined through denied to authorized.
/// </summary>
public enum OSNotificationPermission
{
    NotDetermined,
    Denied,
    Authorized 
}
