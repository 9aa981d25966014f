// The start: LoginScene to the main menu as a new guest, the guest warning's cancel, and the returning player.
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartTests : GameTest
{
    static string Text(Component owner, string field)
    {
        return ((Text)owner.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).GetValue(owner)).text;
    }

    [Fact]
    public void NewGuestReachesTheMainMenuWithANewProfile()
    {
        StartNewGuest();

        UserProfile profile = UserProfile.current;
        Assert.False(string.IsNullOrEmpty(profile.account.id));
        Assert.Matches(new Regex("^Player[0-9]{6}$"), profile.userInfo.nickname);
        Assert.Equal(1, profile.gameInfo.level);
        Assert.True(profile.gameInfo.energy > 0);
        UIControlPlayerInfo bar = Find<UIControlPlayerInfo>();
        Assert.Equal(profile.userInfo.nickname, Text(bar, "_txtName"));
        Assert.Equal("1", Text(bar, "_txtLevel"));
        Assert.Equal(string.Format("{0:n0}", profile.gameInfo.gold), Text(bar, "_txtGold"));
        Assert.Equal(string.Format("{0:n0}", profile.gameInfo.gem), Text(bar, "_txtGem"));
        Assert.Equal(profile.gameInfo.energy.ToString(), Text(bar, "_txtEnergy"));
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, string.Format("profile_{0}_{1}.json", ServerConfig.ServerId, profile.account.id))));
        Assert.True(RunUntil(() => Find<UISceneLogin>() == null, 5), "the login screen stays");
    }

    [Fact]
    public void CancellingTheGuestWarningOffersTheChoiceAgain()
    {
        StartGame();
        Tap("UISceneLogin._btnGuest");
        Tap("MessageBox._btnOption2");
        Run(1);

        Assert.Equal("LoginScene", Engine.activeScene);
        Assert.True(Find<UISceneLogin>().interactable);
        Assert.Null(UserProfile.current);

        Tap("UISceneLogin._btnGuest");
        Tap("MessageBox._btnOption1");
        WaitForMainMenu();
    }

    [Fact]
    public void ReturningPlayerLogsIntoTheSameAccountWithTheSavedProfile()
    {
        StartNewGuest();
        string id = UserProfile.current.account.id;
        string name = UserProfile.current.userInfo.nickname;
        UserProfile.current.gameInfo.energy -= 1;
        int energy = UserProfile.current.gameInfo.energy;
        UserProfileManager.instance.Save();

        Restart();

        Assert.Null(Find<MessageBox>());
        Assert.Equal(id, UserProfile.current.account.id);
        Assert.Equal(name, UserProfile.current.userInfo.nickname);
        Assert.Equal(energy, UserProfile.current.gameInfo.energy);
        Assert.Equal(name, Text(Find<UIControlPlayerInfo>(), "_txtName"));
    }

    [Fact]
    public void ServerItemsSetTotalsAndUnlockWhileLocalRewardsAdd()
    {
        UserProfile.current = UserProfileManager.instance.CreateDefaultProfile();
        string unlocked = null;
        System.Action<EventBase> onUnlocked = e => unlocked = (string)e.eventValue;
        EventDispatcher.Instance.RegistEventListener("DobbleUnlocked", onUnlocked);

        UserProfileManager.instance.UpdateItems(new System.Collections.Generic.List<ItemInfo>
        {
            new ItemInfo { id = "SC", count = 500 }, new ItemInfo { id = "Experience", count = 160 }, new ItemInfo { id = "Dobble_2", count = 3 },
        });
        UserProfileManager.instance.ModifyItems(new System.Collections.Generic.List<ItemInfo>
        {
            new ItemInfo { id = "SC", count = 10, type = ItemType.Gold }, new ItemInfo { id = "DobbleCard_2", count = 2, type = ItemType.DobbleCard },
        });
        EventDispatcher.Instance.RemoveEventListener("DobbleUnlocked", onUnlocked);

        GameInfo gameInfo = UserProfile.current.gameInfo;
        Assert.Equal(510, gameInfo.gold);
        Assert.Equal(3, gameInfo.level);
        Assert.Equal("Dobble_2", unlocked);
        Assert.Equal(3, gameInfo.dobbleInfos["Dobble_2"].level);
        Assert.True(gameInfo.dobbleInfos["Dobble_2"].isNew);
        Assert.Equal(2, gameInfo.inventoryItems["DobbleCard_2"].count);
    }
}
