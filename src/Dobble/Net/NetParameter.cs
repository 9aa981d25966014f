namespace Dobble.Net
{
    public class NetParameter
    {
        public NetParameter()
        {
        }
    }
}
