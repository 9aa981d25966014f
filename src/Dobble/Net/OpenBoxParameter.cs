namespace Dobble.Net
{
    public class OpenBoxParameter : NetParameter
    {
        public string id = string.Empty;
        public string uid = string.Empty;
    }
}
