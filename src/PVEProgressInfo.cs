public class PVEProgressInfo
{
    public int chapter;
    public int level;
    public int missionId;
    public bool locked = true;
    public int score;
    public int star;
    public int starRecord;
    public int itemCount;
    public int comboCount;
}
