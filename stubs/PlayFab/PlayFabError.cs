// Stands in for PlayFab's SDK error: the failure of a client call, with its code.
namespace PlayFab
{
    public enum PlayFabErrorCode
    {
        Unknown = 1,
        NotAuthenticated = 4,
        InvalidParams = 1000,
        AccountNotFound = 1001,
        InvalidUsernameOrPassword = 1003,
        InvalidUsername = 1007,
        UsernameNotAvailable = 1009,
        AccountAlreadyLinked = 1011,
        AccountNotLinked = 1014,
        ItemNotFound = 1047,
        NameNotAvailable = 1058,
        InsufficientFunds = 1059,
        InvalidFacebookToken = 1062,
        InvalidReceipt = 1064,
        CloudScriptNotFound = 1123,
        IdentifierAlreadyClaimed = 1186,
        IdentifierNotLinked = 1187,
        CustomIdNotLinked = 1218,
    }

    public class PlayFabError
    {
        public int HttpCode;
        public string HttpStatus;
        public PlayFabErrorCode Error;
        public string ErrorMessage;

        public override string ToString()
        {
            return string.Format("{0} ({1}): {2}", Error, (int)Error, ErrorMessage);
        }
    }
}
