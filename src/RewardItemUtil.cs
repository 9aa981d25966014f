using UnityEngine;

// The icon sets of rewards, cards, dobbles and missions, by sprite name.
public class RewardItemUtil : MonoSingleton<RewardItemUtil>
{
    public SpriteSet CardIcon;
    public SpriteSet PowerIcon;
    public SpriteSet CommonRewardIcon;
    public SpriteSet StandDobbleIcon;
    public SpriteSet dailyMissionIcon;
    public SpriteSet dailyMissionLocalIcon;
    public SpriteSet comboIcon;

    void Awake()
    {
        ResourceManager resources = MonoSingleton<ResourceManager>.instance;
        CardIcon = resources.GetAsset<SpriteSet>("CardIcon");
        PowerIcon = resources.GetAsset<SpriteSet>("PowerIcon");
        CommonRewardIcon = resources.GetAsset<SpriteSet>("CommonRewardIcon");
        StandDobbleIcon = resources.GetAsset<SpriteSet>("StandDobbleIcon");
        dailyMissionIcon = resources.GetAsset<SpriteSet>("DailyMissionIcon");
        dailyMissionLocalIcon = resources.GetAsset<SpriteSet>("DailyMissionLocalIcon");
        comboIcon = resources.GetAsset<SpriteSet>("ComboIcon");
    }
}
