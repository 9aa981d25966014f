public class DobblePowerProperty : DobbleProperty
{
    public DobblePowerProperty()
    {
        id = string.Empty;
        level = 1;
        loadingBG = string.Empty;
    }

    public string id { get; set; }
    public int powerUpID { get; set; }
    public int level { get; set; }
    public bool isShowInCollection { get; set; }
    public int unlockArenaNum { get; set; }
    public string loadingBG { get; set; }
    public bool isActivated { get; set; }
    public bool isEquiped { get; set; }
}
