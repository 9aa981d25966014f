using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

// Keeps the player's profiles on the device, one file a profile under the data folder, per game server;
// UpdateItems sets values as the server sends them (totals), ModifyItems adds deltas.
public class UserProfileManager : MonoSingleton<UserProfileManager>
{
    private const string DEVICE_PROFILE_ID = "device";

    private static readonly JsonSerializerOptions s_jsonOptions = new JsonSerializerOptions { IncludeFields = true };

    private string _serverId = string.Empty;
    private UserProfile _deviceProfile;
    private Dictionary<string, UserProfile> _profiles = new Dictionary<string, UserProfile>();

    public UserProfile profile
    {
        get { return UserProfile.current; }
    }

    // The profile of the device's own account, used when playing offline.
    public UserProfile deviceProfile
    {
        get
        {
            if (_deviceProfile == null)
            {
                _deviceProfile = ReadFile(DEVICE_PROFILE_ID) ?? CreateDefaultProfile();
            }
            return _deviceProfile;
        }
    }

    public int energy
    {
        get { return UserProfile.current.gameInfo.energy; }
    }

    public int gold
    {
        get { return UserProfile.current.gameInfo.gold; }
        set { UpdateGold(value); }
    }

    public void Initialize(string serverId)
    {
        _serverId = serverId ?? string.Empty;
        _deviceProfile = null;
        _profiles.Clear();
    }

    public UserProfile CreateDefaultProfile()
    {
        return new UserProfile();
    }

    public UserProfile Load(string id)
    {
        UserProfile loaded;
        if (!_profiles.TryGetValue(id, out loaded))
        {
            loaded = ReadFile(id);
            if (loaded != null)
            {
                _profiles[id] = loaded;
            }
        }
        return loaded;
    }

    public void Save()
    {
        if (UserProfile.current != null && !string.IsNullOrEmpty(UserProfile.current.account.id))
        {
            _profiles[UserProfile.current.account.id] = UserProfile.current;
        }
        foreach (KeyValuePair<string, UserProfile> pair in _profiles)
        {
            WriteFile(pair.Key, pair.Value);
        }
        if (_deviceProfile != null)
        {
            WriteFile(DEVICE_PROFILE_ID, _deviceProfile);
        }
    }

    // Removes the current profile from the device.
    public void Delete()
    {
        if (UserProfile.current == null)
        {
            return;
        }
        string id = UserProfile.current.account.id;
        _profiles.Remove(id);
        File.Delete(FilePath(id));
    }

    public void UpdateItems(List<ItemInfo> items)
    {
        if (items == null)
        {
            return;
        }
        GameInfo gameInfo = UserProfile.current.gameInfo;
        foreach (ItemInfo item in items)
        {
            switch (TypeOf(item))
            {
                case ItemType.Gold: UpdateGold(item.count); break;
                case ItemType.Gem: UpdateGem(item.count); break;
                case ItemType.Energy: UpdateEnergy(item.count); break;
                case ItemType.OnlineEnergy: gameInfo.onlineEnergy = item.count; break;
                case ItemType.Experience: UpdateExperience(item.count); break;
                case ItemType.DuelPoint: UpdateDuelPoint(item.count); break;
                case ItemType.PVPStar: gameInfo.pvpStar = item.count; break;
                case ItemType.Dobble: SetDobble(item.id, item.count); break;
                case ItemType.Power: SetPower(item.id, item.count); break;
                case ItemType.Symbol: gameInfo.symbolInfos[item.id] = new SymbolInfo { id = item.id }; break;
            }
        }
    }

    public void ModifyItems(List<ItemInfo> items)
    {
        if (items == null)
        {
            return;
        }
        foreach (ItemInfo item in items)
        {
            ModifyItem(item);
        }
    }

    public void ModifyItem(ItemInfo item)
    {
        GameInfo gameInfo = UserProfile.current.gameInfo;
        switch (TypeOf(item))
        {
            case ItemType.Gold: ModifyGold(item.count); break;
            case ItemType.Gem: ModifyGem(item.count); break;
            case ItemType.Energy: ModifyEnergy(item.count); break;
            case ItemType.OnlineEnergy: gameInfo.onlineEnergy += item.count; break;
            case ItemType.Experience: UpdateExperience(gameInfo.experience + item.count); break;
            case ItemType.DuelPoint: UpdateDuelPoint(gameInfo.duelpoint + item.count); break;
            case ItemType.PVPStar: gameInfo.pvpStar += item.count; break;
            case ItemType.Dobble:
                if (!gameInfo.dobbleInfos.ContainsKey(item.id))
                {
                    SetDobble(item.id, 1);
                }
                break;
            case ItemType.Power:
                if (!gameInfo.powerInfos.ContainsKey(item.id))
                {
                    SetPower(item.id, 1);
                }
                break;
            case ItemType.Symbol: gameInfo.symbolInfos[item.id] = new SymbolInfo { id = item.id }; break;
            case ItemType.DobbleCard:
                // a card of a dobble the player lacks unlocks it, as the server's grant does
                DobbleCardTemplateInfo card;
                if (GamePlayDataManager.instance.dobbleCardInfos.TryGetValue(item.id, out card) && !gameInfo.dobbleInfos.ContainsKey(card.dobbleId))
                {
                    SetDobble(card.dobbleId, 1);
                }
                AddToInventory(item.id, item.count);
                break;
            case ItemType.PowerCard:
            case ItemType.Box:
            case ItemType.UnlimitEnergy:
                AddToInventory(item.id, item.count);
                break;
        }
    }

