namespace Dobble.Net
{
    public class NetResult
    {
        public NetResult()
        {
        }
    }
}
