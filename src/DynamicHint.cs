/*
 * Builds the end-of-battle hint and wires its action button. DynamicEndGameHint.Judge compares the
 * battle's preferred dobble and powers (and their levels) with what the player has equipped and
 * owns, and stores the outcome in judgementResult. GetDynamicHintText turns that result into a
 * localized message. UIDynamicHint runs Judge first and then reads the same result to choose which
 * text field shows the message and where the button leads: the dobble collection, the power
 * collection or the shop. Judge must run before any text or button is set, because both read the
 * result it leaves behind.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Dobble.Net;

public class DynamicEndGameHint
{
    private const string LOC_EQUIP = "LOC_HINTS_USE_DOBBLEPOWER_EQUIP";
    private const string LOC_EQUIP_SHOP = "LOC_HINTS_USE_DOBBLEPOWER_SHOP";
    private const string LOC_UPGRAD = "LOC_HINTS_UPGRADE_COLLECTION";
    private const string LOC_UPGRAD_SHOP = "LOC_HINTS_UPGRADE_SHOP";
    private const string REPLACE_STRING = "{0}";
    private const string separator = ", ";

    /// <summary>
    /// Public struct field, so the judgementResult.x = ... assignments below change it in place.
    /// The flags mean nothing until Judge has run.
    /// </summary>
    public JudgementResult judgementResult;

    public DynamicEndGameHint()
    {
        
    }

    /// <summary>
    /// Answers two questions in order. First: does the equipped loadout match the preferred one?
    /// Second, only if it does: are the matched items at the preferred levels? Each "Has" flag
    /// records whether the player could fix a failed check without buying anything.
    /// </summary>
    public void Judge()
    {
        // Resets every flag and replaces the name buffer, so nothing carries over from an earlier
        // call.
        SetDefaultResult();

        if (BattleManager.Instance.battleData == null) return;

        BattleData bd = BattleManager.Instance.battleData;

        // Classic battles carry no preference, so both checks pass outright.
        if(bd.isClassic)
        {
            judgementResult.isPreferEquip = true;
            judgementResult.isPreferEquipHas = false;
            judgementResult.isPreferLevel = true;
            judgementResult.isPreferLevelHas = false;
        }
        else
        {

            string equipedDobbleID = UserProfile.current.gameInfo.powerEquipedInfos.dobble;

            // The array has one slot fewer than the number of equipped power entries. Keys are
            // read in the collection's enumeration order, and the first key is skipped. Example:
            // three entries with keys k0, k1, k2 give two skill IDs, for k1 and k2. With zero
            // entries the array is empty.
            string[] equipedPowerIDs = new string[(UserProfile.current.gameInfo.powerEquipedInfos.powers.Count > 0) ? (UserProfile.current.gameInfo.powerEquipedInfos.powers.Count - 1) : 0];
            List<int> keys = new List<int>();
            keys.AddRange(UserProfile.current.gameInfo.powerEquipedInfos.powers.Keys);
            for (int i = 0; i < keys.Count - 1; i++)
            {
                equipedPowerIDs[i] = MonoSingleton<DobbleDataManager>.instance.GetStringSkillID(keys[i + 1]);
            }

            int indexDobble = -1;

            // indexPower[j] will hold the index in preferPowerIDs that equipped slot j matched, or
            // -1 if it matched none.
            int[] indexPower = new int[equipedPowerIDs.Length];
            for (int k = 0; k < indexPower.Length; k++) indexPower[k] = -1;

            List<string> tempHasDobbleList = new List<string>();
            List<string> tempHasPowerList = new List<string>();
            // A preference list made of a single empty string means "no requirement". Example:
            // {""} gives false, and any other content gives true.
            bool hasDobbleRequirement = !(bd.preferDobbleIDs.Length == 1 && bd.preferDobbleIDs[0] == string.Empty);
            bool hasPowerRequirement = !(bd.preferPowerIDs.Length == 1 && bd.preferPowerIDs[0] == string.Empty);


            // Stops at the first preferred dobble that equals the equipped one and records its
            // index for the level check. Preferred IDs tested before that match are still added to
            // tempHasDobbleList.
            if (hasDobbleRequirement)
            {
                for (int i = 0; i < bd.preferDobbleIDs.Length; i++)
                {
                    if (equipedDobbleID == bd.preferDobbleIDs[i])
                    {
                        judgementResult.isPreferEquipDobble = true;
                        indexDobble = i;
                        break;
                    }
                    else
                    {
                        tempHasDobbleList.Add(bd.preferDobbleIDs[i]);
                    }
                }
            }

            if (hasPowerRequirement)
            {
                // The shorter list is passed first. Example: preferred {A,B} and equipped {B,C,A}
                // passes, because A and B are both equipped. Preferred {A,B,C} and equipped {A,B}
                // also passes, because every equipped power is preferred.
                if (bd.preferPowerIDs.Length <= equipedPowerIDs.Length)
                {
                    judgementResult.isPreferEquipPower = JudgePower(bd.preferPowerIDs, equipedPowerIDs);
                }
                else
                {
                    judgementResult.isPreferEquipPower = JudgePower(equipedPowerIDs, bd.preferPowerIDs);
                }

                // For each preferred power, finds the equipped slot that holds it. j only reaches
                // the end of the loop when there is no match, and such powers are collected as
                // missing.
                for (int i = 0; i < bd.preferPowerIDs.Length; i++)
                {
                    int j = 0;
                    for (j = 0; j < equipedPowerIDs.Length; j++)
                    {
                        if (bd.preferPowerIDs[i] == equipedPowerIDs[j])
                        {
                            indexPower[j] = i;
                            break;
                        }
                    }
                    if (j >= equipedPowerIDs.Length)
                    {
                        tempHasPowerList.Add(bd.preferPowerIDs[i]);
                    }
                }
            }


            // A side with no requirement counts as satisfied. Its flag is set true so that SetBtn
            // does not send the player to that collection.
            if (hasDobbleRequirement && hasPowerRequirement)
            {
                judgementResult.isPreferEquip = (judgementResult.isPreferEquipDobble && judgementResult.isPreferEquipPower);
            }
            else if (!hasDobbleRequirement && hasPowerRequirement)
            {
                judgementResult.isPreferEquipDobble = true;
                judgementResult.isPreferEquip = judgementResult.isPreferEquipPower;
            }
            else if (hasDobbleRequirement && !hasPowerRequirement)
            {
                judgementResult.isPreferEquipPower = true;
                judgementResult.isPreferEquip = judgementResult.isPreferEquipDobble;
            }
            else
            {
                judgementResult.isPreferEquip = true;
            }

            if (!judgementResult.isPreferEquip)
            {
                // Builds the comma-separated names of missing items for the {0} slot. A dobble's
                // name comes from its character entry. A power's name comes from its level-1
                // power-up entry.
                for (int i = 0; i < tempHasDobbleList.Count; i++)
                {
                    judgementResult.equipReplaceText.Append(MonoSingleton<DobbleDataManager>.instance.dobbleCharacterDictionary[tempHasDobbleList[i]].name);
                    judgementResult.equipReplaceText.Append(separator);
                }

                for (int i = 0; i < tempHasPowerList.Count; i++)
                {
                    var skill = new Skill_ID_Level(MonoSingleton<DobbleDataManager>.instance.dobblePowerDictionary[tempHasPowerList[i]], 1);
                    judgementResult.equipReplaceText.Append(MonoSingleton<DobbleDataManager>.instance.dobblePowerUpDictionary[skill].name);
                    judgementResult.equipReplaceText.Append(separator);
                }
                // Cuts off the trailing ", ". This assumes at least one name was appended.
                judgementResult.equipReplaceText.Remove(judgementResult.equipReplaceText.Length - separator.Length, separator.Length);

                // isPreferEquipHas becomes true when any missing dobble ID is a key of the owned
                // dobbleInfos, or any missing power ID is a key of the owned powerInfos. The
                // button then points to the collection instead of the shop.
                foreach (string k in tempHasDobbleList)
                {
                    if (judgementResult.isPreferEquipHas) break;
                    foreach (string j in UserProfile.current.gameInfo.dobbleInfos.Keys)
                    {
                        if (judgementResult.isPreferEquipHas) break;
                        if (k == j)
                        {
                            judgementResult.isPreferEquipHas = true;
                            break;
                        }
                    }
                }

                foreach (string k in tempHasPowerList)
                {
                    if (judgementResult.isPreferEquipHas) break;
                    foreach (string j in UserProfile.current.gameInfo.powerInfos.Keys)
                    {
                        if (judgementResult.isPreferEquipHas) break;
                        if (k == j)
                        {
                            judgementResult.isPreferEquipHas = true;
                            break;
                        }
                    }
                }

                // With the equipment check failed, the level check is skipped and isPreferLevel
                // stays false.
                return;
            }



            bool preferDobbleLevelCondition = false;
            bool[] preferPowerLevelCondition = new bool[equipedPowerIDs.Length];
            for (int i = 0; i < preferPowerLevelCondition.Length; i++)
            {
                preferPowerLevelCondition[i] = false;
            }
            // Reaching here with a dobble requirement implies isPreferEquipDobble was true, so
            // indexDobble holds a valid index into preferDobbleLevels.
            if (hasDobbleRequirement)
            {
                if (UserProfile.current.gameInfo.dobbleInfos[equipedDobbleID].level >= bd.preferDobbleLevels[indexDobble])
                {
                    preferDobbleLevelCondition = true;
                }
            }
            if (hasPowerRequirement)
            {
                // Only equipped slots that matched a preferred power are compared with the
                // preferred level. Unmatched slots count as satisfied.
                for (int i = 0; i < equipedPowerIDs.Length; i++)
                {
                    if (indexPower[i] >= 0)
                    {
                        if (UserProfile.current.gameInfo.powerInfos[equipedPowerIDs[i]].level >= bd.preferPowerLevels[indexPower[i]])
                        {
                            preferPowerLevelCondition[i] = true;
                        }
                    }
                    else
                    {
                        preferPowerLevelCondition[i] = true;
                    }
                }
            }

            // Same combination as for equipment: an absent requirement passes, and the level check
            // holds only if every relevant condition holds.
            if (hasDobbleRequirement && hasPowerRequirement)
            {
                judgementResult.isPreferLevel = preferDobbleLevelCondition;
                for (int i = 0; i < preferPowerLevelCondition.Length; i++)
                {
                    judgementResult.isPreferLevel = judgementResult.isPreferLevel && preferPowerLevelCondition[i];
                }
            }
            else if (!hasDobbleRequirement && hasPowerRequirement)
            {
                judgementResult.isPreferLevel = true;
                for (int i = 0; i < preferPowerLevelCondition.Length; i++)
                {
                    judgementResult.isPreferLevel = judgementResult.isPreferLevel && preferPowerLevelCondition[i];
                }
            }
            else if (hasDobbleRequirement && !hasPowerRequirement)
            {
                judgementResult.isPreferLevel = preferDobbleLevelCondition;
            }
            else
            {
                judgementResult.isPreferLevel = true;
            }

            if (!judgementResult.isPreferLevel)
            {
                if (hasDobbleRequirement)
                {
                    InventoryItem dobbleCardInventory = GetDobbleCardInventory(equipedDobbleID);
                    DobbleCharacterProperty dcp = MonoSingleton<DobbleDataManager>.instance.GetCharacterProperty(equipedDobbleID);
                    DobbleSkillProperty curSkill = MonoSingleton<DobbleDataManager>.instance.GetSkillProperty(dcp.powerUpID, dcp.level);
                    int currentCount = dobbleCardInventory == null ? 0 : dobbleCardInventory.count;

                    // An upgrade is only considered below level 10. It is possible when the
                    // matching card count reaches levelUpCard and gold is at least levelUpGold.
                    if(dcp.level < 10)
                    {
                        judgementResult.isPreferLevelHas = (currentCount >= curSkill.levelUpCard) && !(UserProfile.current.gameInfo.gold < curSkill.levelUpGold);
                    }
                }
                if (hasPowerRequirement)
                {
                    // Checks every equipped power at its owned level, whether preferred or not.
                    // The loop stops as soon as one affordable upgrade is found, including one
                    // already found for the dobble.
                    for (int i = 0; i < equipedPowerIDs.Length; i++)
                    {
                        if(judgementResult.isPreferLevelHas)
                        {
                            break;
                        }
                        Skill_ID_Level current = new Skill_ID_Level(MonoSingleton<DobbleDataManager>.instance.dobblePowerDictionary[equipedPowerIDs[i]], UserProfile.current.gameInfo.powerInfos[equipedPowerIDs[i]].level);
                        DobbleSkillProperty dobbleSkillProperty;
                        MonoSingleton<DobbleDataManager>.instance.dobblePowerUpDictionary.TryGetValue(current, out dobbleSkillProperty);
                        InventoryItem powerCardInventory = GetPowerCardInventory(dobbleSkillProperty.characterID);
                        int currentCount = powerCardInventory == null ? 0 : powerCardInventory.count;
                        if (dobbleSkillProperty.level < 10)
                        {
                            judgementResult.isPreferLevelHas = (currentCount >= dobbleSkillProperty.levelUpCard) && !(UserProfile.current.gameInfo.gold < dobbleSkillProperty.levelUpGold);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// The order of priority is: equipment mismatch, then level shortfall, then a random general
    /// hint. The two equipment messages substitute the missing names for {0}.
    /// </summary>
    public string GetDynamicHintText()
    {
        if (BattleManager.Instance.battleData == null) return string.Empty;
        if (!judgementResult.isPreferEquip)
        {
            if (judgementResult.isPreferEquipHas)
            {
                return LocalizationManager.Get(LOC_EQUIP).Replace(REPLACE_STRING, judgementResult.equipReplaceText.ToString());
            }
            else
            {
                return LocalizationManager.Get(LOC_EQUIP_SHOP).Replace(REPLACE_STRING, judgementResult.equipReplaceText.ToString());
            }
        }
        else if (!judgementResult.isPreferLevel)
        {
            if (judgementResult.isPreferLevelHas)
            {
                return LocalizationManager.Get(LOC_UPGRAD);
            }
            else
            {
                return LocalizationManager.Get(LOC_UPGRAD_SHOP);
            }
        }
        else
        {
            // The integer overload of Random.Range excludes the maximum, so the index lands in
            // 0..Length-1. At least one entry in otherHints is needed.
            int index = Random.Range(0, BattleManager.Instance.battleData.otherHints.Length);
            return LocalizationManager.Get(BattleManager.Instance.battleData.otherHints[index]);
        }
    }

    private void SetDefaultResult()
    {
        judgementResult.isPreferEquipDobble = false;
        judgementResult.isPreferEquipPower = false;
        judgementResult.isPreferEquip = false;
        judgementResult.isPreferEquipHas = false;
        judgementResult.isPreferLevel = false;
        judgementResult.isPreferLevelHas = false;
        // A fresh builder each time, so the names from a previous Judge call are not appended to
        // again.
        judgementResult.equipReplaceText = new StringBuilder(string.Empty, 50);
    }

    /// <summary>
    /// Linear scan of the inventory for the first item whose card template points at this dobble.
    /// Returns null when there is none, and the callers then treat the count as 0.
    /// </summary>
    private InventoryItem GetDobbleCardInventory(string dobbleId)
    {
        InventoryItem inventoryItem = null;
        foreach (InventoryItem value in UserProfile.current.gameInfo.inventoryItems.Values)
        {
            DobbleCardTemplateInfo dobbleCardTemplateInfo;
            GamePlayDataManager.instance.dobbleCardInfos.TryGetValue(value.id, out dobbleCardTemplateInfo);
            if (dobbleCardTemplateInfo != null && dobbleCardTemplateInfo.dobbleId == dobbleId)
            {
                inventoryItem = value;
                break;
            }
        }
        return inventoryItem;
    }

    private InventoryItem GetPowerCardInventory(string powerId)
    {
        InventoryItem inventoryItem = null;
        foreach (InventoryItem value in UserProfile.current.gameInfo.inventoryItems.Values)
        {
            PowerCardTemplateInfo powerCardTemplateInfo;
            GamePlayDataManager.instance.powerCardInfos.TryGetValue(value.id, out powerCardTemplateInfo);
            if (powerCardTemplateInfo != null && powerCardTemplateInfo.powerId == powerId)
            {
                inventoryItem = value;
                break;
            }
        }
        return inventoryItem;
    }

    /// <summary>
    /// Returns true only if every entry of shortList occurs somewhere in longList. An empty
    /// shortList returns false. Example: {A,B} against {B,C,A} is true, and {A,D} against the same
    /// list is false.
    /// </summary>
    private bool JudgePower(string[] shortList, string[] longList)
    {
        bool[] cond = new bool[shortList.Length];
        for (int i = 0; i < cond.Length; i++)
        {
            cond[i] = false;
        }
        for (int i = 0; i < shortList.Length; i++)
        {
            int j = 0;
            for (j = 0; j < longList.Length; j++)
            {
                if (shortList[i] == longList[j])
                {
                    cond[i] = true;
                    break;
                }
            }
        }

        bool final = false;
        if (cond.Length > 0)
        {
            final = cond[0];
            for (int i = 1; i < cond.Length; i++)
            {
                final = final && cond[i];
            }
        }
        return final;
    }

    /// <summary>
    /// isPreferEquip and isPreferLevel record whether each check passed. The two "Has" flags record
    /// whether the owned items, cards and gold are enough to fix a failure without the shop.
    /// equipReplaceText holds the missing item names.
    /// </summary>
    public struct JudgementResult
    {
        public bool isPreferEquipDobble;
        public bool isPreferEquipPower;
        public bool isPreferEquip;
        public bool isPreferEquipHas;
        public bool isPreferLevel;
        public bool isPreferLevelHas;
        public StringBuilder equipReplaceText;
    }
}

public class UIDynamicHint : MonoBehaviour
{
    [SerializeField]
    private Text _txtDynamicTip1;
    [SerializeField]
    private Text _txtDynamicTip2;
    [SerializeField]
    private Button _btnGo;

    /// <summary>
    /// Reused across Judge calls, and the result is reset at the start of each one.
    /// </summary>
    private DynamicEndGameHint dynamicEndGameHint = new DynamicEndGameHint();

    /// <summary>
    /// The order matters: SetTxt and SetBtn both read the result that dynamicEndGameHint.Judge
    /// leaves behind.
    /// </summary>
    public void Judge()
    {
        dynamicEndGameHint.Judge();
        SetTxt();
        SetBtn();
    }

    private void SetTxt()
    {
        // When everything matches, the random general hint goes to the first text field and the
        // button is hidden. Otherwise the corrective hint goes to the second field beside the
        // button.
        if (dynamicEndGameHint.judgementResult.isPreferEquip && dynamicEndGameHint.judgementResult.isPreferLevel)
        {
            _btnGo.gameObject.SetActive(false);
            _txtDynamicTip1.gameObject.SetActive(true);
            _txtDynamicTip1.text = dynamicEndGameHint.GetDynamicHintText();
        }
        else
        {
            _btnGo.gameObject.SetActive(true);
            _txtDynamicTip2.gameObject.SetActive(true);
            _txtDynamicTip2.text = dynamicEndGameHint.GetDynamicHintText();
        }
    }

    private void SetBtn()
    {
        // Clears the previous listeners so that repeated Judge calls do not stack handlers on one
        // click.
        _btnGo.onClick.RemoveAllListeners();
        // The collection is the target when a failed check can be fixed from owned items.
        // Otherwise it is the shop, which also covers the hidden-button case where both checks
        // passed.
        if ((!dynamicEndGameHint.judgementResult.isPreferEquip && dynamicEndGameHint.judgementResult.isPreferEquipHas) || (!dynamicEndGameHint.judgementResult.isPreferLevel && dynamicEndGameHint.judgementResult.isPreferLevelHas))
        {
            // The dobble collection is opened if the dobble does not match, else the power
            // collection if the powers do not match. A level-only shortfall falls back to the
            // dobble collection.
            if (!dynamicEndGameHint.judgementResult.isPreferEquipDobble)
            {
                _btnGo.onClick.AddListener(OnOpenCollectionDobble);
            }
            else if (!dynamicEndGameHint.judgementResult.isPreferEquipPower)
            {
                _btnGo.onClick.AddListener(OnOpenCollectionPower);
            }
            else
            {
                _btnGo.onClick.AddListener(OnOpenCollectionDobble);
            }
        }
        else
        {
            _btnGo.onClick.AddListener(OnOpenShop);
        }
    }

    private void OnOpenCollectionDobble()
    {
        AudioManager.Instance.PlaySFX("SFX_Button");
        // Does nothing if the collection is already open on its dobble panel.
        if (MonoSingleton<UIManager>.instance.IsOpen("UISceneCollection") && MonoSingleton<UIManager>.instance.GetUIComponent<UISceneCollection>("UISceneCollection").PanelType == UISceneCollection.EPanel.DOBBLE)
        {
            return;
        }
        // Both branches open the collection. Only when the top screen is not already a collection
        // screen is isFromMainmenu cleared.
        if (MonoSingleton<UIManager>.instance.TopScreenType == AnalyticsLogger.EScreenType.COLLECTION_DOBBLE ||
            MonoSingleton<UIManager>.instance.TopScreenType == AnalyticsLogger.EScreenType.COLLECTION_POWER)
        {
            MonoSingleton<UIManager>.instance.Open("UISceneCollection");
        }
        else
        {
            MonoSingleton<UIManager>.instance.Open("UISceneCollection");
            MonoSingleton<UIManager>.instance.GetUIComponent<UISceneCollection>("UISceneCollection").isFromMainmenu = false;
        }
        
        MonoSingleton<UIManager>.instance.GetUIComponent<UISceneCollection>("UISceneCollection").PanelType = UISceneCollection.EPanel.DOBBLE;
        MonoSingleton<UIManager>.instance.GetUIComponent<UISceneCollection>("UISceneCollection").DispalyPanel();
        MonoSingleton<UIManager>.instance.GetUIComponent<UISceneCollection>("UISceneCollection")._panelDobble.GenerateDobbleCards(UISceneCollection.EDobbleSettingType.Attacker, false);

        UIManagerForBattle.Instance.uiGameResultMenu.gameObject.SetActive(false);

        // Scrolls to the first preferred dobble. TryGetValue leaves targetDobble null if that ID
        // is unknown.
        bool hasDobbleRequirement = !(BattleManager.Instance.battleData.preferDobbleIDs.Length == 1 && BattleManager.Instance.battleData.preferDobbleIDs[0] == string.Empty);
        if (hasDobbleRequirement)
        {
            DobbleCharacterProperty targetDobble;
            MonoSingleton<DobbleDataManager>.instance.dobbleCharacterDictionary.TryGetValue(BattleManager.Instance.battleData.preferDobbleIDs[0], out targetDobble);
            MonoSingleton<UIManager>.instance.GetUIComponent<UISceneCollection>("UISceneCollection")._panelDobble.MoveToDobbleCardLine(targetDobble);
        }
    }

    private void OnOpenCollectionPower()
    {
        AudioManager.Instance.PlaySFX("SFX_Button");

        if (MonoSingleton<UIManager>.instance.TopScreenType == AnalyticsLogger.EScreenType.COLLECTION_DOBBLE ||
            MonoSingleton<UIManager>.instance.TopScreenType == AnalyticsLogger.EScreenType.COLLECTION_POWER)
        {
            MonoSingleton<UIManager>.instance.Open("UISceneCollection");
        }
        else
        {
            MonoSingleton<UIManager>.instance.Open("UISceneCollection");
            MonoSingleton<UIManager>.instance.GetUIComponent<UISceneCollection>("UISceneCollection").isFromMainmenu = false;
        }
        // Resets the power panel's slot index to 0 before it is displayed.
        MonoSingleton<UIManager>.instance.GetUIComponent<UISceneCollection>("UISceneCollection")._panelPower._currentSlotIndex = 0;
        MonoSingleton<UIManager>.instance.GetUIComponent<UISceneCollection>("UISceneCollection").PanelType = UISceneCollection.EPanel.POWER;
        MonoSingleton<UIManager>.instance.GetUIComponent<UISceneCollection>("UISceneCollection").DispalyPanel();
        MonoSingleton<UIManager>.instance.GetUIComponent<UISceneCollection>("UISceneCollection")._panelPower.GeneratePowerCards(UISceneCollection.EDobbleSettingType.Attacker, false);
        
        UIManagerForBattle.Instance.uiGameResultMenu.gameObject.SetActive(false);

        bool hasPowerRequirement = !(BattleManager.Instance.battleData.preferPowerIDs.Length == 1 && BattleManager.Instance.battleData.preferPowerIDs[0] == string.Empty);
        if (hasPowerRequirement)
        {
            DobbleSkillProperty cardPower;
            // The preferred power is looked up at level 1, the same key used for its display name
            // in Judge.
            Skill_ID_Level cardPowerKey = new Skill_ID_Level(MonoSingleton<DobbleDataManager>.instance.dobblePowerDictionary[BattleManager.Instance.battleData.preferPowerIDs[0]], 1);
            MonoSingleton<DobbleDataManager>.instance.dobblePowerUpDictionary.TryGetValue(cardPowerKey, out cardPower);
            MonoSingleton<UIManager>.instance.GetUIComponent<UISceneCollection>("UISceneCollection")._panelPower.MoveToPowerCardLine(cardPower);
        }
    }

    private void OnOpenShop()
    {
        // While offline, the click only disables the button, and the shop is not opened.
        if (MonoSingleton<NetworkManager>.instance.offline)
        {
            _btnGo.interactable = false;
            return;
        }
        _btnGo.interactable = true;
        AudioManager.Instance.PlaySFX("SFX_Button");
        MonoSingleton<UIManager>.instance.Open("UISceneShop");
        // The event label comes from TopScreenType, read after the shop has been opened.
        MonoSingleton<AnalyticsLogger>.instance.LogShopStartEvent(MonoSingleton<AnalyticsLogger>.instance.GetSessionId("ShopStart"), MonoSingleton<UIManager>.instance.TopScreenType == AnalyticsLogger.EScreenType.COLLECTION_DOBBLE ? "get_more_dobbles" : "get_more_powers", "not_available");
    }
}
