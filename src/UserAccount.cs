public class UserAccount
{
    public string id = string.Empty;
    public string username = string.Empty;
    public string password = string.Empty;
    public bool authenticated;
}
