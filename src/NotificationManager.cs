using System;

// Push notifications. No push service runs on this device: Initialize registers nothing, the app is never
// opened from a notification and the device has no push id.
public class NotificationManager : MonoSingleton<NotificationManager>
{
    public void Initialize()
    {
    }

    public void GetBootNotificationInfo(Action<BootNotificationInfo> onResult)
    {
        onResult(null);
    }

    public void GetRemoteNotificationId(Action<string> onResult)
    {
        onResult(null);
    }

    // A push to another player's device: there is no push service here, so it is only logged.
    public void PostNotification(string notificationId, string message)
    {
        Debugger.Log(string.Format("Notification to {0}: {1}", notificationId, message));
    }
}
