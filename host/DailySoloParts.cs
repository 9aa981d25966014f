// What the daily solo prefabs hold besides their root components, as the prefab files would: the screen's reward
// rank item and the rank sprites of the rank items and of the reward dialog.
using System.Collections.Generic;
using UnityEngine;
using static Fields;

public static class DailySoloParts
{
    public static void Build()
    {
        Set(Root<UISceneEventDailySolo>("UISceneEventDailySolo"), "_rewardItemPrefab", Resources.Load<GameObject>("UIControlDailySoloRewardItem"));
        Set(Root<UIControlDailySoloRewardItem>("UIControlDailySoloRewardItem"), "_spTopList", Sprites(5).ToArray());
        Set(Root<UIDialogDailySoloReward>("UIDialogDailySoloReward"), "_spRankList", Sprites(4));
    }

    static List<Sprite> Sprites(int count)
    {
        List<Sprite> sprites = new List<Sprite>();
        for (int i = 0; i < count; i++)
        {
            sprites.Add(Resources.Load<Sprite>("dailysolo_rank_" + i));
        }
        return sprites;
    }

    static T Root<T>(string prefab) where T : Component
    {
        return Resources.Load<GameObject>(prefab).GetComponent<T>();
    }
}
