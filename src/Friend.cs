/// <summary>
/// Plain data records: Friend holds one player's profile fields and source, and Error carries a
/// message.
/// </summary>
public class Friend
{
    public string name;
    public string userid;
    public string internalId;
    public int duelPoint;
    public int level;
    public string icon;
    public EFriendSource EfriendSouce;  // 记录是自有账户开户，非facebook好友
}


public class Error
{
    public Error()
    {
        message = string.Empty;
    }

    public Error(string message)
    {
        // Null and empty input both store string.Empty, so message is never null.
        if ( string.IsNullOrEmpty(message) )
        {
            this.message = string.Empty;
        }
        else
        {
            this.message = message;
        }
    }
    public string message { get; internal set; }
}
