// What the mission, login reward, gift and gold rush prefabs hold besides their root components, as the prefab files
// would: the progress reward items of the missions dialog, a mission's icon parts, the seven day cells of the login
// grids with the reward item they instantiate, the flying reward and the gold rush's task cell.
using System.Collections;
using Dobble;
using UnityEngine;
using UnityEngine.UI;
using static Fields;

public static class EventParts
{
    public static void Build()
    {
        Component missions = Root("UIDialogDailyMissions", typeof(UIDialogDailyMissions));
        Set(missions, "flyingItem", Resources.Load<GameObject>("UIFlyingItem"));
        IList rewardItems = (IList)Get(missions, "_uiMissionRewardItems");
        while (rewardItems.Count < 3)
        {
            Transform row = New("Reward " + rewardItems.Count, missions.transform).transform;
            UIDialogDailyMissions.UIMissionRewardItem item = new UIDialogDailyMissions.UIMissionRewardItem();
            item.goItem = row.gameObject;
            item.imgIcon = New("ProgressReward" + (rewardItems.Count + 1), row).AddComponent<Image>();
            item.imgIcon.gameObject.AddComponent<AutoScalePingPong>();
            item.rftIcon = item.imgIcon.rectTransform;
            item.imgCheckMark = New("imgCheckMark", row).AddComponent<Image>();
            item.txtMissProgress = New("txtMissProgress", row).AddComponent<Text>();
            item.txtAmount = New("txtAmount", row).AddComponent<Text>();
            item.imgBubbles = new System.Collections.Generic.List<Image>();
            rewardItems.Add(item);
        }

        UIControlMissionCell cell = Resources.Load<GameObject>("UIControlMissionCell").GetComponent<UIControlMissionCell>();
        if (cell.uiControlMissionIcon == null)
        {
            UIControlMissionCell.UIControlMissionIcon icon = new UIControlMissionCell.UIControlMissionIcon();
            icon._goRoot = New("MissionIcon", cell.transform);
            icon._imgCardBg = New("_imgCardBg", icon._goRoot.transform).AddComponent<Image>();
            icon._imgIcon = New("_imgIcon", icon._goRoot.transform).AddComponent<Image>();
            cell.uiControlMissionIcon = icon;
        }

        foreach (System.Type grid in new[] { typeof(UIDialogLoginReward), typeof(UISceneGiftReward) })
        {
            Component dialog = Root(grid.Name, grid);
            Set(dialog, "uiLoginRewardItemPrefab", Resources.Load<GameObject>("UILoginRewardItem"));
            if (((Transform[])Get(dialog, "rewardLists")).Length == 0)
            {
                Transform[] days = new Transform[7];
                for (int i = 0; i < days.Length; i++)
                {
                    GameObject day = New("Day " + (i + 1), dialog.transform);
                    day.AddComponent<Image>();
                    New("Day", day.transform).AddComponent<Text>();
                    Transform title = New("ImgTitle", day.transform).AddComponent<Image>().transform;
                    New("ImgRope1", title).AddComponent<Image>();
                    New("ImgRope2", title).AddComponent<Image>();
                    New("SunShineMask", day.transform);
                    days[i] = New("Rewards", day.transform).transform;
                }
                Set(dialog, "rewardLists", days);
            }
        }

        Set(Root("UISceneEventGoldRush", typeof(UISceneEventGoldRush)), "_taskCellPrefab", Resources.Load<GameObject>("UIControlGoldRushTaskCell"));
    }

    static Component Root(string prefab, System.Type type)
    {
        return Resources.Load<GameObject>(prefab).GetComponent(type);
    }
}
