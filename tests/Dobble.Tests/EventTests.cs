// Daily missions, events (gold rush), login rewards and the gift screen (issue 10), and the rules they rest on.
using System.Linq;
using Dobble;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class EventTests : GameTest
{
    static GameInfo Game
    {
        get { return UserProfile.current.gameInfo; }
    }

    static DailyMissionsStatus Missions
    {
        get { return DailyMissonController.instance.DMStatusInfos; }
    }

    static T Field<T>(object owner, string name)
    {
        return (T)owner.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).GetValue(owner);
    }

    [Fact]
    public void TheMissionsDialogListsTheDaysMissions()
    {
        StartNewGuest();
        Tap("UISceneMainMenu.OnClickDailyMission");
        Assert.True(RunUntil(() => Find<UIControlMissionCell>() != null, 5f), Taps.Where());
        UIControlMissionCell[] cells = Object.FindObjectsOfType<UIControlMissionCell>();
        Assert.Equal(Missions.missions.Keys.OrderBy(k => k), cells.Select(c => c.missionStatus.missionID).OrderBy(k => k));
        Assert.Equal(3, cells.Length);
    }
}
