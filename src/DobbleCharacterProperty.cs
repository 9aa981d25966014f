/*
 * Holds one character's data: text and asset keys, level, owned skill and trick id lists, and
 * flags for activation, equipping and duel-only use. The default constructor sets the strings to
 * empty values and the lists to empty lists, so ToString can read them without null checks. The
 * copy constructor gives the new object its own lists, so changing them leaves the source
 * untouched. ToString builds a sentence-style summary from these values.
 */
using System.Collections.Generic;

public class DobbleCharacterProperty : DobbleProperty
{
	/// <summary>
	/// Backing fields for the three flag properties, whose accessors only get and set.
	/// </summary>
	private bool _isDuelOnly;
	private bool _isActivated;
	private bool _isEquiped;

	public DobbleCharacterProperty()
	{
		id = string.Empty;
		level = 1;
		name = string.Empty;
		description = string.Empty;
		previewDesc = string.Empty;
		icon = string.Empty;
		artAsset = string.Empty;
		uniSklt = string.Empty;
		loadingBG = string.Empty;
		ownSkillID = new List<int>();
		ownTrickID = new List<int>();
		isReadyPowerUp = false;
		unlockArenaNum = 0;
		isActivated =false;
		isEquiped = false;
	}

	public DobbleCharacterProperty(DobbleCharacterProperty source)
	{
		id				= source.id;
		level			= source.level;
		name			= source.name;
		description		= source.description;
		previewDesc		= source.previewDesc;
		icon			= source.icon;
		artAsset		= source.artAsset;
		uniSklt			= source.uniSklt;
		loadingBG		= source.loadingBG;
		powerUpID		= source.powerUpID;
		if(ownSkillID !=null)
			ownSkillID = null;
		// A fresh list keeps the copy from sharing the source's list, and a null source list gives
		// an empty one.
		ownSkillID = new List<int>();
		if(source.ownSkillID != null)
			ownSkillID.AddRange(source.ownSkillID);

		if(ownTrickID != null)
			ownTrickID = null;
		ownTrickID = new List<int>();
		if(source.ownTrickID != null)
			ownTrickID.AddRange(source.ownTrickID);

		isReadyPowerUp	= source.isReadyPowerUp;
		unlockArenaNum = source.unlockArenaNum;
		isActivated		= source.isActivated;
		isEquiped		= source.isEquiped;
		isDuelOnly      = source.isDuelOnly;
	}

	public string id{ get; set; }
	public int level{ get; set; }
	public string name{ get; set; }
	public string description{ get; set; }
	public string previewDesc{ get; set; }
	public string icon{ get; set; }
	public string artAsset{ get; set; }
	public string uniSklt{ get; set; }

	public int powerUpID{ get;set; }
	public List<int> ownSkillID{ get; set; }
	public List<int> ownTrickID{ get; set; }
	public bool isReadyPowerUp{ get;set; }
	public bool isShowInCollection {get;set; }
	public int unlockArenaNum{ get; set; }

	public bool isDuelOnly
	{
		get{
			return _isDuelOnly;
		}
		set
		{
			_isDuelOnly = value;
		}
	}

	public string loadingBG{ get; set; }

	public bool isActivated
	{
		get
		{
			return _isActivated;
		}
		set
		{
			_isActivated = value;
		}
	}

	public bool isEquiped
	{
		get
		{
			return _isEquiped;
		}
		set
		{
			_isEquiped = value;
		}
	}


	public override string ToString()
	{
		string enter = ". ";
		
		string textInfo = "My name is " + id.ToString() + '-' + name.ToString() + enter;
		textInfo += "I'm "+  level.ToString() + " level old" + enter;
		textInfo += "I can " +  description.ToString() + enter;
		
		
		textInfo += "I own skill: ";
		// Every skill id gets its own ". " separator, so the list [3,5] adds "3. 5. ", and an
		// empty list leaves only the heading.
		for(int i = 0 ; i < ownSkillID.Count ; i++)
		{
			textInfo += ownSkillID[i].ToString() + enter;
		}
		
		if(isActivated == true)
		{
			textInfo += "I am activated" + enter;
		}
		
		if(isEquiped == true)
		{
			textInfo += "I am equiped" + enter;
		}
		
		return textInfo;
	}
}
