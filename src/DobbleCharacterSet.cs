/*
 * Holds one character's display data, skill ID list and activation, equip and duel flags. It can
 * be built empty, from explicit values, from another instance or from a DobbleCharacterProperty.
 * Every constructor that receives a skill list copies it into a new List<int>, so later changes to
 * the caller's list do not reach this object, and a null source list stays null. ToString joins
 * the fields into a chain of short sentences.
 */
using System.Collections.Generic;

public class DobbleCharacterSet
{
    /// <summary>
    /// Text fields get the literal string "null" rather than a null reference, so ToString can call
    /// ToString on them without throwing; level and powerUpID stay 0.
    /// </summary>
    public DobbleCharacterSet()
    { 
        icon = string.Empty;
        id = "null";
        name = "null";
        description = "null";
        artAsset = "null"; 

        if (ownSkillID != null)
        {
            ownSkillID = new List<int>();
            ownSkillID.AddRange(ownSkillID);
        }
        else ownSkillID = null;

        isActivated = false;
        isEquiped = false;
    }


    /// <summary>
    /// icon, level, powerUpID and isDuelOnly are not set here and keep their defaults (null, 0, 0,
    /// false); the activation and equip flags always start false.
    /// </summary>
    public DobbleCharacterSet(string id, string name, string description, string artAsset, List<int> ownSkillID)
    {
        this.id = id;
        this.name = name;
        this.description = description;
        this.artAsset = artAsset;

        if (ownSkillID != null) 
        {
            this.ownSkillID = new List<int>();
            this.ownSkillID.AddRange(ownSkillID);
        }
        else this.ownSkillID = null;

        isActivated = false;
        isEquiped = false;
    }


    /// <summary>
    /// level and powerUpID are not copied from source and stay 0, while all three flags carry over.
    /// </summary>
    public DobbleCharacterSet(DobbleCharacterSet source) 
    {
        icon = source.icon;
        id = source.id;
        name = source.name;
        description = source.description;
        artAsset = source.artAsset; 

        if (source.ownSkillID != null)
        {
            ownSkillID = new List<int>();
            ownSkillID.AddRange(source.ownSkillID);
        }
        else ownSkillID = null;


        isActivated = source.isActivated;
        isEquiped = source.isEquiped;
        isDuelOnly = source.isDuelOnly;
    }


    /// <summary>
    /// This is the only constructor that fills level and powerUpID; the skill list is copied as in
    /// the others.
    /// </summary>
    public DobbleCharacterSet(DobbleCharacterProperty source)
    {
        icon = source.icon;
        id = source.id;
        level = source.level;
        powerUpID = source.powerUpID;
        name = source.name;
        description = source.description;
        artAsset = source.artAsset;

        if (source.ownSkillID != null)
        {
            ownSkillID = new List<int>();
            ownSkillID.AddRange(source.ownSkillID);
        }
        else ownSkillID = null;


        isActivated = source.isActivated;
        isEquiped = source.isEquiped;
        isDuelOnly = source.isDuelOnly;
    }


    public string icon { get; set; }
    public string id { get; set; }
    public int level { get; set; }
    public int powerUpID { get; set; }
    public string name { get; set; }
    public string description { get; set; }
    public string artAsset { get; set; }
    public List<int> ownSkillID { get; set; }
    public bool isActivated { get; set; }
    public bool isEquiped { get; set; }
    public bool isDuelOnly { get; set; }

    public override string ToString()
    {
        string breakLine = ". ";
        string str = "My name is " + id.ToString() + '-' + name.ToString() + breakLine;
        str += "I can " + description.ToString() + breakLine;

        str += "I own skill: ";
        // The null check sits in the loop condition, so a null list prints the label with nothing
        // after it. Each ID is followed by ". ", so [3, 7] gives "3. 7. ".
        for(int i=0;ownSkillID != null && i<ownSkillID.Count;i++)
            str += ownSkillID[i].ToString() + breakLine;
        if (isActivated)
            str += "I am activated" + breakLine;
        if (isEquiped)
            str += "I am equiped" + breakLine;
        
        return str;
    }
}
