namespace Dobble.Net
{
    public class AiPVPGetAiInfoParameter : NetParameter
    {
        public string userId = string.Empty;
    }
}
