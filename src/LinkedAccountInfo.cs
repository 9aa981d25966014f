// The logged-in account's ids: PlayFab, and the WelviNor (PlayReal) and Facebook accounts linked to it.
public static class LinkedAccountInfo
{
    public static string playfabId = string.Empty;
    public static string displayName = string.Empty;
    public static string playrealId = string.Empty;
    public static string playrealName = string.Empty;
    public static string facebookId = string.Empty;
    public static string facebookName = string.Empty;
}