    // Sets the inventory stacks the server sends; a stack used up leaves the inventory.
    public void UpdateInventory(IEnumerable<InventoryItem> items)
    {
        if (items == null)
        {
            return;
        }
        Dictionary<string, InventoryItem> inventory = UserProfile.current.gameInfo.inventoryItems;
        foreach (InventoryItem item in items)
        {
            if (item.count > 0)
            {
                inventory[item.uid] = item;
            }
            else
            {
                inventory.Remove(item.uid);
            }
        }
    }

    public void ModifyGem(int delta)
    {
        UpdateGem(UserProfile.current.gameInfo.gem + delta);
    }

    public void ModifyGold(int delta)
    {
        UpdateGold(UserProfile.current.gameInfo.gold + delta);
    }

    public void ModifyEnergy(int delta)
    {
        UpdateEnergy(UserProfile.current.gameInfo.energy + delta);
    }

    public void ModifyDuelPoint(int delta)
    {
        UpdateDuelPoint(UserProfile.current.gameInfo.duelpoint + delta);
    }

    // Each currency's change is told to the screens that show it (the player bar, the key boxes' counters).
    public void UpdateGem(int value)
    {
        UserProfile.current.gameInfo.gem = value;
        EventDispatcher.Instance.DispatchEvent("GemChanged", value);
    }

    public void UpdateGold(int value)
    {
        UserProfile.current.gameInfo.gold = value;
        EventDispatcher.Instance.DispatchEvent("GoldChanged", value);
    }

    public void UpdateEnergy(int value)
    {
        UserProfile.current.gameInfo.energy = value;
        EventDispatcher.Instance.DispatchEvent("EnergyChanged", value);
    }

    public void UpdatePVPStar(int value)
    {
        UserProfile.current.gameInfo.pvpStar = value;
    }

    public void UpdateDuelPoint(int value)
    {
        GameInfo gameInfo = UserProfile.current.gameInfo;
        gameInfo.duelpoint = value;
        gameInfo.bestDuelPoint = Mathf.Max(gameInfo.bestDuelPoint, value);
    }

    public void UpdateExperience(int value)
    {
        UserProfile.current.gameInfo.experience = value;
        UserProfile.current.gameInfo.level = GamePlayDataManager.instance.GetLevelByExp(value);
    }

    private static ItemType TypeOf(ItemInfo item)
    {
        return item.type != ItemType.Unknown ? item.type : ItemTypeUtilty.GetType(item.id);
    }

    private void SetDobble(string id, int level)
    {
        DobbleInfo info;
        if (UserProfile.current.gameInfo.dobbleInfos.TryGetValue(id, out info))
        {
            info.level = level;
            return;
        }
        info = new DobbleInfo(id, level);
        info.isNew = true;
        UserProfile.current.gameInfo.dobbleInfos[id] = info;
        UserProfile.current.gameInfo.hasNewDobble = true;
        if (MonoSingleton<DobbleDataManager>.HasCreatedInstance)
        {
            // the collection reads what the dobble data holds: a first dobble is equipped at once
            MonoSingleton<DobbleDataManager>.instance.UpdateDobbleData();
        }
        EventDispatcher.Instance.DispatchEvent("DobbleUnlocked", id);
    }

    private void SetPower(string id, int level)
    {
        PowerInfo info;
        if (UserProfile.current.gameInfo.powerInfos.TryGetValue(id, out info))
        {
            info.level = level;
            return;
        }
        info = new PowerInfo(id, level);
        info.isNew = true;
        UserProfile.current.gameInfo.powerInfos[id] = info;
        EventDispatcher.Instance.DispatchEvent("PowerUnlocked", id);
    }

    private void AddToInventory(string id, int count)
    {
        Dictionary<string, InventoryItem> inventory = UserProfile.current.gameInfo.inventoryItems;
        foreach (InventoryItem stack in inventory.Values)
        {
            if (stack.id == id)
            {
                stack.count += count;
                return;
            }
        }
        inventory[id] = new InventoryItem { uid = id, id = id, count = count };
    }

    private string FilePath(string id)
    {
        return Path.Combine(Application.persistentDataPath, string.Format("profile_{0}_{1}.json", _serverId, id));
    }

    private UserProfile ReadFile(string id)
    {
        string path = FilePath(id);
        if (!File.Exists(path))
        {
            return null;
        }
        return JsonSerializer.Deserialize<UserProfile>(File.ReadAllText(path), s_jsonOptions);
    }

    private void WriteFile(string id, UserProfile userProfile)
    {
        File.WriteAllText(FilePath(id), JsonSerializer.Serialize(userProfile, s_jsonOptions));
    }
}
