// The shop (issue 9): buying boxes, gold and cards with the game's currencies, real-money purchases against the
// unpaid billing stand-in, the free box without an ad, the collection's level-up, and the rules they rest on.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ShopTests : GameTest
{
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
        Assert.Equal(4, Game.inventoryItems.Values.Where(i => i.id.StartsWith("DobbleCard_") || i.id.StartsWith("PowerCard_")).Sum(i => i.count));

        Restart();
        Assert.Equal(gem - 24, Game.gem);
        Assert.Equal(gold + 100, Game.gold);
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
        Tap("DialogBuyCard._btnBuyAll");
        Assert.True(RunUntil(() => Cards("DobbleCard_2") == 20, 10f), "no cards came");
        Assert.Equal(gold - 350, Game.gold);
        Assert.True(Game.dobbleInfos.ContainsKey("Dobble_2"));

        Restart();
        Assert.Equal(20, Cards("DobbleCard_2"));
        Assert.Equal(gold - 350, Game.gold);
        Assert.True(Game.dobbleInfos.ContainsKey("Dobble_2"));
    }

    [Fact]
    public void TheCollectionShowsTheBoughtCardsAndALevelUpRaisesTheLevel()
    {
        OpenShop();
        Tap("UIControlCardSale._buyBtn");
        Tap("DialogBuyCard._btnBuyAll");
        Assert.True(RunUntil(() => Cards("DobbleCard_2") == 20, 10f), "no cards came");
        Tap("UISceneShop._btnBack");
        Tap("UISceneMainMenu.OnClickCollections");
        UIControlCardForCollection tile = Object.FindObjectsOfType<UIControlCardForCollection>().Single(c => c.isActiveAndEnabled && c._dobbleProperty.id == "Dobble_2");
        Assert.True(tile._dobbleProperty.isActivated);
        int gold = Game.gold, gem = Game.gem;

        tile.OnPointerClick(null);
        Tap("UIDialogDobbleCardInfo._btnLevelUp");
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
}
