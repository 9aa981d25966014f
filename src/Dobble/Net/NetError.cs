namespace Dobble.Net
{
    public class NetError
    {
        public string error;
        public string message;
        public string status;
        public int httpCode;
        public ErrorCode code;

        public NetError(string error, string message, string status, int httpCode, ErrorCode code)
        {
            this.error = error;
            this.message = message;
            this.status = status;
            this.httpCode = httpCode;
            this.code = code;
        }

        public override string ToString()
        {
            return string.Format("{0} ({1}): {2}", code, (int)code, message);
        }
    }
}
