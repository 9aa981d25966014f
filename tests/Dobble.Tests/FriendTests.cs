// Friends, account linking and the player's name: two players on two devices sharing the server stand-in
// become friends through the friend screen, send and receive an energy gift and part; a WelviNor or Facebook account
// links and unlinks as the settings dialog asks LinkAccountManager; a player renames themself.
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Dobble.WelviNor;
using Facebook.Unity;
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
        ClaimTheDaysLoginReward();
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

        // the other account lost its WelviNor generic id meanwhile: removing it there is refused, which the move passes over
        EditRecord(a, me => me["GenericIds"].AsObject().Remove("zenmerix"));
        Tap("Button@BtnLocal.OnPointerClick");
        Assert.True(RunUntil(() => Find<UIDialogNewUnlocked>() != null));
        Run(1.5f);
        Tap("UIDialogNewUnlocked.btnOk");
        Tap("UIDialogPreview.OnCloseClick");
        Assert.True(RunUntil(() => linkResult != null || linkError != null));
        Assert.Equal("Success", linkResult);
        Assert.Null(Record(a)["CustomId"]);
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

    void LinkFacebook(bool unlink = false)
    {
        linkResult = linkError = null;
        LinkAccountManager link = LinkAccountManager.instance;
        link.onFacebookLinkResult = m => linkResult = m;
        link.onFacebookLinkError = e => linkError = e;
        link.from = AnalyticsLogger.ESocialNetworkConnectFrom.SETTINGS_SCREEN;
        if (unlink)
        {
            link.UnlinkFacebookAccount();
        }
        else
        {
            link.LinkFacebookAccount();
        }
        Engine.Frame();
    }

    [Fact]
    public void LinkingAFacebookAccountRewardsGemsAndUnlinkingUndoesIt()
    {
        StartNewGuest();
        int gems = UserProfile.current.gameInfo.gem;
        FB.TestLogIn("fb-42", "Fiona");
        FB.LogOut();
        LinkFacebook();
        Tap("UIDialogSingleReward._btnOk");
        Assert.True(RunUntil(() => linkResult != null || linkError != null));
        Assert.Equal("Success", linkResult);
        Assert.Equal("fb-42", Record()["FacebookId"].ToString());
        Assert.Equal("fb-42", LinkedAccountInfo.facebookId);
        Assert.Equal(gems + 50, UserProfile.current.gameInfo.gem);
        Assert.Equal(gems + 50, (int)Record()["VirtualCurrency"]["HC"]);

        LinkFacebook(unlink: true);
        Tap("MessageBox._btnOption1");
        Assert.True(RunUntil(() => linkResult != null || linkError != null));
        Assert.Null(Record()["FacebookId"]);
        Assert.Equal(string.Empty, LinkedAccountInfo.facebookId);
        Assert.False(FB.IsLoggedIn);
    }

    [Fact]
    public void LinkingWithNobodySignedInReportsTheSignInCancelled()
    {
        StartNewGuest();
        LinkWelviNor();
        Assert.True(RunUntil(() => linkResult != null || linkError != null));
        Assert.Equal("Success", linkResult);
        LinkFacebook();
        Assert.True(RunUntil(() => linkResult != null || linkError != null));
        Assert.Equal("Success", linkResult);
        Assert.Null(Record()["CustomId"]);
        Assert.Null(Record()["FacebookId"]);
        Assert.Equal(string.Empty, LinkedAccountInfo.playrealId);
    }

    void EditRecord(string playerId, System.Action<JsonNode> edit)
    {
        string file = Path.Combine(dataFolder, "PlayFabServer.json");
        JsonNode state = JsonNode.Parse(File.ReadAllText(file));
        edit(state["Players"][playerId]);
        File.WriteAllText(file, state.ToJsonString());
        typeof(PlayFab.PlayFabClientAPI).Assembly.GetType("PlayFab.Internal.PlayFabServer").GetMethod("Discard").Invoke(null, null);
    }

    // A new guest who reached 100 duel points, back at the main menu: the game asks for a name.
    UIDialogEditPlayerInfo AskedForAName(string device = null)
    {
        if (device == null)
        {
            StartNewGuest();
        }
        else
        {
            NewGuestOn(device);
        }
        EditRecord(UserProfile.current.account.id, me => me["Statistics"]["DuelPoint"] = 100);
        StartOnDevice(device);
        WaitForMainMenu();
        Assert.True(RunUntil(() => Find<UIDialogEditPlayerInfo>() != null, 5f), Taps.Where());
        return Find<UIDialogEditPlayerInfo>();
    }

    [Fact]
    public void APlayerAskedForANameTakesOneAndGetsTheGems()
    {
        AskedForAName();
        int gems = UserProfile.current.gameInfo.gem;
        Tap("type UIDialogEditPlayerInfo._inputFieldOwnName Alice");
        Tap("UIDialogEditPlayerInfo._btnValidate");
        Assert.True(RunUntil(() => Find<UIDialogEditPlayerInfo>() == null, 5f));
        Assert.Equal("Alice", UserProfile.current.userInfo.nickname);
        Assert.Equal("Alice", Text(Find<UIControlPlayerInfo>(), "_txtName"));
        Assert.Equal("Alice", Record()["DisplayName"].ToString());
        Assert.Equal("Alice", Record()["Username"].ToString());
        Assert.Equal("Alice", Record()["UserData"]["NickName"].ToString());
        Assert.True(RunUntil(() => UserProfile.current.gameInfo.gem == gems + 50, 5f));
    }

    void Name(string name)
    {
        Tap("type UIDialogEditPlayerInfo._inputFieldOwnName " + name);
        Tap("UIDialogEditPlayerInfo._btnValidate");
        Run(1);
    }

    [Fact]
    public void ATakenNameIsRefusedWithASuggestionThatCanBeTaken()
    {
        AskedForAName();
        Name("Alice");
        UIDialogEditPlayerInfo dialog = AskedForAName(SECOND_DEVICE);
        Name("Alice");
        Match refusal = Regex.Match(Text(Find<MessageBox>(), "_txtMessage"), "^This name is taken. How about (Alice[0-9]{1,5})[?]$");
        Assert.True(refusal.Success);
        string suggestion = refusal.Groups[1].Value;
        Assert.NotEqual("Alice", Record()["DisplayName"].ToString());

        Tap("MessageBox._btnOption1");
        Run(0.5f);
        Assert.Equal(suggestion, ((InputField)typeof(UIDialogEditPlayerInfo).GetField("_inputFieldOwnName", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog)).text);
        Tap("UIDialogEditPlayerInfo._btnValidate");
        Assert.True(RunUntil(() => Find<UIDialogEditPlayerInfo>() == null, 5f));
        Assert.Equal(suggestion, UserProfile.current.userInfo.nickname);
        Assert.Equal(suggestion, Record()["DisplayName"].ToString());
    }

    [Fact]
    public void ANameIsCheckedForLengthAndWordsBeforeTheServerIsAsked()
    {
        AskedForAName();
        string before = Record()["DisplayName"].ToString();
        Name("");
        Assert.Equal("This name is not allowed", GlobalUIHint.instance.curTextHint);
        Name("Al");
        Assert.Equal("A name has 3 characters at least", GlobalUIHint.instance.curTextHint);
        Name("Alexandra-Josephine");
        Assert.Equal("A name has 18 characters at most", GlobalUIHint.instance.curTextHint);
        Name("StupidAl");
        Assert.Equal("This name is not allowed", Text(Find<MessageBox>(), "_txtMessage"));
        Tap("MessageBox._btnOption1");
        Assert.NotNull(Find<UIDialogEditPlayerInfo>());
        Assert.Equal(before, Record()["DisplayName"].ToString());
        Assert.Null(Record()["Username"]);
    }

    // Two new guests, the first device's then the second's, friends on the server: their ids; the second is playing.
    string[] TwoFriends()
    {
        string a = NewGuestOn(null)[0], b = NewGuestOn(SECOND_DEVICE)[0];
        EditRecord(a, me => me["Friends"].AsArray().Add(b));
        EditRecord(b, me => me["Friends"].AsArray().Add(a));
        return new[] { a, b };
    }

    UIControlFriendCell Cell()
    {
        Assert.True(RunUntil(() => Find<UIControlFriendCell>() != null, 5f));
        return Find<UIControlFriendCell>();
    }

    static Button Btn(Component owner, string field)
    {
        return (Button)owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
    }

    [Fact]
    public void GetAllCollectsEveryGiftWaitingAndItsEnergyIsKeptAfterARestart()
    {
        TutorialProgressRecorder.UpdateProgress(1, true);
        string[] ids = TwoFriends();
        BackOn(null);
        OpenFriends();
        Tap("UIControlFriendCell._btnSendGift");

        BackOn(SECOND_DEVICE);
        UserProfile.current.gameInfo.energy -= 2;
        int energy = UserProfile.current.gameInfo.energy;
        OpenFriends();
        Tap("UIPanelFriendList._btnGetAll");
        Run(1);
        Assert.Equal(1, (int)Record()["Game"]["Gifts"]["receive"]["count"]);
        Assert.Equal(0, (int)Record()["Game"]["Gifts"]["send"]["count"]);
        Assert.Equal(energy + 1, UserProfile.current.gameInfo.energy);
        Assert.Equal(1, (int)Record(ids[0])["Game"]["Gifts"]["send"]["count"]);

        BackOn(SECOND_DEVICE);
        Assert.Equal(energy + 1, UserProfile.current.gameInfo.energy);
        Assert.Equal(energy + 1, (int)Record()["VirtualCurrency"]["AP"]);
    }

    [Fact]
    public void TheDailyGiftLimitsHoldForTheDayAndEndWithIt()
    {
        TutorialProgressRecorder.UpdateProgress(1, true);
        string[] ids = TwoFriends();
        long now = System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        EditRecord(ids[0], me => me["Game"]["Gifts"] = new JsonObject
        {
            ["send"] = new JsonObject { ["count"] = 5, ["lasttimestamp"] = now },
            ["receive"] = new JsonObject { ["count"] = 5, ["lasttimestamp"] = now },
        });
        BackOn(null);
        OpenFriends();
        UIPanelFriendList list = Find<UIPanelFriendList>();
        Assert.Equal("Energy sent today: 5", Text(list, "_txtSendNum"));
        Assert.False(Btn(list, "_btnSendAll").interactable);
        Assert.False(Btn(list, "_btnGetAll").interactable);
        Tap("UIControlFriendCell._btnSendGift");
        Assert.Equal("No more energy to send today", GlobalUIHint.instance.curTextHint);
        Assert.Equal(5, (int)Record()["Game"]["Gifts"]["send"]["count"]);
        Assert.Empty(Record(ids[1])["Game"]["Mails"].AsObject().Where(m => (int)m.Value["emailType"] == 13));

        Tap("UIPanelFriendList._btnBack");
        long yesterday = now - 24L * 3600 * 1000;
        EditRecord(ids[0], me =>
        {
            me["Game"]["Gifts"]["send"]["lasttimestamp"] = yesterday;
            me["Game"]["Gifts"]["receive"]["lasttimestamp"] = yesterday;
        });
        OpenFriends();
        list = Find<UIPanelFriendList>();
        Assert.Equal("Energy sent today: 0", Text(list, "_txtSendNum"));
        Assert.True(Btn(list, "_btnSendAll").interactable);
        Tap("UIControlFriendCell._btnSendGift");
        Run(1);
        Assert.Equal(1, (int)Record()["Game"]["Gifts"]["send"]["count"]);
        Assert.Single(Record(ids[1])["Game"]["Mails"].AsObject().Where(m => (int)m.Value["emailType"] == 13));
    }

    // A new player on that device logged in from the login screen with that WelviNor user: their id.
    string WelviNorPlayerOn(string device, string user)
    {
        TutorialProgressRecorder.UpdateProgress(1, true);
        StartOnDevice(device);
        Assert.True(RunUntil(() => Find<UISceneLogin>() != null && Find<UISceneLogin>().interactable));
        WelviNor.Service.WelviNorService.SignIn(user);
        Tap("UISceneLogin._btnPlayReal");
        WaitForMainMenu();
        return UserProfile.current.account.id;
    }

    [Fact]
    public void WelviNorFriendsAreListedStayAndTheListShowsWhenWelviNorFails()
    {
        string b = WelviNorPlayerOn(SECOND_DEVICE, "bob");
        WelviNor.Service.WelviNorService.Befriend("anna", "bob");
        string a = WelviNorPlayerOn(null, "anna");
        ClaimTheDaysLoginReward();
        OpenFriends();
        Assert.Equal(b, Cell().friendInfo.internalId);
        Assert.Equal(EFriendSource.PlayReal, Cell().friendInfo.EfriendSouce);
        Tap("UIPanelFriendList._btnDeleteMode");
        Tap("UIControlFriendCell._btnDelete");
        Assert.Equal("Only friends made in the game can be removed", GlobalUIHint.instance.curTextHint);
        Tap("UIPanelFriendList._btnBack");

        EditRecord(a, me => me["Friends"].AsArray().Add(b));
        WelviNor.Service.WelviNorService.SignIn("anna");
        OpenFriends();
        Assert.Equal(b, Cell().friendInfo.internalId);
        Assert.Equal(EFriendSource.PlayFab, Cell().friendInfo.EfriendSouce);
        Assert.True(UIPanelFriendList.IsInitEnd);
    }

    [Fact]
    public void AFriendRequestWaitsForItsAnswerAndARefusedOneMakesNoFriends()
    {
        TutorialProgressRecorder.UpdateProgress(1, true);
        string a = NewGuestOn(null)[0], b = NewGuestOn(SECOND_DEVICE)[0];
        OpenFriends(FriendTabEntry.ETab.SEARCH);
        Tap("UIControlFriendCell._btnAdd");
        Run(0.2f);
        Assert.Equal("Request sent", GlobalUIHint.instance.curTextHint);
        Assert.False(Btn(Cell(), "_btnAdd").interactable);
        Tap("UIPanelFriendSearch._btnRefresh");
        Run(1);
        Tap("UIControlFriendCell._btnAdd");
        Run(0.2f);
        Assert.Equal("Your request is waiting for an answer", GlobalUIHint.instance.curTextHint);

        BackOn(null);
        OpenFriends(FriendTabEntry.ETab.MESSAGE);
        Tap("UIControlFriendCell._btnRefuse");
        Run(1);
        Assert.Null(Find<UIControlFriendCell>());
        Assert.Empty(Record(a)["Game"]["Mails"].AsObject().Where(m => (int)m.Value["emailType"] == 10));
        Assert.Empty(Record(a)["Friends"].AsArray());
        Assert.Empty(Record(b)["Friends"].AsArray());
    }

    void LinkFacebookAs(string id, string name)
    {
        FB.TestLogIn(id, name);
        FB.LogOut();
        LinkFacebook();
        Tap("UIDialogSingleReward._btnOk");
        Assert.True(RunUntil(() => linkResult != null || linkError != null));
    }

    [Fact]
    public void AFacebookInvitationMakesTheInviterTheNewPlayersInviterAndRewardsThem()
    {
        StartNewGuest();
        string a = UserProfile.current.account.id;
        LinkFacebookAs("fb-ann", "Ann");
        string invited = null;
        FB.TestPickFriends("fb-ben");
        LinkAccountManager.instance.InviteFacebookFriends(r => invited = r);
        Assert.True(RunUntil(() => invited != null));
        Assert.Equal("Request sent", GlobalUIHint.instance.curTextHint);

        NewGuestOn(SECOND_DEVICE);
        LinkFacebookAs("fb-ben", "Ben");
        Assert.Equal(a, Record()["UserData"]["InviterId"].ToString());
        Assert.Equal("fb-ben", Record(a)["Game"]["FacebookInvites"][0]["facebookId"].ToString());
        string b = UserProfile.current.account.id;

        // the reward comes once the invited friend reaches level 3
        StartOnDevice(null);
        Tap("UISceneLogin._btnGuest");
        WaitForMainMenu();
        Assert.False((bool)Record(a)["Game"]["FacebookInvites"][0]["gotReward"]);
        EditRecord(b, me => me["Statistics"]["Level"] = 3);
        StartOnDevice(null);
        Tap("UISceneLogin._btnGuest");
        WaitForMainMenu();
        Assert.True((bool)Record(a)["Game"]["FacebookInvites"][0]["gotReward"]);
        Assert.Equal(1, UserProfile.current.gameInfo.facebookInvitationSuccessCount);

        // the reward, a box opened at login, in the invitation reward dialog; its OK shows what the box held
        Assert.True(RunUntil(() => Find<UIDialogFacebookInvitationReward>() != null, 5f), Taps.Where());
        Assert.Equal("1", ((Text)Taps.Find(typeof(Text), "Count")).text);
        Tap("UIDialogFacebookInvitationReward._btnOk");
        Assert.True(RunUntil(() => Find<UISceneOpenBox>() != null, 5f), Taps.Where());
    }

    [Fact]
    public void TheLoginScreensFacebookAndWelviNorButtonsLinkANewDevicesAccount()
    {
        TutorialProgressRecorder.UpdateProgress(1, true);
        StartGame();
        Assert.True(RunUntil(() => Find<UISceneLogin>() != null && Find<UISceneLogin>().interactable));
        FB.TestLogIn("fb-fay", "Fay");
        FB.LogOut();
        Tap("UISceneLogin._btnFacebook");
        WaitForMainMenu();
        Assert.Equal("fb-fay", Record()["FacebookId"].ToString());
        Assert.Equal("fb-fay", LinkedAccountInfo.facebookId);

        string b = WelviNorPlayerOn(SECOND_DEVICE, "wes");
        WelviNor.Service.WelviNorUser wes = WelviNor.Service.WelviNorService.ByName("wes");
        Assert.Equal("PlayReal_" + wes.id, Record(b)["CustomId"].ToString());
        Assert.Equal("PlayReal_" + wes.id, Record(b)["GenericIds"]["zenmerix"].ToString());
        Assert.Equal(b, wes.partnerUserIds["19"]);
        Assert.Equal("wes", LinkedAccountInfo.playrealName);
    }

    [Fact]
    public void ALinkedWelviNorPlayerGetsTheNordadexDobbleAtLoginOnceTheTutorialIsDone()
    {
        WelviNorPlayerOn(null, "nora");
        Assert.False(NordadexAccountDobbleUtility.IsUnlocked());
        TutorialProgressRecorder.UpdateProgress(12, true);
        StartOnDevice(null);
        Tap("UISceneLogin._btnGuest");
        WaitForMainMenu();
        Assert.True(NordadexAccountDobbleUtility.IsUnlocked());
        Assert.NotNull(Record()["Game"]["Dobbles"]["Dobble_9"]);
    }
}
