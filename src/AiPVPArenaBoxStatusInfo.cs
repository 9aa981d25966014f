public class AiPVPArenaBoxStatusInfo
{
    public string boxId;
    public long nextPickTime;
    public int nextNeedStar;
    public int boxNum;
    public bool cooldown;
}
