namespace Dobble.Net
{
    public class GetPVEChapterRewardsParameter : NetParameter
    {
        public string chapterId = string.Empty;
        public string boxId = string.Empty;
    }
}
