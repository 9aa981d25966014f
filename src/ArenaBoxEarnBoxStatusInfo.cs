public class ArenaBoxEarnBoxStatusInfo
{
    public int arenID;
    public int boxIndex;
    public bool isOpenning;
    public long nextPickTime;
}
