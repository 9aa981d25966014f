namespace Dobble.Net
{
    public class GetPvpVideoRewardParameter : NetParameter
    {
        public int goldnum;
        public int experience;
    }
}
