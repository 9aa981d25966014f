/*
 * Decides whether a special shop offer should fire by comparing the player's current trophies and
 * level against a snapshot taken by Update. Update must be called before the values change,
 * because IsTriggered returns false until a snapshot exists. For trophies first, then level, it
 * finds the nearest configured threshold above the snapshot. It reports true if the current value
 * has reached that threshold, meaning the player crossed it since the snapshot.
 */
using UnityEngine;

public static class ShopSpecialOfferTrigger
{
    //==============================================================================
    // Public
    //==============================================================================

    static Data _data = null;

    public static void Update()
    {
        if (_data == null) { _data = new Data(); }
        _data.level = UserProfile.current.gameInfo.level;
        _data.duelpoint = UserProfile.current.gameInfo.duelpoint;
        // The snapshot best only ever rises, since it is the max of its old value, the profile's
        // best and the current trophies, so a trophy loss cannot lower it.
        _data.bestDuelPoint = Mathf.Max(_data.bestDuelPoint, Mathf.Max(UserProfile.current.gameInfo.bestDuelPoint, UserProfile.current.gameInfo.duelpoint));
    }

    public static bool IsTriggered()
    {
        if (_data == null) { return false; }

        // 当前玩家当前值
        var playerLevel = UserProfile.current.gameInfo.level;
        // Uses the same max as Update but does not store it, so checking leaves the snapshot
        // unchanged.
        var playerBestDuelPoint = Mathf.Max(_data.bestDuelPoint, Mathf.Max(UserProfile.current.gameInfo.bestDuelPoint, UserProfile.current.gameInfo.duelpoint));

        // 奖杯数等级特惠礼包触发
        SpecialOfferTriggerInfo triggerInfo = null;
        for (int i = 0; i < MonoSingleton<ShopDataManager>.instance.specialOfferTriggerList.Count; ++i)
        {
            var iterTriggerInfo = MonoSingleton<ShopDataManager>.instance.specialOfferTriggerList[i];
            if (iterTriggerInfo.type != SpecialOfferTriggerInfo.Type.Trophy) continue;

            // Only thresholds still above the snapshot are candidates, and the loop keeps the
            // smallest of them. For example, with a snapshot best of 950 and thresholds of 500,
            // 1000 and 1500, it picks 1000, and a current best of 1020 returns true.
            if (iterTriggerInfo.count > _data.bestDuelPoint)
            {
                if (triggerInfo == null)
                {
                    triggerInfo = iterTriggerInfo;
                }
                else
                {
                    // 取最新的
                    if (iterTriggerInfo.count < triggerInfo.count)
                    {
                        triggerInfo = iterTriggerInfo;
                    }
                }
            }
        }

        if (triggerInfo != null)
        {
            if (playerBestDuelPoint >= triggerInfo.count)
            {
                return true;
            }
        }

        // 玩家等级特惠礼包触发
        triggerInfo = null;
        for (int i = 0; i < MonoSingleton<ShopDataManager>.instance.specialOfferTriggerList.Count; ++i)
        {
            var iterTriggerInfo = MonoSingleton<ShopDataManager>.instance.specialOfferTriggerList[i];
            if (iterTriggerInfo.type != SpecialOfferTriggerInfo.Type.PlayerLevel) continue;

            // The level check compares against the raw snapshot level, not a max. A snapshot of 9
            // with thresholds of 10 and 20 picks 10.
            if (iterTriggerInfo.count > _data.level)
            {
                if (triggerInfo == null)
                {
                    triggerInfo = iterTriggerInfo;
                }
                else
                {
                    // 取最新的
                    if (iterTriggerInfo.count < triggerInfo.count)
                    {
                        triggerInfo = iterTriggerInfo;
                    }
                }
            }
        }

        if (triggerInfo != null)
        {
            if (playerLevel >= triggerInfo.count)
            {
                return true;
            }
        }

        // Also reached when no trigger of either type exists or every threshold is at or below the
        // snapshot.
        return false;
    }

    //==============================================================================
    // Private
    //==============================================================================

    // NOTE: 存放触发判断前的数据（如果在PVP结束就触发，数据不会被存)
    class Data
    {
        public int level;
        public int duelpoint; //上次获得的奖杯
        public int bestDuelPoint; //最佳奖杯
    }
}
