public class InventoryItem
{
    public string uid;
    public string id;
    public int count;
}
