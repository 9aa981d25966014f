/// <summary>
/// Holds one form's configuration: asset to load, group root, and managed, resident and scene
/// flags.
/// </summary>
public class UIFormTemplateInfo
{
    public UIFormTemplateInfo()
    {
    }

    public string ID = string.Empty;
    public string assetName = string.Empty;
    public EGroup group = EGroup.DIALOG;
    public bool isManaged = true;
    public bool isResident = false;
    public bool isScene = false;   
}
