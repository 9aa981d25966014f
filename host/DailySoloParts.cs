// What the daily solo prefabs hold besides their root components, as the prefab files would: the screen's reward
// rank item, the rank sprites of the rank items and of the reward dialog, and the reward dialog's text keys.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Fields;

public static class DailySoloParts
{
    public static void Build()
    {
        Set(Root<UISceneEventDailySolo>("UISceneEventDailySolo"), "_rewardItemPrefab", Resources.Load<GameObject>("UIControlDailySoloRewardItem"));
        Set(Root<UIControlDailySoloRewardItem>("UIControlDailySoloRewardItem"), "_spTopList", Sprites(5).ToArray());
        UIDialogDailySoloReward reward = Root<UIDialogDailySoloReward>("UIDialogDailySoloReward");
        Set(reward, "_spRankList", Sprites(4));
        // the dialog's texts hold their keys, which its Init localizes
        ((Text)Get(reward, "_txtTitle")).text = "LOC_DAILYSOLO_REWARD_TITLE";
        ((Text)Get(reward, "_txtYouStood")).text = "LOC_DAILYSOLO_REWARD_RANK";
        ((Text)Get(reward, "_txtcollect")).text = "LOC_DAILYSOLO_REWARD_COLLECT";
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
