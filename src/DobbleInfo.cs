public class DobbleInfo
{
    public string id;
    public int level;
    public bool isNew;
    public bool isEquipedOnce;

    public DobbleInfo(string id, int level)
    {
        this.id = id;
        this.level = level;
    }
}
