namespace Dobble.Net
{
    public class LoginParameter : NetParameter
    {
        public string username = string.Empty;
        public string password = string.Empty;
    }
}
