public class UserAccount
{
    public string id = string.Empty;
    public string username = string.Empty;
    [System.Text.Json.Serialization.JsonIgnore] // not written to the profile file on the device
    public string password = string.Empty;
    public bool authenticated;
}
