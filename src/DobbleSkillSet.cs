/// <summary>
/// Holds one skill's display data, level, selectable kind, and activation, equip and slot state. It
/// can be built empty, from explicit values, from another instance or from a DobbleSkillProperty.
/// Unset numbers use -1, and ToString writes the fields as a chain of short sentences.
/// </summary>
public class DobbleSkillSet
{
    /// <summary>
    /// -1 marks id, level, selectable and equipedSlot as unset; name and description stay null.
    /// </summary>
    public DobbleSkillSet()
    {
        id = -1;
        level = -1;
        name = null; 
        description = null;
        selectable = -1;
        isActivated = false;
        isEquiped = false;
        equipedSlot = -1;
    }


    /// <summary>
    /// icon is left null, and the state fields start unset as in the empty constructor.
    /// </summary>
    public DobbleSkillSet(int skillID, int level, string name, string description)
    {
        id = skillID;
        this.level = level;
        this.name = name;
        this.description = description;
        selectable = -1;
        isActivated = false;
        isEquiped = false;
        equipedSlot = -1;
    }


    /// <summary>
    /// Copies every field, icon included.
    /// </summary>
    public DobbleSkillSet(DobbleSkillSet souce) 
    {
        icon = souce.icon;
        id = souce.id;
        level = souce.level;
        name = souce.name;
        description = souce.description;
        selectable = souce.selectable;
        isActivated = souce.isActivated;
        isEquiped = souce.isEquiped;
        equipedSlot = souce.equipedSlot;
    }


    public DobbleSkillSet(DobbleSkillProperty souce)
    {
        icon = souce.icon;
        id = souce.id;
        level = souce.level;
        name = souce.name;
        description = souce.description;
        selectable = souce.selectable;
        isActivated = souce.isActivated;
        isEquiped = souce.isEquiped;
        equipedSlot = souce.equipedSlot;
    }


    public string icon { get; set; }
    public int id { get; set; }
    public int level { get; set; }
    public string name { get; set; }
    public string description { get; set; }
    public int selectable { get; set; }
    public bool isActivated { get; set; }
    public bool isEquiped { get; set; }
    public int equipedSlot { get; set; }

    public override string ToString()    
    {
        string breakLine = ". ";
        // name and description are read through ToString, so both must be non-null when this runs.
        string str = "My name is " + id.ToString() + '-' + name.ToString() + breakLine;
        str += "I'm " + level.ToString() + " level old" + breakLine;
        str += "I can " + description.ToString() + breakLine;

        // selectable 0 reads as active and 1 as passive; any other value, such as the default -1,
        // adds nothing.
        if (selectable == 0)
            str += "Im an active power" + breakLine;
        else if (selectable == 1)
            str += "Im an passive power" + breakLine;
        if (isActivated)
            str += "I am activated" + breakLine;
        if (isEquiped)
            str += "I am equiped" + breakLine;

        return str;
    }
}
