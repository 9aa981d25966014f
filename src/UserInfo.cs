public class UserInfo
{
    public string nickname = string.Empty;
    public string iconId = string.Empty;
    public string iconUrl = string.Empty;
}
