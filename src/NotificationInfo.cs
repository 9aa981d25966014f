using System;

// A local notification: its text and when it shows.
public class NotificationInfo
{
    public string title = string.Empty;
    public string message = string.Empty;
    public DateTime date;
}
