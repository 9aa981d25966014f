// The device's local notifications. No notification centre runs here: nothing is scheduled, so there is nothing to cancel.
public class LocalNotificationManager : MonoSingleton<LocalNotificationManager>
{
    public void CancelNotification(int id)
    {
        Debugger.Log(string.Format("cancel local notification {0}", id));
    }
}
