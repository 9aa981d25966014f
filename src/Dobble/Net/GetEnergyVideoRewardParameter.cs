namespace Dobble.Net
{
    public class GetEnergyVideoRewardParameter : NetParameter
    {
        public int energy;
        public int currentEnergy;
    }
}
