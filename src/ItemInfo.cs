public class ItemInfo
{
    public string id;
    public string name;
    public int count;
    public ItemType type;
}
