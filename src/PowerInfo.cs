public class PowerInfo
{
    public string id;
    public int level;
    public bool isNew;
    public bool isEquipedOnce;

    public PowerInfo(string id, int level)
    {
        this.id = id;
        this.level = level;
    }
}
