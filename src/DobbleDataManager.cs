/*
 * Reads four XML tables (the power map, characters, power-ups and tricks), taking each text from
 * ResourceManager and falling back to Resources, and parses them into dictionaries keyed by string
 * id or by an id/level pair. UpdateConfig then applies the current UserProfile to those parsed
 * entries, setting activated, equipped, slot and level flags; after AutoEquip, any first-run
 * defaults are written back into the profile. Load must run before any getter, because every query
 * reads the dictionaries it creates. SaveEquip writes an equip choice into the profile and then
 * reruns UpdateConfig, so the flags follow the profile. Getters hand out copies or wrapper sets
 * rather than the stored objects.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;

/// <summary>
/// Reached elsewhere as MonoSingleton&lt;DobbleDataManager&gt;.instance, as
/// GetLevelUpAvailableDobbleCount itself does. All config and flag state lives in the dictionaries
/// below and is shared by every method.
/// </summary>
public class DobbleDataManager : MonoSingleton<DobbleDataManager>
{
    #region object member
    //state
    public enum EDobbleDataState
    {
        /// <summary>
        /// UN_KNOWN is the first member, so it is what dataState holds before Load runs.
        /// </summary>
        UN_KNOWN,
        LOADING,        //set state till all xml loaded
        FAILED,         //parse xml file failed
        READY_TO_SHOW,  //parse complete successful, ready to show information
    }
    /// <summary>
    /// Written only by LoadXml and UpdateDobbleData. Callers read it through DataState to know
    /// whether the dictionaries may be queried.
    /// </summary>
    private EDobbleDataState dataState;
    public EDobbleDataState DataState { get { return dataState; } }

    //player's current dobble id-property pair
    [SerializeField]//deserialize in editor
    public Dictionary<string, DobbleCharacterProperty> dobbleCharacterDictionary { get; set; }
    //power's string id-powerup id pair
    public Dictionary<string, int> dobblePowerDictionary { get; set; }
    //power's level-property pair
    public Dictionary<Skill_ID_Level, DobbleSkillProperty> dobblePowerUpDictionary { get; set; }
    //trick's level-property parir
    public Dictionary<Trick_ID_Level, DobbleTrickProperty> dobbleTrickDictionary { get; set; }

    #endregion
    /// <summary>
    /// Replaces every dictionary with a new empty one, so calling Load again drops the parsed data
    /// and all flags before reloading. The numbers passed to the constructors are initial
    /// capacities, not limits.
    /// </summary>
    public void Load()
    {
        //dobble xml config common code

        dobbleCharacterDictionary = new Dictionary<string, DobbleCharacterProperty>(12);
        dobblePowerUpDictionary = new Dictionary<Skill_ID_Level, DobbleSkillProperty>(212);
        dobbleTrickDictionary = new Dictionary<Trick_ID_Level, DobbleTrickProperty>(50);
        dobblePowerDictionary = new Dictionary<string, int>(12);

        // Holds only the level-1 entry of each power-up id. ParsePowerUpConfig fills it, and
        // GetAllSkillSet lists one set per power-up from it.
        collectionPowerDic = new Dictionary<int, DobbleSkillProperty>(23);

        // Keyed by the string id from the power map. It carries collection data such as lock,
        // arena and background, and UpdateConfig sets its level and flags.
        dobblePowerDictionaryForCollection = new Dictionary<string, DobblePowerProperty>(12);
        
        // Unity runs a coroutine up to its first yield inside StartCoroutine, and all of LoadXml's
        // work happens before its only yield. So the data is parsed and dataState is set by the
        // time Load returns.
        StartCoroutine(LoadXml());
    }

    /// <summary>
    /// Fetches the four texts, parses power-ups first, then tricks, characters and the power map,
    /// and applies the profile only if parsing succeeded.
    /// </summary>
    private IEnumerator LoadXml()
    {
        dataState = EDobbleDataState.LOADING;

        // Holds the outcome of the last parse run. Each later assignment overwrites the one before
        // it, so the trick and character results don't reach the final check.
        bool isSuccess = false;
        //read powerMap.xml
        string skillIDMapContent = MonoSingleton<ResourceManager>.instance.GetAssetDirectly<string>(powerMap, true);
        // A null result from ResourceManager falls back to a TextAsset from Resources under the
        // same name.
        if (skillIDMapContent == null)
        {
            // If the resource is missing here too, Load returns null and reading .text throws
            // outside any try block. The coroutine then stops with dataState still LOADING.
            skillIDMapContent = Resources.Load<TextAsset>(powerMap).text;
        }

        //read dobble's content,path="Resources/GameConfigs/DobbleCharacter.xml"
        string dobblePropertyContent = MonoSingleton<ResourceManager>.instance.GetAssetDirectly<string>(dobblePropXmlPath, true);
        if (dobblePropertyContent == null)
        {
            dobblePropertyContent = Resources.Load<TextAsset>(dobblePropXmlPath).text;
        }
        
        //read power's content,path="Resources/GameConfigs/DobblePowerup.xml"
        string dobbleSkillContent = MonoSingleton<ResourceManager>.instance.GetAssetDirectly<string>(dobblePowerXmlPath, true);
        if (dobbleSkillContent == null)
        {
            dobbleSkillContent = Resources.Load<TextAsset>(dobblePowerXmlPath).text;
        }
        
        //read trick's content,path="Resources/GameConfigs/DobbleTrick.xml"
        string dobbleTrickContent = MonoSingleton<ResourceManager>.instance.GetAssetDirectly<string>(dobbleTrickXmlPath, true);
        if (dobbleTrickContent == null)
        {
            dobbleTrickContent = Resources.Load<TextAsset>(dobbleTrickXmlPath).text;
        }

        //load power and trick first

        //parse power's content
        isSuccess = ParsePowerUpConfig(dobbleSkillContent);
        // Tricks, characters and the power map are parsed only when the power-up table parsed.
        // Otherwise the state goes straight to FAILED.
        if (isSuccess)
        {
            isSuccess = ParseTrickConfig(dobbleTrickContent);
            //parse dobble's content
            isSuccess = ParseCharacterConfig(dobblePropertyContent);
            isSuccess = ParsePowerConfig(skillIDMapContent);

        }

        if (isSuccess)
        {
            // Applies the player's profile only after every table is in place, because
            // UpdateConfig looks up characters, power-ups and the power map together.
            UpdateConfig();
            dataState = EDobbleDataState.READY_TO_SHOW;
            Debugger.Log("DobbleDataManager.cs:LoadXml()--> Dobble's data load successful");
        }
        else
        {
            // On failure the dictionaries keep whatever entries were added before the exception,
            // and UpdateConfig is not run.
            dataState = EDobbleDataState.FAILED;
            Debug.LogError("DobbleDataManager.cs:LoadXml()--> Dobble's data load failed");
        }
        
        // The single yield comes after all work is done, so the coroutine finishes on its next
        // resume without doing more.
        yield return 0;
    }

    /// <summary>
    /// Builds one DobbleSkillProperty per child of the root element, keyed by its ID and Level
    /// attributes. Any exception, such as a missing attribute, a bad number or a duplicate ID/Level
    /// pair, is logged and turned into false. Entries added before the exception stay in the
    /// dictionaries.
    /// </summary>
    private bool ParsePowerUpConfig(string content)
    {
        //define
        StringReader reader = null;
        try
        {
            //read in from xml as string
            reader = new StringReader(content);
            XmlDocument xmlDoc = new XmlDocument();
            // With no resolver, external DTDs and entities referenced by the XML are not fetched
            // while loading.
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(reader);

            //dataset
            XmlNode powerTable = xmlDoc.LastChild;//DobblePowerup

            //get all nodes of <DobblePowerUp>.ps: or .ChildNodes
            foreach (XmlNode powerNode in powerTable.ChildNodes)
            {
                // LastChild is taken as the table element, so nothing may follow the root element.
                // A comment or other non-element child inside the table has null Attributes, and
                // reading ["ID"] from it throws and fails the whole parse.
                DobbleSkillProperty skillProperty = new DobbleSkillProperty();
                //parse the content of the attribute
                skillProperty.id = ConvertToInt(powerNode.Attributes["ID"].Value);
                skillProperty.level = ConvertToInt(powerNode.Attributes["Level"].Value);

                //fill in powerProperty from all informations of <COOLDOWN>, <NAME> .etc
                foreach (XmlNode propertyNode in powerNode.ChildNodes)
                {
                    //set corresponding property 
                    switch (propertyNode.Name)
                    {
                        case "CharacterID": skillProperty.characterID = ConvertToString(propertyNode.InnerText); break;
                        // Name and Description hold localization keys, and the stored value is
                        // what LocalizationManager.Get returns for that key.
                        case "Name": skillProperty.name = LocalizationManager.Get(ConvertToString(propertyNode.InnerText)); break;
                        case "Description": skillProperty.description = LocalizationManager.Get(ConvertToString(propertyNode.InnerText)); break;
                        case "Selectable": skillProperty.selectable = ConvertToInt(propertyNode.InnerText); break;
                        case "Icon": skillProperty.icon = ConvertToString(propertyNode.InnerText); break;
                        case "ArtAsset": skillProperty.castVFX = ConvertToString(propertyNode.InnerText); break;
                        case "LevelUpGold": skillProperty.levelUpGold = ConvertToInt(propertyNode.InnerText); break;
                        case "LevelUpCard": skillProperty.levelUpCard = ConvertToInt(propertyNode.InnerText); break;
                        case "LevelUpReward": skillProperty.levelUpReward = ConvertToInt(propertyNode.InnerText); break;
                        case "InitialState": skillProperty.initialSkillState = ConvertToESkillState(propertyNode.InnerText); break;
                        case "Cooldown": skillProperty.cooldown = ConvertToFloat(propertyNode.InnerText); break;
                        case "Block": skillProperty.block = ConvertToFloat(propertyNode.InnerText); break;
                        case "CastDuration": skillProperty.castDuration = ConvertToFloat(propertyNode.InnerText); break;
                        case "CastCooldown": skillProperty.castCooldown = ConvertToFloat(propertyNode.InnerText); break;
                        case "CastNumber": skillProperty.castNumber = ConvertToInt(propertyNode.InnerText); break;
                        case "BuffDuration": skillProperty.buffDuration = ConvertToFloat(propertyNode.InnerText); break;
                        // A comma list is split without trimming, so "a, b" yields "a" and " b".
                        case "PowerParameterOne": skillProperty.powerParameters = ConvertToString(propertyNode.InnerText).Split(','); break;
                        case "PowerParameterName": skillProperty.powerParameterNames = ConvertToString(propertyNode.InnerText).Split(','); break;
                        case "ScoreRate": skillProperty.scoreRate = ConvertToFloat(propertyNode.InnerText); break;
                        case "AttackPower":skillProperty.attackPower = ConvertToFloat(propertyNode.InnerText);break;
                        case "DobbleStar":skillProperty.dobbleStar = ConvertToInt(propertyNode.InnerText);break;
                        default: break;
                    }
                }
                // Selectable 0 gives ACTIVE and 1 gives PASSIVE. A missing Selectable becomes -1
                // and so NULL_TYPE.
                skillProperty.skillType = ConvertToESkillType(skillProperty.selectable);
                // Runs after all child nodes are read, because the cast type is chosen from
                // cooldown, block, castNumber and castCooldown together.
                skillProperty.skillCastType = ConvertToESkillCastType(skillProperty);
                //save it in current dictionary
                Skill_ID_Level skillIDLevel = new Skill_ID_Level(skillProperty.id, skillProperty.level);
                // Dictionary.Add throws on a repeated ID/Level pair. That exception is caught
                // below and makes the parse return false.
                dobblePowerUpDictionary.Add(skillIDLevel, skillProperty);
                if (skillProperty.level == 1)
                {
                    // Only level 1 goes into the collection map, so a power-up that has no level-1
                    // row never appears in GetAllSkillSet. A second level-1 row with the same ID
                    // throws on Add.
                    collectionPowerDic.Add(skillProperty.id, skillProperty);
                }
            }
            return true;
        }
        catch (System.Exception e)
        {
            Debug.LogWarning("Failed reading Unit xml file content while parse skill's data." + e);
            return false;
        }
    }

    /// <summary>
    /// Same pattern as ParsePowerUpConfig, keyed by Trick_ID_Level. Duplicate pairs, missing
    /// attributes or bad numbers make it return false.
    /// </summary>
    private bool ParseTrickConfig(string content)
    {
        //define
        StringReader reader = null;
        try
        {
            //read in from xml as string
            reader = new StringReader(content);
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(reader);
            
            //dataset
            XmlNode trickTable = xmlDoc.LastChild;//DobbleTrick

            //get all nodes of <DobbleTrick>.ChildNodes, ps: trickNode is <ID>
            foreach (XmlNode trickNode in trickTable.ChildNodes)
            {
                DobbleTrickProperty trickProperty = new DobbleTrickProperty();
                //parse the content of the attribute
                trickProperty.id = ConvertToInt(trickNode.Attributes["ID"].Value);
                trickProperty.level = ConvertToInt(trickNode.Attributes["Level"].Value);

                //fill in powerProperty from all informations of <SymbolNeeded>, ~<Duration>, <NAME> .etc
                foreach (XmlNode propertyNode in trickNode.ChildNodes)
                {
                    switch (propertyNode.Name)
                    {
                        case "Name": trickProperty.name = LocalizationManager.Get(ConvertToString(propertyNode.InnerText)); break;
                        case "Description": trickProperty.description = LocalizationManager.Get(ConvertToString(propertyNode.InnerText)); break; 
                        case "SymbolNeeded": trickProperty.trickSymbolNum = ConvertToInt(propertyNode.InnerText); break;
                        case "Duration": trickProperty.duration = ConvertToFloat(propertyNode.InnerText); break;
                        case "TrickPara": trickProperty.trickPara = ConvertToFloat(propertyNode.InnerText); break;
                        case "AITimeMulti":trickProperty.aiTimeMulti = ConvertToFloat(propertyNode.InnerText);break;
                        case "ParameterName": trickProperty.parameterNames = ConvertToString(propertyNode.InnerText).Split(','); break;
                        default: break;
                    }
                }

                //save it in current dictionary
                Trick_ID_Level trickIDLevel = new Trick_ID_Level(trickProperty.id, trickProperty.level);
                // Repeated ID/Level pairs throw here and end the parse as a failure.
                dobbleTrickDictionary.Add(trickIDLevel, trickProperty);
            }
            return true;
        }
        catch (System.Exception e)
        {
            Debug.LogWarning("Failed reading Unit xml file content while parse trick's data." + e);
            return false;
        }
    }

    /// <summary>
    /// Builds one DobbleCharacterProperty per element, keyed by its string ID attribute. On any
    /// exception it clears the character dictionary and returns false.
    /// </summary>
    private bool ParseCharacterConfig(string content)
    {
        //try read xml file
        StringReader reader = null;
        try
        {
            reader = new StringReader(content);
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(reader);
            // As in the other parsers, the last node of the document must be the table element.
            XmlNode dobbleTable = xmlDoc.LastChild;// DobbleCharacter
            //for all dobbles in xml
            foreach (XmlNode dobbleNode in dobbleTable.ChildNodes)
            {
                DobbleCharacterProperty dobbleProperty = new DobbleCharacterProperty();
                //parse the content of the attribute
                dobbleProperty.id = ConvertToString(dobbleNode.Attributes["ID"].Value);

                //fill in dobbleProperty from all informations
                foreach (XmlNode propertyNode in dobbleNode.ChildNodes)
                {
                    //set corresponding property 
                    switch (propertyNode.Name)
                    {
                        case "Name": dobbleProperty.name = LocalizationManager.Get(ConvertToString(propertyNode.InnerText)); break;
                        case "Description":dobbleProperty.description = LocalizationManager.Get(ConvertToString(propertyNode.InnerText));break;
                        case "PreviewTxt":dobbleProperty.previewDesc = ConvertToString(propertyNode.InnerText);break;
                        case "Icon":dobbleProperty.icon = ConvertToString(propertyNode.InnerText);break;
                        case "ArtAsset":dobbleProperty.artAsset = ConvertToString(propertyNode.InnerText);break;
                        case "UniSklt":dobbleProperty.uniSklt = ConvertToString(propertyNode.InnerText);break;
                        // The same text feeds both a list and a single int. A comma list such as
                        // "3,7" parses as a list, but Convert.ToInt32 then throws on it, so a
                        // successful parse needs a single number here. An empty value gives an
                        // empty list and powerUpID -1.
                        case "PowerUpID":
                            dobbleProperty.ownSkillID = ConvertToListInt(propertyNode.InnerText);
                            dobbleProperty.powerUpID = ConvertToInt(propertyNode.InnerText);
                            break;
                        case "TrickID":dobbleProperty.ownTrickID = ConvertToListInt(propertyNode.InnerText);break;
                        // The IsLocked text goes through ConvertToBool, so "1" stores true in
                        // isShowInCollection and anything else stores false.
                        case "IsLocked":dobbleProperty.isShowInCollection = ConvertToBool(propertyNode.InnerText);break;
                        // Unlike ConvertToBool, this compares without trimming, so " 1" gives
                        // false.
                        case "DuelOnly":dobbleProperty.isDuelOnly = propertyNode.InnerText == "1" ? true : false;break;
                        case "LoadingBackground":
                            dobbleProperty.loadingBG = ConvertToString(propertyNode.InnerText);
                            break;
                        case"UnlockArena":dobbleProperty.unlockArenaNum = ConvertToInt(propertyNode.InnerText);break;
                        default: break;
                    }
                }
                //save it in current dictionary
                dobbleCharacterDictionary.Add(dobbleProperty.id, dobbleProperty);
            }
            return true;
        }
        catch (System.Exception e)
        {
            Debug.LogWarning("Failed reading DobbleCharacter.xml file. Exception: " + e);
            // Clearing leaves no partial character set behind after a failure.
            dobbleCharacterDictionary.Clear();
            return false;
        }
    }

    /// <summary>
    /// Reads the power map and fills two dictionaries from each element's string ID: the
    /// string-to-power-up-id map and the collection property map.
    /// </summary>
    private bool ParsePowerConfig(string content)
    {
        //try read xml file
        StringReader reader = null;
        try
        {
            reader = new StringReader(content);
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(reader);
            XmlNode powerTable = xmlDoc.LastChild;// powerCharacter's contents
            //for all powers in xml
            foreach (XmlNode powerNode in powerTable.ChildNodes)
            {
                //parse the content of the attribute
                string stringID = ConvertToString(powerNode.Attributes["ID"].Value);
                // Stays 0 when an element has no PowerUpID child. It becomes -1 when the child is
                // empty.
                int intSkillID = 0;
                DobblePowerProperty _powerPro = new DobblePowerProperty();
                _powerPro.id = stringID;
                //fill in dobbleProperty from all informations
                foreach (XmlNode propertyNode in powerNode.ChildNodes)
                {
                    //set corresponding property 
                    switch (propertyNode.Name)
                    {
                        case "PowerUpID":
                            intSkillID = ConvertToInt(propertyNode.InnerText);
                            _powerPro.powerUpID = intSkillID;
                            break;
                        case "IsLocked": _powerPro.isShowInCollection = ConvertToBool(propertyNode.InnerText); break;
                        case "UnlockArena": _powerPro.unlockArenaNum = ConvertToInt(propertyNode.InnerText); break ;
                        case "LoadingBackground":
                            _powerPro.loadingBG = ConvertToString(propertyNode.InnerText);
                            break;
                        default: break;
                    }
                }

                //save it in current dictionary
                dobblePowerDictionaryForCollection.Add(stringID, _powerPro);
                // A repeated string ID throws on the first Add above and is caught. Because the
                // collection map is written first, the failing ID has no entry in
                // dobblePowerDictionary.
                dobblePowerDictionary.Add(stringID, intSkillID);
            }
            return true;
        }
        catch (System.Exception e)
        {
            Debug.LogWarning("Failed reading DobbleCharacter.xml file. Exception: " + e);
            dobbleCharacterDictionary.Clear();
            return false;
        }
    }

    /// <summary>
    /// Update character, skill config
    /// </summary>
    public void UpdateConfig()
    {
        //update player's dobble config
        Dictionary<string, DobbleInfo> playerCharacterConfig = UserProfile.current.gameInfo.dobbleInfos;

        //update player's power config
        Dictionary<string, PowerInfo> playerPowerConfig = UserProfile.current.gameInfo.powerInfos;

        //update player's power equiped config
        PowerEquipedInfo powerEquipedInformation = UserProfile.current.gameInfo.powerEquipedInfos;

        // Runs before any flags are applied, so a first-run default equip is already in the
        // profile when the equip flags are read below.
        AutoEquip(playerCharacterConfig, playerPowerConfig, powerEquipedInformation);

        DobbleCharacterProperty dobble;
        DobbleSkillProperty currSkillPro;
        Skill_ID_Level skill_id_level;

        // Clears both flags on every power-up. After that, only entries matched to the current
        // profile below are turned back on.
        foreach (DobbleSkillProperty value in dobblePowerUpDictionary.Values)
        {
            if (value.isActivated)
            {
                value.isActivated = false;
            }

            if (value.isEquiped)
            {
                value.isEquiped = false;
            }
        }

        // Character flags are not reset first. Only characters present in the profile are updated,
        // and each one is marked activated with the profile's level.
        foreach (DobbleInfo dobbleConfig in playerCharacterConfig.Values)
        {
            if (dobbleCharacterDictionary.TryGetValue(dobbleConfig.id, out dobble))
            {
                //update dobble
                dobble.isActivated = true;
                dobble.level = dobbleConfig.level;
                // Equipped means the character's id equals the id stored in the profile's equip
                // info.
                dobble.isEquiped = powerEquipedInformation.dobble == dobbleConfig.id;

                // Activates the character's own skills at the character's level. For example, a
                // level-3 character owning skill 12 activates entry (12,3), and each gets slot -1
                // whether or not it is equipped.
                foreach (int skillID in dobble.ownSkillID)
                {
                    skill_id_level.id = skillID;
                    skill_id_level.level = dobbleConfig.level;

                    if (dobblePowerUpDictionary.TryGetValue(skill_id_level,out currSkillPro))
                    {
                        currSkillPro.isActivated = true;
                        currSkillPro.isEquiped = dobble.isEquiped;
                        currSkillPro.equipedSlot = -1;
                    }
                }
            }
        }

        // This flag makes sure at most one power card ends up equipped in one pass. The first
        // equipped card met in the profile's dictionary order wins.
        IsFinishEquipPower = false;
        int dobblePowerUpId = 0;
        //update power
        foreach (PowerInfo powerConfig in playerPowerConfig.Values)
        {
            // The profile stores power cards by string id, and the power map turns that into the
            // numeric power-up id used by the (id, level) key.
            if (dobblePowerDictionary.TryGetValue(powerConfig.id, out dobblePowerUpId))
            {
                skill_id_level.id = dobblePowerUpId;
                skill_id_level.level = powerConfig.level;

                if (dobblePowerUpDictionary.TryGetValue(skill_id_level, out currSkillPro))
                {
                    currSkillPro.isActivated = true;

                    //only the first equiped card stays equiped
                    int slot = 0;
                    // Any key in the profile's powers dictionary counts as equipped, whatever its
                    // stored slot value. The card's own stored slot is ignored, and slot 0 is
                    // assigned instead.
                    if (powerEquipedInformation.powers.TryGetValue(dobblePowerUpId,out slot))//equiped
                    {
                        // A second equipped card in the same pass is left unequipped with slot -1.
                        if (!IsFinishEquipPower)//first equiped card
                        {
                            IsFinishEquipPower = true;
                            currSkillPro.isEquiped = true;
                            currSkillPro.equipedSlot = 0;
                        }
                        else
                        {
                            currSkillPro.isEquiped = false;
                            currSkillPro.equipedSlot = -1;
                        }
                    }
                    else
                    {
                        currSkillPro.isEquiped = false;
                        currSkillPro.equipedSlot = -1;
                    }
                }
                
                //collection
                DobblePowerProperty _powerPro;
                // TryGetValue above leaves currSkillPro null on a miss, so the null check below
                // gives false when no power-up row exists for that level.
                if (dobblePowerDictionaryForCollection.TryGetValue(powerConfig.id,out _powerPro))
                {
                    _powerPro.isActivated = true;
                    // Reflects the equip decision just made for this card, so the collection view
                    // and the power-up entry agree.
                    _powerPro.isEquiped = currSkillPro != null && currSkillPro.isEquiped;
                    _powerPro.level = powerConfig.level;
                }
            }
        }
    }
    //Step1--> update data state
    //Step2--> update all config
    //Step3--> update data state after finish update all config 
    public void UpdateDobbleData()
    {
        // The state is LOADING only for the length of this synchronous call, then READY_TO_SHOW.
        dataState = EDobbleDataState.LOADING;

        UpdateConfig();

        dataState = EDobbleDataState.READY_TO_SHOW;
    }

    /// <summary>
    /// on first use, equip the first dobble the player owns together with its own powers
    /// </summary>
    /// <param name="playerCharacterConfig">all player's character config</param>
    /// <param name="playerPowerConfig">all player's power config</param>
    /// <param name="powerEquipedInfos">powerEquiped</param>
    private void AutoEquip(Dictionary<string, DobbleInfo> playerCharacterConfig,
        Dictionary<string, PowerInfo> playerPowerConfig,PowerEquipedInfo powerEquipedInfos)
    {
        // Both objects are replaced by TryGetValue before they are read.
        DobbleCharacterProperty dobble = new DobbleCharacterProperty();
        DobbleSkillProperty currSkillPro = new DobbleSkillProperty();

        //parse equiped informations
        //first equiped dobble config autoEquip
        if (powerEquipedInfos.isFirstDobble && playerCharacterConfig.Count >= 1 && powerEquipedInfos.dobble == string.Empty)
        {
            //just equip the first dobble
            foreach (string key in playerCharacterConfig.Keys)
            {
                // Takes the first key in the profile dictionary's enumeration order. The equipped
                // dobble is set even if that id has no character config.
                powerEquipedInfos.dobble = key;
                //register the dobble's own skills
                if (dobbleCharacterDictionary.TryGetValue(key, out dobble))
                {
                    foreach(int id in dobble.ownSkillID)
                    {
                        // Registers each own skill with slot -1, which GetCurrentEquipedPower
                        // treats as not equipped. Add throws if the powers dictionary already
                        // holds that id.
                        powerEquipedInfos.powers.Add(id, -1);
                    }
                    
                }
                // Stops after one dobble, so only one character is equipped by default.
                break;
            }
            // Clearing the flag stops AutoEquip from running again on later UpdateConfig calls.
            powerEquipedInfos.isFirstDobble = false;
        }
    }

    #region convert xml value to c# value, i.e: int

    /// <summary>
    /// An empty string gives -1, which other code reads as "absent". For example, castNumber == -1
    /// means no cast count was given. Non-numeric text throws, and the calling parser catches it.
    /// </summary>
    private int ConvertToInt(string value)
    {
        int _value = -1;
        if (value != string.Empty)
        {
            _value = System.Convert.ToInt32(value);
        }
        
        return _value;
    }

    /// <summary>
    /// Uses the invariant culture, so "0.5" parses the same on devices whose locale uses a comma
    /// decimal. An empty value gives -1.
    /// </summary>
    private float ConvertToFloat(string value)
    {
        float _value = -1f;
        if (value != string.Empty)
        {
            _value = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture);//change "0.0f" to float
        }
        return _value;
    }

    /// <summary>
    /// Trims first, so " 1 " counts as true. Any value other than 1, including an empty string,
    /// gives false.
    /// </summary>
    private bool ConvertToBool(string value)
    {
        bool _value = false;

        if (value != string.Empty && value.Trim() == "1")
        {
            _value = true;
        }
        
        return _value;
    }

    /// <summary>
    /// Parses a comma list of ints by recording separator positions and cutting the text between
    /// them. For "3,7,12": positions -1, 1, 3 and then the length 6 give substrings "3", "7" and
    /// "12". The position array holds 10 slots, so at most 8 commas (9 values) fit before indexing
    /// past the end. An empty segment such as "3,,4" makes int.Parse throw.
    /// </summary>
    private List<int> ConvertToListInt(string value)
    {
        int currIndex = 0, validIndex = 0;
        int[] separatorIndexArr = new int[separatorMaxNum];
        List<int> temp = new List<int>();

        if (value == string.Empty)
        {
            return temp;
        }

        // Slot 0 keeps -1 as a virtual separator before the first character, so the first
        // substring starts at index 0.
        for (int i = 0; i < separatorMaxNum; ++i)
        {
            separatorIndexArr[i] = -1;
        }
        while (currIndex != -1)
        {
            // Searches from just past the last separator found. IndexOf returns -1 when no
            // separator is left, which ends the loop.
            currIndex = value.IndexOf(separator, currIndex);

            //currIndex>=0 indicate Found the separator
            if (currIndex != -1)
            {
                validIndex += 1;
                // validIndex is raised before storing, so separators occupy slots 1 onward and
                // slot 0 stays -1.
                separatorIndexArr[validIndex] = currIndex;
                ++currIndex;
            }
        }
        validIndex += 1;
        
        // The string length acts as a closing separator, so the last value runs to the end of the
        // text.
        separatorIndexArr[validIndex] = value.Length;
        
        for (int j = 0; j < validIndex; ++j)
        {
            // Each value lies between two recorded positions, excluding both separators. Its
            // length is next - previous - 1.
            temp.Add(int.Parse(value.Substring(separatorIndexArr[j] + 1, separatorIndexArr[j + 1] - separatorIndexArr[j] - 1)));
        }
        return temp;
    }

    /// <summary>
    /// Returns the input unchanged. Empty stays empty.
    /// </summary>
    private string ConvertToString(string value)
    {
        string _value = string.Empty;
        if (value != string.Empty)
        {
            _value = value;
        }

        return _value;
    }

    /// <summary>
    /// An empty or unrecognised state name gives CHAOS. Matching is exact and case-sensitive.
    /// </summary>
    private ESkillState ConvertToESkillState(string value)
    {
        ESkillState _value = ESkillState.CHAOS;

        if (value != string.Empty)
        {
            switch (value)
            {
                case "COOLING": _value = ESkillState.COOLING; break;
                case "WAITING": _value = ESkillState.WAITING; break;
                case "BLOCKING": _value = ESkillState.BLOCKING; break;
                case "CASTING": _value = ESkillState.CASTING; break;
                default: break;
            }
        }
        return _value;
    }

    /// <summary>
    /// Maps the Selectable number: 0 is ACTIVE, 1 is PASSIVE, and anything else, including the -1
    /// for a missing value, is NULL_TYPE.
    /// </summary>
    private DobbleSkill.ESkillType ConvertToESkillType(int selectable)
    {
        DobbleSkill.ESkillType skillType = DobbleSkill.ESkillType.NULL_TYPE;
        if (selectable == 0)
        {
            skillType = DobbleSkill.ESkillType.ACTIVE;
        }
        else if (selectable == 1)
        {
            skillType = DobbleSkill.ESkillType.PASSIVE;
        }

        return skillType;
    }



    /// <summary>
    /// Checks the rules in order, and the first match wins. Missing XML values arrive as -1, so
    /// block == -1 means no block was given. For example, cooldown 5, block 0 and castNumber 3 with
    /// castCooldown 0 gives ENERGY_CHARGE; cooldown 5, block -1 and castNumber 2 gives
    /// CAST_TIME_USE; cooldown 0, block 0 and castNumber -1 gives ONE_TIME_USE_ONCE. When nothing
    /// matches, such as when cooldown is missing (-1), the result stays NORMAL.
    /// </summary>
    private ESkillCastType ConvertToESkillCastType(DobbleSkillProperty SkillProperty)
    {
        ESkillCastType skillCastType = ESkillCastType.NORMAL;
        if (SkillProperty.cooldown > 0.0f && SkillProperty.block >= 0 && SkillProperty.castNumber == -1)
        {
            skillCastType = ESkillCastType.NORMAL;
        }
        else if (SkillProperty.cooldown > 0 && SkillProperty.block >= 0 && SkillProperty.castNumber > 0 && SkillProperty.castCooldown >= 0)
        {
            skillCastType = ESkillCastType.ENERGY_CHARGE;
        }
        else if (SkillProperty.cooldown > 0 && SkillProperty.block == -1 && SkillProperty.castNumber > 0)
        {
            skillCastType = ESkillCastType.CAST_TIME_USE;
        }
        else if (SkillProperty.cooldown > 0 && SkillProperty.block == -1 && SkillProperty.castNumber == -1)
        {
            skillCastType = ESkillCastType.CAST_ONE_TIME_USE;
        }
        else if (SkillProperty.cooldown == 0 && SkillProperty.block >= 0 && SkillProperty.castNumber == -1)
        {
            skillCastType = ESkillCastType.ONE_TIME_USE_ONCE;
        }
        else if (SkillProperty.cooldown == 0 && SkillProperty.block >= 0 && SkillProperty.castNumber > 0)
        {
            skillCastType = ESkillCastType.MANY_TIME_USE_ONCE;
        }

        return skillCastType;
    }

    #endregion
    /// <summary>
    /// Builds at most one set: the first equipped character, plus every equipped power-up mapped
    /// from id to slot. If no character is equipped the list is empty, even when some power-ups are
    /// equipped.
    /// </summary>
    public List<DobbleInBattleSet> GetEquiped()
    {
        bool hasEquipedDobble = false;
        List<DobbleInBattleSet> returnList = new List<DobbleInBattleSet>();

        DobbleInBattleSet tempSet = new DobbleInBattleSet();
        foreach (DobbleCharacterProperty dobbleTemp in dobbleCharacterDictionary.Values)
        {
            if (dobbleTemp.isEquiped)
            {
                hasEquipedDobble = true;

                tempSet.dobbleID = dobbleTemp.id;

                // Stops at the first equipped character in dictionary order.
                break;//ony one dobble available on the same time
            }
        }

        foreach (DobbleSkillProperty skillTemp in dobblePowerUpDictionary.Values)
        {
            if (skillTemp.isEquiped)
            {
                // The same power-up id at more than one level is recorded only once, with the slot
                // of the first equipped entry met.
                if (!tempSet.skillIdSlotDic.ContainsKey(skillTemp.id))
                {
                    tempSet.skillIdSlotDic.Add(skillTemp.id, skillTemp.equipedSlot);
                }
            }
        }

        if (hasEquipedDobble)
        {
            returnList.Add(tempSet);
        }
        
        return returnList;
    }

    /// <summary>
    /// get dobble's data set by key
    /// </summary>
    /// <param name="dobbleID">dobble's key id</param>
    /// <returns>dobble's data set</returns>
    public DobbleCharacterProperty GetCharacterProperty(string dobbleID)
    {
        // The object created here is discarded, because TryGetValue overwrites it.
        DobbleCharacterProperty returnCharacter = new DobbleCharacterProperty();
        if (dobbleCharacterDictionary.TryGetValue(dobbleID, out returnCharacter))
        {
            // Returns a copy made by the copy constructor, or null for an unknown id.
            DobbleCharacterProperty temp = new DobbleCharacterProperty(returnCharacter);
            return temp;
        }
        return null;
    }
    
    /// <summary>
    /// Get all activated dobbles by copy
    /// </summary>
    /// <returns></returns>
    public List<DobbleCharacterSet> GetActivatedCharacter()
    {
        List<DobbleCharacterSet> list = new List<DobbleCharacterSet>();
        
        foreach (DobbleCharacterProperty temp in dobbleCharacterDictionary.Values)
        {
            if (temp.isActivated)
            {
                // Each activated character is wrapped in a new DobbleCharacterSet, so the list is
                // built fresh on every call.
                DobbleCharacterSet dobbleTemp = new DobbleCharacterSet(temp);
                list.Add(dobbleTemp);
            }
        }
        return list;
    }

    /// <summary>
    /// Lists every parsed character, activated or not.
    /// </summary>
    public List<DobbleCharacterSet> GetAllCharacterSet()
    {
        List<DobbleCharacterSet> list = new List<DobbleCharacterSet>();

        foreach (DobbleCharacterProperty temp in dobbleCharacterDictionary.Values)
        {
            DobbleCharacterSet dobbleTemp = new DobbleCharacterSet(temp);
            list.Add(dobbleTemp);
        }

        return list;
    }

    /// <summary>
    /// Looks up the exact id/level pair and returns a copy, or null when that pair was not in the
    /// power-up table.
    /// </summary>
    public DobbleSkillProperty GetSkillProperty(int skillID, int level)
    {
        DobbleSkillProperty returnSkilProperty = new DobbleSkillProperty();
        if (dobblePowerUpDictionary.TryGetValue(new Skill_ID_Level(skillID, level),out returnSkilProperty))
        {
            DobbleSkillProperty tempSkill = new DobbleSkillProperty(returnSkilProperty);
            return tempSkill;
        }
        return null;
    }

    public DobbleSkillProperty GetSkillProperty(string powerID, int level)
    {
        DobbleSkillProperty returnSkilProperty = new DobbleSkillProperty();
        int intID = 0;
        // Maps the string power id to its power-up id, then looks up that id at the given level.
        // It returns null if either lookup misses.
        if (dobblePowerDictionary.TryGetValue(powerID, out intID))
        {
            if (dobblePowerUpDictionary.TryGetValue(new Skill_ID_Level(intID, level), out returnSkilProperty))
            {
                DobbleSkillProperty tempSkill = new DobbleSkillProperty(returnSkilProperty);
                return tempSkill;
            }
            return null;
        }
        else return null;
        
    }

    /// <summary>
    /// Can list several levels of the same id only if several were activated. UpdateConfig
    /// activates one level per owned skill or card.
    /// </summary>
    public List<DobbleSkillSet> GetActivatedSkillProperty()
    {
        List<DobbleSkillSet> list = new List<DobbleSkillSet>();
        
        foreach (DobbleSkillProperty temp in dobblePowerUpDictionary.Values)
        {
            if (temp.isActivated)
            {
                DobbleSkillSet skillTemp = new DobbleSkillSet(temp);
                list.Add(skillTemp);
            }
        }
        return list;
    }

    /// <summary>
    /// Lists one level-1 set per power-up id, taken from the collection map.
    /// </summary>
    public List<DobbleSkillSet> GetAllSkillSet()
    {
        List<DobbleSkillSet> list = new List<DobbleSkillSet>();

        foreach (var temp in collectionPowerDic)
        {
            DobbleSkillSet skillTemp = new DobbleSkillSet(temp.Value);
            list.Add(skillTemp);
        }
        
        return list;
    }

    /// <summary>
    /// The five paths are resource names used by both ResourceManager and Resources.Load in
    /// LoadXml.
    /// </summary>
    const string powerMap = "PowerCharacter";
    public const string POWER_SPRITE_SET = "PowerIcon";
    private const string dobblePropXmlPath = "DobbleCharacter";
    private const string dobblePowerXmlPath = "DobblePowerup";
    private const string dobbleTrickXmlPath = "DobbleTrick";
    private const string separator = ",";
    /// <summary>
    /// Size of the separator-position array in ConvertToListInt, which limits a list to 9 values.
    /// </summary>
    private const int separatorMaxNum = 10;
    /// <summary>
    /// The level cap checked by both level-up counters. A dobble or power at level 5 is never
    /// counted.
    /// </summary>
    private const int _maxLevel = 5;
    /// <summary>
    /// Interface for ItemInventoryButton
    /// </summary>
    /// <returns></returns>
    public string GetStringSkillID(int powerID)
    {
        // A linear reverse search over the power map. It returns the first string id, in
        // dictionary order, whose power-up id matches, or an empty string if none does.
        foreach (var item in dobblePowerDictionary)
        {
            if (item.Value == powerID)
            {
                return item.Key;
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Interface: display the highest level among all dobbled owned
    /// </summary>
    /// <returns></returns>
    public int GetHighestLevelOfDobble()
    {
        // Starts at 1, so a profile with no dobbles, or only level-0 dobbles, still reports 1.
        int highestLevel = 1;//1 is default and is the lowest level

        Dictionary<string, DobbleInfo> playerDobbleInfos = UserProfile.current.gameInfo.dobbleInfos;//all dobbles
        foreach (DobbleInfo dobbleInfo in playerDobbleInfos.Values)
        {
            if (dobbleInfo.level > highestLevel)
            {
                highestLevel = dobbleInfo.level;
            }
        }

        return highestLevel;
    }

    /// <summary>
    /// Get current equiped dobble by id, 
    /// Interface for ItemInventoryButton\CollectionPanelEnh
    /// </summary>
    /// <returns></returns>
    public string GetCurrentEquipedDobble()
    {
        // Reads the profile directly, so it reflects AutoEquip and SaveEquip even before
        // UpdateConfig runs again.
        return UserProfile.current.gameInfo.powerEquipedInfos.dobble;
    }

    /// <summary>
    /// Get current equiped power by id
    /// Interface for ItemInventoryButton\CollectionPanelEnh
    /// </summary>
    /// <returns></returns>
    public List<int> GetCurrentEquipedPower()
    {
        // Collects the power-up ids stored in the profile's equip info.
        List<int> values = new List<int>();
        foreach (var temp in UserProfile.current.gameInfo.powerEquipedInfos.powers)
        {
            // Slot -1 marks an id that is registered but not equipped, such as a dobble's own
            // skill added by AutoEquip. Those ids are left out.
            if (temp.Value != -1)
            {
                values.Add(temp.Key);
            }
        }
        return values;
    }

    /// <summary>
    /// Turns each equipped power-up id back into string ids.
    /// </summary>
    public List<string> GetCurrentEquipedPowerCard()
    {
        List<int> id = GetCurrentEquipedPower();
        List<string> name = new List<string>();
        foreach (var item in id)
        {
            // Scans the whole power map for each id, so several string ids sharing one power-up id
            // are all added.
            foreach (var temp in dobblePowerDictionary)
            {
                if (temp.Value == item)
                {
                    name.Add(temp.Key);
                }
            }
        }
        return name;
    }

    /// <summary>
    /// Returns nine theme sets numbered 1 to 9, each built with 0 as its second argument.
    /// </summary>
    public List<ThemeSet> GetAllThemeSet()
    {
        List<ThemeSet> list = new List<ThemeSet>();
        for (int i = 0; i < 9; i++)
        {
            ThemeSet theme = new ThemeSet(i + 1, 0);
            list.Add(theme);
        }

        Dictionary<string, SymbolInfo> currSymbol = UserProfile.current.gameInfo.symbolInfos;
        // The symbol entries are only logged here. The list returned does not depend on them.
        foreach (var item in currSymbol)
        {
            Debugger.Log(item.ToString());
        }

        return list;
    }

    #region object member

    /// <summary>
    /// Level-1 power-ups keyed by numeric id. Filled in ParsePowerUpConfig and read by
    /// GetAllSkillSet.
    /// </summary>
    public Dictionary<int, DobbleSkillProperty> collectionPowerDic { get; set; }

    /// <summary>
    /// Collection data for each string power id, filled in ParsePowerConfig and updated in
    /// UpdateConfig.
    /// </summary>
    public Dictionary<string, DobblePowerProperty> dobblePowerDictionaryForCollection { get; set; }

    /// <summary>
    /// Reset at the start of each power pass in UpdateConfig. It records whether an equipped power
    /// card has already been taken for slot 0.
    /// </summary>
    private bool IsFinishEquipPower;
    #endregion

    #region Source Code
    /// <summary>
    /// Scans the profile inventory for the first item whose dobble-card template points at the
    /// given dobble. It returns null if none does.
    /// </summary>
    public InventoryItem GetDobbleCardInventory(string dobbleId)
    {
        InventoryItem dobbleCardInventory = null;
        foreach (var item in UserProfile.current.gameInfo.inventoryItems.Values)
        {
            DobbleCardTemplateInfo _dobbleCardInfo;
            // Items with no dobble-card template, such as power cards, leave the template null and
            // are skipped.
            GamePlayDataManager.instance.dobbleCardInfos.TryGetValue(item.id, out _dobbleCardInfo);
            if (_dobbleCardInfo != null && _dobbleCardInfo.dobbleId == dobbleId)
            {
                dobbleCardInventory = item;
                break;
            }
        }
        return dobbleCardInventory;
    }

    /// <summary>
    /// Same scan as GetDobbleCardInventory, but matching power-card templates by power id.
    /// </summary>
    public InventoryItem GetPowerCardInventory(string powerId)
    {
        InventoryItem powerCardInventory = null;
        foreach (var item in UserProfile.current.gameInfo.inventoryItems.Values)
        {
            PowerCardTemplateInfo powerCardInfo;
            GamePlayDataManager.instance.powerCardInfos.TryGetValue(item.id, out powerCardInfo);
            if (powerCardInfo != null && powerCardInfo.powerId == powerId)
            {
                powerCardInventory = item;
                break;
            }
        }
        return powerCardInventory;
    }
    /// <summary>
    /// red point
    /// </summary>
    /// <returns></returns>
    public int GetLevelUpAvailableCount()
    {
        // The sum of dobble and power level-ups available. For example, 2 dobbles plus 1 power
        // gives 3.
        int availableCount = 0;
        availableCount = GetLevelUpAvailableDobbleCount() + GetLevelUpAvailablePowerCount();
        return availableCount;
    }

    /// <summary>
    /// Counts characters shown in the collection whose matching card count reaches the levelUpCard
    /// of their power-up row at their current level.
    /// </summary>
    public int GetLevelUpAvailableDobbleCount()
    {
        int availableDobbleCount = 0;
        foreach (var item in dobbleCharacterDictionary)
        {
            DobbleCharacterProperty dcharacter = item.Value;
            // isShowInCollection comes from the IsLocked value in the character XML.
            if (!dcharacter.isShowInCollection) continue;
            InventoryItem dobbleCardInventory = null;
            foreach (var item2 in UserProfile.current.gameInfo.inventoryItems.Values)
            {
                DobbleCardTemplateInfo _dobbleCardInfo;
                GamePlayDataManager.instance.dobbleCardInfos.TryGetValue(item2.id, out _dobbleCardInfo);

                if (_dobbleCardInfo != null && _dobbleCardInfo.dobbleId == dcharacter.id)
                {
                    dobbleCardInventory = item2;
                    break;
                }
            }

            // Needs a power-up row for the character's powerUpID at its current level, because
            // dskill is read without a null check.
            DobbleSkillProperty dskill = MonoSingleton<DobbleDataManager>.instance.GetSkillProperty(dcharacter.powerUpID, dcharacter.level);
            int count = dobbleCardInventory == null ? 0 : dobbleCardInventory.count;
            // For example, a level-2 character whose row asks for 10 cards counts when 12 are
            // held. It does not count at level 5, or when fewer than 10 cards are held.
            if (dcharacter.level < _maxLevel && count >= dskill.levelUpCard)
            {
                availableDobbleCount += 1;
            }
        }
        return availableDobbleCount;
    }

    /// <summary>
    /// Counts collection powers whose held card count reaches levelUpCard at their current level.
    /// </summary>
    public int GetLevelUpAvailablePowerCount()
    {
        int availablePowerCount = 0;

        foreach (var item in dobblePowerDictionaryForCollection)
        {
            DobblePowerProperty dpower = item.Value;
            if (!dpower.isShowInCollection) continue;
            DobbleSkillProperty dskill;

            // The level is the one UpdateConfig copied from the profile. A power never owned keeps
            // whatever default level its property class starts with.
            Skill_ID_Level level = new Skill_ID_Level(dpower.powerUpID, dpower.level);

            dobblePowerUpDictionary.TryGetValue(level, out dskill);
            InventoryItem powerCardInventory = null;
            foreach (var item2 in UserProfile.current.gameInfo.inventoryItems.Values)
            {
                PowerCardTemplateInfo _powerCardInfo;
                GamePlayDataManager.instance.powerCardInfos.TryGetValue(item2.id, out _powerCardInfo);

                // Card templates are matched against the power-up row's CharacterID text, not
                // against the power's string id.
                if (_powerCardInfo != null && _powerCardInfo.powerId == dskill.characterID)
                {
                    powerCardInventory = item2;
                    break;
                }
            }
            int count = powerCardInventory == null ? 0 : powerCardInventory.count;
            // Uses the row's own level, which equals dpower.level because the row was looked up by
            // that level.
            if (dskill.level < _maxLevel && count >= dskill.levelUpCard)
            {
                availablePowerCount += 1;
            }
        }
        return availablePowerCount;
    }
    #endregion

    /// <summary>
    /// Writes each set's dobble and slots into the profile, replacing the stored powers. With
    /// several sets, the last one wins.
    /// </summary>
    public void SaveEquip(List<DobbleInBattleSet> dobbleInBattleSetList)
    {
        //save to profile
        PowerEquipedInfo powerInfos = UserProfile.current.gameInfo.powerEquipedInfos;

        // An empty list leaves the profile unchanged, but UpdateConfig still reruns.
        if (dobbleInBattleSetList.Count > 0 )
        {
            foreach (var item in dobbleInBattleSetList)
            {
                powerInfos.dobble = item.dobbleID;
                // Clearing before adding means dobble-own skills registered by AutoEquip are
                // dropped unless the set includes them.
                powerInfos.powers.Clear();
                foreach (var slotInfo in item.skillIdSlotDic)
                {
                    powerInfos.powers.Add(slotInfo.Key, slotInfo.Value);
                }
            }
        }
        // Recomputes every flag from the profile that was just written.
        UpdateConfig();
    }
}

//The Structure of powerID and powerLevel of config; to fast get corresponding data
public struct Skill_ID_Level
{
    /// <summary>
    /// Used as a dictionary key. The default struct equality compares both fields, so two keys with
    /// the same id and level find the same entry.
    /// </summary>
    public int id;
    public int level;

    /// <summary>
    /// UpdateConfig also builds keys by setting both fields on an uninitialised local, which equals
    /// a key made with this constructor.
    /// </summary>
    public Skill_ID_Level(int id, int level)
    {
        this.id = id;
        this.level = level;
    }
}

//The Structure of trickID and trickLevel of config; to fast get corresponding data
public struct Trick_ID_Level
{
    /// <summary>
    /// Dictionary key for tricks. Equality is by both id and level, as with Skill_ID_Level.
    /// </summary>
    public int id;
    public int level;

    /// <summary>
    /// Sets both fields, which is required before a struct value can be used.
    /// </summary>
    public Trick_ID_Level(int id, int level)
    {
        this.id = id;
        this.level = level;
    }
}
