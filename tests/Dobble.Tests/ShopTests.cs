// The shop: buying boxes, gold and cards with the game's currencies, real-money purchases against the
// unpaid billing stand-in, the free box without an ad, the collection's level-up, and the rules they rest on.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ShopTests : GameTest
{
    // Dobbles and powers unlocked but not yet announced are kept in statics, which a new process would not have.
    public override void Dispose()
    {
        UIDialogNewUnlocked.newDobbles.Clear();
        UIDialogNewUnlocked.newPowers.Clear();
        base.Dispose();
    }

    GameInfo Game
    {
        get { return UserProfile.current.gameInfo; }
    }

    // A new guest who has been through the tutorial, at the shop.
    void OpenShop()
    {
        TutorialProgressRecorder.UpdateProgress(1, true);
        StartNewGuest();
        Tap("UISceneMainMenu.OnClickShop");
        Assert.True(RunUntil(() => Find<UIControlCardSale>() != null, 10f), "the shop shows no card sale; " + Taps.Where());
    }

    static T Field<T>(object owner, string name)
    {
        return (T)owner.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).GetValue(owner);
    }

    static string Text(object owner, string name)
    {
        return Field<Text>(owner, name).text;
    }

    int CardsHeld()
    {
        return Game.inventoryItems.Values.Where(i => i.id.StartsWith("DobbleCard_") || i.id.StartsWith("PowerCard_")).Sum(i => i.count);
    }

    int Cards(string id)
    {
        return Game.inventoryItems.Values.Where(i => i.id == id).Sum(i => i.count);
    }

    [Fact]
    public void BuyingABoxWithGemsShowsItsContents()
    {
        OpenShop();
        int gem = Game.gem, gold = Game.gold;
        Tap("UIControlBoxItem._buyBtn");
        Tap("DialogBuyBox._btnBuy");
        Assert.True(RunUntil(() => Find<UIControlCardItem>() != null, 10f), "no box opened; " + Taps.Where());
        Run(8);

        Assert.Equal(gem - 24, Game.gem);
        Assert.Equal(gold + 100, Game.gold);
        UIControlCardItem[] shown = Object.FindObjectsOfType<UIControlCardItem>();
        Assert.Equal(3, shown.Length);
        Assert.Equal(4, CardsHeld());

        Restart();
        Assert.Equal(gem - 24, Game.gem);
        Assert.Equal(gold + 100, Game.gold);
        Assert.Equal(4, CardsHeld());
    }

    [Fact]
    public void BuyingGoldWithGems()
    {
        OpenShop();
        int gem = Game.gem, gold = Game.gold;
        Tap("UIControlGoldItem._buyBtn");
        Tap("DialogBuyGold._btnBuy");
        Assert.True(RunUntil(() => Game.gold == gold + 1000, 10f), "no gold came");
        Assert.Equal(gem - 10, Game.gem);

        Restart();
        Assert.Equal(gold + 1000, Game.gold);
        Assert.Equal(gem - 10, Game.gem);
    }

    [Fact]
    public void BuyingCardsWithGoldUnlocksTheirDobble()
    {
        OpenShop();
        int gold = Game.gold;
        Tap("UIControlCardSale._buyBtn");
        Tap("DialogBuyCard._btnBuy");
        Tap("DialogBuyCard._btnBuy");
        Assert.Equal("18 in stock", Text(Find<DialogBuyCard>(), "_stockNum"));
        Assert.Equal(0, Cards("DobbleCard_2"));
        // Cards bought one by one are paid for when the dialog closes.
        Tap("DialogBuyCard._btnCancel");
        Assert.True(RunUntil(() => Cards("DobbleCard_2") == 2, 10f), "no cards came");
        Assert.Equal(gold - 20, Game.gold);
        Assert.True(Game.dobbleInfos.ContainsKey("Dobble_2"));

        Restart();
        Assert.Equal(2, Cards("DobbleCard_2"));
        Assert.Equal(gold - 20, Game.gold);
        Assert.True(Game.dobbleInfos.ContainsKey("Dobble_2"));
    }

    // Moves the server's gold behind the client's back.
    void ServerGold(int delta)
    {
        var call = Dobble.Net.NetworkManager.instance.SendMessage<Dobble.Net.ICheatAPI, Dobble.Net.CheatParameter, Dobble.Net.CheatResult>(
            new Dobble.Net.CheatParameter { modifyItemIds = { "SC" }, modifyItemCounts = { delta } });
        Assert.True(RunUntil(() => call.finished, 5f) && !call.hasError);
    }

    [Fact]
    public void ADobbleAtLevelFiveShowsItsCardInfoWithTheNextLevelUpsCost()
    {
        StartNewGuest();
        Game.dobbleInfos["Dobble_2"] = new DobbleInfo("Dobble_2", 5);
        DobbleDataManager.instance.UpdateDobbleData();
        Tap("UISceneMainMenu.OnClickCollections");
        Object.FindObjectsOfType<UIControlCardForCollection>().Single(c => c.isActiveAndEnabled && c._dobbleProperty.id == "Dobble_2").OnPointerClick(null);
        Run(0.1f);
        UIDialogDobbleCardInfo info = Find<UIDialogDobbleCardInfo>();
        Assert.Equal("5", Text(info, "_txtLevel"));
        Assert.Equal("500", Text(info, "_txtLevelUpCost"));
    }

    [Fact]
    public void TheCollectionShowsTheBoughtCardsAndALevelUpRaisesTheLevel()
    {
        OpenShop();
        Tap("UIControlCardSale._buyBtn");
        Tap("DialogBuyCard._btnBuyAll");
        Assert.True(RunUntil(() => Cards("DobbleCard_2") == 20 && Find<UIDialogNewUnlocked>() != null, 10f), "no cards came");
        Tap("UIDialogNewUnlocked.btnOk");
        Tap("UIDialogPreview._btnGotIt");
        Tap("UISceneShop._btnBack");
        Tap("UISceneMainMenu.OnClickCollections");
        UIControlCardForCollection tile = Object.FindObjectsOfType<UIControlCardForCollection>().Single(c => c.isActiveAndEnabled && c._dobbleProperty.id == "Dobble_2");
        Assert.True(tile._dobbleProperty.isActivated);
        Assert.Equal("20/5", Text(Field<UIControlLevelUpBar>(tile, "_levelBar"), "_txtNumPercent"));
        int gold = Game.gold, gem = Game.gem;
        tile.OnPointerClick(null);
        Run(0.1f);

        Game.gold = 50;
        Tap("UIDialogDobbleCardInfo._btnLevelUp");
        Assert.Equal("Not enough gold: 100 needed", Text(Find<DialogLevelUpError>(), "_txtMessage"));
        Tap("DialogLevelUpError._btnOK");
        Game.gold = gold;

        // The server refuses while its gold is short; the error box's retry levels up once the gold is back.
        ServerGold(-gold);
        Tap("UIDialogDobbleCardInfo._btnLevelUp");
        Assert.NotNull(Find<MessageBox>());
        Assert.Equal(1, Game.dobbleInfos["Dobble_2"].level);
        ServerGold(gold);
        Tap("MessageBox._btnOption1");
        Tap("UIDialogDobbleLevelUp.BtnOk");
        Assert.Equal(2, Game.dobbleInfos["Dobble_2"].level);
        Assert.Equal(15, Cards("DobbleCard_2"));
        Assert.Equal(gold - 100, Game.gold);
        Assert.Equal(gem + 10, Game.gem);

        Restart();
        Assert.Equal(2, Game.dobbleInfos["Dobble_2"].level);
        Assert.Equal(15, Cards("DobbleCard_2"));
        Assert.Equal(gold - 100, Game.gold);
    }

    [Fact]
    public void AGemPackIsRefusedAsUnpaidAndNothingIsGranted()
    {
        OpenShop();
        int gem = Game.gem;
        Tap("UIControlGemItem._buyBtn");
        Run(1);
        Assert.Equal(LocalizationManager.Get("LOC_PURCHASE_FAIL_GEN"), GlobalUIHint.instance.curTextHint);
        Assert.Equal(gem, Game.gem);

        Restart();
        Assert.Equal(gem, Game.gem);
    }

    [Fact]
    public void AGemPackTheTestPaysForIsValidatedAndGranted()
    {
        OpenShop();
        int gem = Game.gem;
        UnityEngine.Purchasing.UnityPurchasing.TestPayNextPurchase();
        Tap("UIControlGemItem._buyBtn");
        Assert.True(RunUntil(() => Game.gem == gem + 100 && !Game.inventoryItems.Values.Any(i => i.id == "com.nordadex.digital.spotitduel.gem1"), 10f), "no gems came, or the pack was not used up");

        Restart();
        Assert.Equal(gem + 100, Game.gem);
    }

    [Fact]
    public void TheFreeBoxNeedsAnAdAndNoAdIsShown()
    {
        OpenShop();
        int gold = Game.gold, stacks = Game.inventoryItems.Count;
        Assert.False(Field<Button>(Find<UISceneShop>(), "_btnFreeBoxEnable").gameObject.activeSelf);

        Tap("UISceneShop.OnClickFreeBox");
        Run(2);
        Assert.Null(Find<UISceneOpenBox>());
        Assert.Equal(2, ShopDataManager.instance.shopCardBoxData.freeBoxAvailableNum);
        Assert.Equal(gold, Game.gold);
        Assert.Equal(stacks, Game.inventoryItems.Count);
    }

    [Fact]
    public void APackBoughtWithGemsGrantsItsContentsAndLeavesTheShop()
    {
        OpenShop();
        Assert.Equal(2, Object.FindObjectsOfType<UIPanelSpecialPrompt>().Length);
        int gem = Game.gem, gold = Game.gold;
        Tap("UIPanelSpecialPrompt._btnBuy");
        Assert.True(RunUntil(() => Find<UIControlCardItem>() != null, 10f), "the pack's box did not open; " + Taps.Where());
        Assert.Equal(gem - 40, Game.gem);
        Assert.Equal(gold + 3000 + 100, Game.gold);
        Assert.True(Cards("DobbleCard_4") >= 5);
        Assert.True(Game.dobbleInfos.ContainsKey("Dobble_4"));
        Assert.DoesNotContain("Sale_Pack_Gold", Game.listStoreActivities);

        Restart();
        Assert.Equal(gem - 40, Game.gem);
        Assert.True(Game.dobbleInfos.ContainsKey("Dobble_4"));
        Assert.DoesNotContain(ShopDataManager.instance.PackDisplayList, p => p.id == "Sale_Pack_Gold");
    }

    [Fact]
    public void TheBoxSaleShowsItsPricesBesideTheOldOnes()
    {
        OpenShop();
        Dictionary<string, UIControlBoxItem> boxes = Object.FindObjectsOfType<UIControlBoxItem>().ToDictionary(b => b._itemData.id);
        Assert.Equal(new[] { "24", "72", "240" }, new[] { "Bx_Shop_Bronze", "Bx_Shop_Silver", "Bx_Shop_Platinum" }.Select(id => Text(boxes[id], "_txtCost")));
        Assert.Equal(new[] { "30", "90", "300" }, new[] { "Bx_Shop_Bronze", "Bx_Shop_Silver", "Bx_Shop_Platinum" }.Select(id => Text(boxes[id], "_txtOldCost")));
        Assert.Equal("20% off", Text(boxes["Bx_Shop_Bronze"], "_txtOff"));
    }

    [Fact]
    public void NotEnoughGemsGoldOrCardsIsRefused()
    {
        OpenShop();
        int gem = Game.gem, gold = Game.gold;
        Object.FindObjectsOfType<UIControlBoxItem>().Single(b => b._itemData.id == "Bx_Shop_Platinum").OnBuyClick();
        Run(0.1f);
        Tap("DialogBuyBox._btnBuy");
        Assert.Equal(LocalizationManager.Get("LOC_NOTENOUGHGEM"), GlobalUIHint.instance.curTextHint);
        Assert.Equal(LocalizationManager.Get("LOC_NOTENOUGHGEM"), Text(Find<GlobalTextHint>(), "hint"));
        Assert.NotNull(Find<DialogBuyBox>());
        Run(2);
        Assert.Null(Find<GlobalTextHint>());

        Game.gold = 100;
        Tap("DialogBuyBox._btnCancel");
        Tap("UIControlCardSale._buyBtn");
        Tap("DialogBuyCard._btnBuyAll");
        Assert.Equal(LocalizationManager.Get("LOC_NOTENOUGHGOLD"), GlobalUIHint.instance.curTextHint);

        Restart();
        Assert.Equal(gem, Game.gem);
        Assert.Equal(gold, Game.gold);
        Assert.Equal(0, Cards("DobbleCard_2"));
    }

    [Fact]
    public void TheSalePromptAtLoginSellsItsPack()
    {
        TutorialProgressRecorder.UpdateProgress(1, true);
        StartNewGuest();
        ShopDataManager.instance.ShopActivityDic["Sale_Pack_Gold"].isShowAtLogin = true;
        int gem = Game.gem;
        GameManager.instance.GenerateShopPromptDialog();
        Run(1);
        Assert.True(IsOpen("UIDialogShopPrompt"));
        Assert.Equal("Gold pack", Text(Find<UIPanelSpecialPrompt>(), "_txtTitle"));

        Tap("UIPanelSpecialPrompt._btnBuy");
        Assert.True(RunUntil(() => Game.gem == gem - 40 && !IsOpen("UIDialogShopPrompt"), 10f), "the pack was not bought, or its prompt stayed");
        Assert.Equal(-1, GameManager.instance.promptIndex);
    }

    [Fact]
    public void ASaleOfferIsTriggeredWhenTrophiesOrTheLevelCrossTheNextThreshold()
    {
        TutorialProgressRecorder.UpdateProgress(1, true);
        StartNewGuest();
        ShopSpecialOfferTrigger.Update();
        Assert.False(ShopSpecialOfferTrigger.IsTriggered());
        Game.bestDuelPoint = 299;
        Assert.False(ShopSpecialOfferTrigger.IsTriggered());
        Game.bestDuelPoint = 300;
        Assert.True(ShopSpecialOfferTrigger.IsTriggered());

        // Once seen, the next offer waits for the next threshold.
        ShopSpecialOfferTrigger.Update();
        Game.bestDuelPoint = 650;
        Assert.False(ShopSpecialOfferTrigger.IsTriggered());
        Game.level = 5;
        Assert.True(ShopSpecialOfferTrigger.IsTriggered());
    }
}
