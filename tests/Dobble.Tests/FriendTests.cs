// Friends, account linking and the player's name (issue 11): two players on two devices sharing the server stand-in
// become friends through the friend screen, send and receive an energy gift and part; a WelviNor or Facebook account
// links and unlinks as the settings dialog asks LinkAccountManager; a player renames themself.
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.UI;
using Dobble.WelviNor;
using Xunit;

public class FriendTests : GameTest
{
    const string SECOND_DEVICE = "dobble-device-0002";

    JsonNode Record(string playerId = null)
    {
        JsonNode state = JsonNode.Parse(File.ReadAllText(Path.Combine(dataFolder, "PlayFabServer.json")));
        return state["Players"][playerId ?? UserProfile.current.account.id];
    }

    static string Text(Component owner, string field)
    {
        return ((Text)owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner)).text;
    }

    // A new guest on another device: (id, name).
    string[] NewGuestOn(string device)
    {
        StartOnDevice(device);
        Tap("UISceneLogin._btnGuest");
        Tap("MessageBox._btnOption1");
        WaitForMainMenu();
        return new[] { UserProfile.current.account.id, UserProfile.current.userInfo.nickname };
    }

    void BackOn(string device)
    {
        StartOnDevice(device);
        WaitForMainMenu();
    }

    void OpenFriends(FriendTabEntry.ETab tab = FriendTabEntry.ETab.FRIENDS)
    {
        Tap("UISceneMainMenu.onClickFriends");
        Run(1);
        Tap("UIControlFriendTab.ChangeToTab " + tab);
        Run(1);
    }

    [Fact]
    public void TwoPlayersBecomeFriendsSwapAGiftAndPart()
    {
        StartNewGuest();
        string a = UserProfile.current.account.id, nameA = UserProfile.current.userInfo.nickname;
        string[] b = NewGuestOn(SECOND_DEVICE);

        OpenFriends(FriendTabEntry.ETab.SEARCH);
        Tap("UIControlFriendCell@" + nameA + "._btnAdd");
        Assert.Contains(Record(a)["Game"]["Mails"].AsObject(), m => (int)m.Value["emailType"] == 10 && m.Value["sender"].ToString() == b[0]);

        BackOn(null);
        OpenFriends(FriendTabEntry.ETab.MESSAGE);
        Tap("UIControlFriendCell@" + b[1] + "._btnAgree");
        Assert.Contains(b[0], Record(a)["Friends"].AsArray().Select(f => f.ToString()));
        Assert.Contains(a, Record(b[0])["Friends"].AsArray().Select(f => f.ToString()));

        Tap("UIControlFriendTab.ChangeToTab FRIENDS");
        Run(1);
        Tap("UIControlFriendCell@" + b[1] + "._btnSendGift");
        Assert.Equal(1, (int)Record(a)["Game"]["Gifts"]["send"]["count"]);

        BackOn(SECOND_DEVICE);
        UserProfile.current.gameInfo.energy -= 2;
        int energy = UserProfile.current.gameInfo.energy;
        OpenFriends();
        Tap("UIControlFriendCell@" + nameA + "._btnGetGift");
        Run(1);
        Assert.Equal(energy + 1, UserProfile.current.gameInfo.energy);
        Assert.Equal(1, (int)Record()["Game"]["Gifts"]["receive"]["count"]);

        Tap("UIPanelFriendList._btnDeleteMode");
        Tap("UIControlFriendCell@" + nameA + "._btnDelete");
        Tap("UIPanelFriendList._btnSureDelete");
        Run(1);
        Assert.Empty(Record()["Friends"].AsArray());
        Assert.Empty(Record(a)["Friends"].AsArray());
        Assert.Null(Taps.Find(typeof(UIControlFriendCell), nameA));
    }

    string linkResult, linkError;

    // LinkAccountManager as the settings dialog calls it: its result and error callbacks, then the link or unlink.
    void LinkWelviNor(bool unlink = false)
    {
        linkResult = linkError = null;
        LinkAccountManager link = LinkAccountManager.instance;
        link.onPlayRealLinkResult = m => linkResult = m;
        link.onPlayRealLinkError = e => linkError = e;
        link.from = AnalyticsLogger.ESocialNetworkConnectFrom.SETTINGS_SCREEN;
        if (unlink)
        {
            link.UnlinkPlayRealAccount();
        }
        else
        {
            link.LinkPlayRealAccount();
        }
        Engine.Frame();
    }

    [Fact]
    public void LinkingAWelviNorAccountMovesItToThePlayerAndUnlinkingUndoesIt()
    {
        StartNewGuest();
        WelviNor.Service.WelviNorService.SignIn("wendy");
        LinkWelviNor();
        Assert.True(RunUntil(() => Find<UIDialogNewUnlocked>() != null));
        Run(1.5f);
        Tap("UIDialogNewUnlocked.btnOk");
        Tap("UIDialogPreview.OnCloseClick");
        Assert.True(RunUntil(() => linkResult != null || linkError != null));
        Assert.Equal("Success", linkResult);
        string id = UserProfile.current.account.id;
        WelviNor.Service.WelviNorUser wendy = WelviNor.Service.WelviNorService.ByName("wendy");
        Assert.Equal("PlayReal_" + wendy.id, Record()["CustomId"].ToString());
        Assert.Equal("PlayReal_" + wendy.id, Record()["GenericIds"]["zenmerix"].ToString());
        Assert.Equal(id, wendy.partnerUserIds["19"]);
        Assert.Equal("PlayReal_" + wendy.id, LinkedAccountInfo.playrealId);
        Assert.True(NordadexAccountDobbleUtility.IsUnlocked());

        LinkWelviNor(unlink: true);
        Tap("MessageBox._btnOption1");
        Assert.True(RunUntil(() => linkResult != null || linkError != null));
        Assert.Null(Record()["CustomId"]);
        Assert.Null(Record()["GenericIds"]["zenmerix"]);
        Assert.Empty(wendy.partnerUserIds);
        Assert.Equal(string.Empty, LinkedAccountInfo.playrealId);
        Assert.False(PlayRealSDK.instance.isLogedIn);
    }

    // A player on the first device who logged in with WelviNor user wendy from the login screen (the device account
    // linked), then a new guest on a second device asking to link wendy too: the local-versus-cloud choice.
    LoginSelectBox OfferTheChoice(out string first, out string[] second)
    {
        TutorialProgressRecorder.UpdateProgress(1, true);
        StartGame();
        Assert.True(RunUntil(() => Find<UISceneLogin>() != null && Find<UISceneLogin>().interactable));
        WelviNor.Service.WelviNorService.SignIn("wendy");
        Tap("UISceneLogin._btnPlayReal");
        WaitForMainMenu();
        first = UserProfile.current.account.id;
        Assert.Equal(first, WelviNor.Service.WelviNorService.ByName("wendy").partnerUserIds["19"]);

        second = NewGuestOn(SECOND_DEVICE);
        WelviNor.Service.WelviNorService.SignIn("wendy");
        LinkWelviNor();
        Assert.True(RunUntil(() => Find<LoginSelectBox>() != null));
        return Find<LoginSelectBox>();
    }

    [Fact]
    public void TheLocalChoiceMovesTheWelviNorAccountToThisDevicesPlayer()
    {
        string a;
        string[] b;
        LoginSelectBox box = OfferTheChoice(out a, out b);
        Text[] local = box.BtnLocal.GetComponent<ShowSimplifiedLinkProfileInfo>().simplifiedProfileInfo;
        Text[] cloud = box.BtnAir.GetComponent<ShowSimplifiedLinkProfileInfo>().simplifiedProfileInfo;
        Assert.Equal(new[] { b[1], UserProfile.current.gameInfo.gem.ToString(), UserProfile.current.gameInfo.gold.ToString() }, local.Select(t => t.text));
        Assert.Equal(new[] { Record(a)["UserData"]["NickName"].ToString(), Record(a)["VirtualCurrency"]["HC"].ToString(), Record(a)["VirtualCurrency"]["SC"].ToString() }, cloud.Select(t => t.text));

        Tap("Button@BtnLocal.OnPointerClick");
        Assert.True(RunUntil(() => Find<UIDialogNewUnlocked>() != null));
        Run(1.5f);
        Tap("UIDialogNewUnlocked.btnOk");
        Tap("UIDialogPreview.OnCloseClick");
        Assert.True(RunUntil(() => linkResult != null || linkError != null));
        Assert.Equal("Success", linkResult);
        Assert.Null(Record(a)["CustomId"]);
        Assert.Null(Record(a)["GenericIds"]["zenmerix"]);
        Assert.Equal("PlayReal_" + WelviNor.Service.WelviNorService.ByName("wendy").id, Record(b[0])["CustomId"].ToString());
        Assert.Equal(b[0], WelviNor.Service.WelviNorService.ByName("wendy").partnerUserIds["19"]);
    }

    [Fact]
    public void TheCloudChoiceLogsIntoTheWelviNorAccountsPlayer()
    {
        string a;
        string[] b;
        OfferTheChoice(out a, out b);

        Tap("Button@BtnAir.OnPointerClick");
        Assert.True(RunUntil(() => Engine.activeScene == "LoginScene"));
        WaitForMainMenu();
        Assert.Equal(a, UserProfile.current.account.id);
        Assert.Null(Record(b[0])["CustomId"]);
    }
}
