// The push notification the app was opened from.
public class BootNotificationInfo
{
    public string notificationType = string.Empty;

    public override string ToString()
    {
        return notificationType;
    }
}
