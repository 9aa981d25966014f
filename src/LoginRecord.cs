// The account this device last logged into.
public class LoginRecord
{
    public string internalId = string.Empty;
}
