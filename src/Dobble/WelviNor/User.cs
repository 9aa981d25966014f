namespace Dobble.WelviNor
{
    // A WelviNor (PlayReal) account.
    public class User
    {
        public string userid = string.Empty;
        public string username = string.Empty;
        public string token = string.Empty;
    }
}
