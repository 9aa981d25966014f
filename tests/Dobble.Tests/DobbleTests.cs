// Dobbles, their skills and powers, and tricks in battle: a dobble and a power taken into a level's battle,
// an active skill cast on a tap, a power working by itself, a boss trick from the level's data, and the skill-state
// rules (cooldown, energy charge, one-time use) and the equip they rest on.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class DobbleTests : GameTest
{
    // The player owns a dobble and a power (as their cards unlock them) and equips both, as the card info dialogs do.
    internal static void Equip(string dobbleId, string powerId, int level = 1)
    {
        GameInfo game = UserProfile.current.gameInfo;
        DobbleDataManager data = DobbleDataManager.instance;
        game.dobbleInfos[dobbleId] = new DobbleInfo(dobbleId, level);
        DobbleInBattleSet set = new DobbleInBattleSet { dobbleID = dobbleId };
        set.skillIdSlotDic[data.GetCharacterProperty(dobbleId).powerUpID] = -1;
        if (powerId != null)
        {
            game.powerInfos[powerId] = new PowerInfo(powerId, 1);
            set.skillIdSlotDic[data.dobblePowerDictionary[powerId]] = 0;
        }
        data.UpdateDobbleData();
        DobbleInBattle.instance.dobbleInBattleEquiped = new List<DobbleInBattleSet> { set };
        DobbleInBattle.instance.SaveEquip();
        UserProfileManager.instance.Save();
    }

    // The first level (a timed one, here without its boss tricks), its data changed first, fought from its level page.
    BattleData Fight(System.Action<BattleData> change = null)
    {
        BattleData data = PVEDataManager.instance.chapterList[0][0];
        data.intro = null;
        data.limitationTime = 60;
        data.trickType = new int[0];
        data.trickChance = new float[0];
        if (change != null)
        {
            change(data);
        }
        Tap("UISceneMainMenu.OnClickStory");
        Tap("UIControlChapterItem._button");
        Tap("UIControlFooter._btnFight");
        Assert.True(RunUntil(() => BattleManager.Instance.currentGameModeEntity != null
            && BattleManager.Instance.currentGameModeEntity.gameModeState == DobbleGameMode.EGameModeState.PLAYING, 20f), Taps.Where());
        return data;
    }

    static DobbleSkill Skill(int id)
    {
        return DobbleInBattle.instance.dobbleInBattleList[0].equipedSkill.Single(s => s.SkillProperty.id == id);
    }

    static float TimeLeft
    {
        get { return BattleManager.Instance.currentGameModeEntity.timeCountDowner.LeftTime; }
    }

    static int Score
    {
        get { return BattleManager.Instance.scoreManager.GetTotalScore(); }
    }

    // The player taps a symbol the two cards share, once the cards take taps.
    void TapShared()
    {
        CardController cards = BattleManager.Instance.cardController;
        Assert.True(RunUntil(() => cards.cardStateController.CheckIdle()
            && GlobleStateController.instance.currentState == GlobleStateController.GameStates.ENABLE_INPUT, 10f), "the cards take no tap");
        List<int> bottom = cards.symbolListB.Select(s => s.GetComponent<Symbol>().symbolID).ToList();
        Symbol shared = cards.symbolListA.Select(s => s.GetComponent<Symbol>()).First(s => bottom.Contains(s.symbolID));
        Tap("Symbol@" + shared.name + ".OnPointerDown");
    }

    [Fact]
    public void TheReadyFrozenTimeSkillStopsTheClockForThreeMatches()
    {
        StartNewGuest();
        Equip("Dobble_2", "Power_3");
        Fight();
        DobbleSkill frozen = Skill(1002);
        Assert.Equal(2, DobbleInBattle.instance.uidobbleInBattle.dobbleSkillCtrlList.Count);
        Assert.Equal(ESkillState.COOLING, frozen.CurrSkillState);

        Tap("UIDobbleSkillInBattle@Ready.OnClickSkill");
        Assert.Equal(ESkillState.BLOCKING, frozen.CurrSkillState);
        Run(0.5f);
        float left = TimeLeft;
        Run(3f);
        Assert.Equal(left, TimeLeft);

        TapShared();
        TapShared();
        Assert.Equal(left, TimeLeft);
        TapShared();
        Assert.True(RunUntil(() => frozen.CurrSkillState == ESkillState.COOLING, 5f), frozen.CurrSkillState.ToString());
        Run(1f);
        Assert.True(TimeLeft < left);
        Assert.Equal(3, BattleManager.Instance.scoreManager.dobbleActivationCount);
    }

    [Fact]
    public void TheScoreMasterPowerCastsItselfAndRaisesEachMatchScore()
    {
        StartNewGuest();
        Equip("Dobble_1", "Power_3");
        CardController.symbolListForTopCard = new List<int> { 7, 7, 1, 2, 3, 4, 5, 6 };
        CardController.symbolListForBottomCard = new List<int> { 7, 11, 12, 13, 14, 15, 16, 17 };
        BattleData data = Fight();
        DobbleSkill power = Skill(2003);
        Assert.Equal(DobbleSkill.ESkillType.PASSIVE, power.CurrSkillType);
        float factor = float.Parse(power.SkillProperty.powerParameters[0], System.Globalization.CultureInfo.InvariantCulture);
        Assert.True(RunUntil(() => BattleManager.Instance.scoreManager.ScoreMasterBonusFactor == factor, 2f), "the power did not cast");

        TapShared();
        int expected = Enumerable.Range(0, 3).Sum(i => Mathf.RoundToInt((data.scoreParaBase + i * data.scoreParaIncrease) * factor));
        Assert.Equal(expected, Score);
        Assert.True(expected > Enumerable.Range(0, 3).Sum(i => data.scoreParaBase + i * data.scoreParaIncrease));
    }

    // A device whose locale writes decimal commas reads the data files' decimal points as the files mean them.
    [Fact]
    public void TheDataIsReadAsItIsWrittenOnADeviceWithDecimalCommas()
    {
        System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        try
        {
            StartNewGuest();
            Assert.Equal(0.2f, PVEDataManager.instance.chapterList[0][0].percentDuplicateWhenSwitch);
            Equip("Dobble_1", "Power_3");
            Fight();
            Assert.True(RunUntil(() => BattleManager.Instance.scoreManager.ScoreMasterBonusFactor != 1f, 2f), "the power did not cast");
            Assert.Equal(1.1f, BattleManager.Instance.scoreManager.ScoreMasterBonusFactor);
        }
        finally
        {
            System.Globalization.CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void ABossTrickFromTheLevelDataFreezesTheDobbleSkillWhileItRuns()
    {
        StartNewGuest();
        Equip("Dobble_1", null);
        Fight(d =>
        {
            d.trickType = new[] { 5 };
            d.trickChance = new[] { 1f };
            d.noTrickChange = 0;
            d.trickStart = 3;
            d.trickLength = 4;
        });
        TrickManager tricks = BattleManager.Instance.trickManager;
        DobbleSkill skill = Skill(1001);
        Assert.Equal(TrickManager.ETrickSystemState.BLOCKING, tricks.trickState);
        Assert.Contains("common_character_icon_boss", DobbleInBattle.instance.bossActivatedList);

        Assert.True(RunUntil(() => tricks.trickState == TrickManager.ETrickSystemState.RUNING, 10f), "no trick started");
        Assert.Equal(ESkillState.SILENCE, skill.CurrSkillState);
        Assert.True(RunUntil(() => tricks.trickState != TrickManager.ETrickSystemState.RUNING, 6f), "the trick did not end");
        Assert.Equal(TrickManager.ETrickSystemState.BLOCKING, tricks.trickState);
        Assert.Equal(ESkillState.COOLING, skill.CurrSkillState);
    }

    // The second chapter's first level has a boss with the trick kinds the first level's lacks (color filter, scale):
    // its icon shows, and a trick of either kind covers the cards while it runs and ends after the level's trick length.
    [Fact]
    public void TheSecondChaptersBossCastsTheColorFilterOrScaleTrickWithItsIconShowing()
    {
        StartNewGuest();
        Equip("Dobble_1", null);
        UserProfile.current.gameInfo.pveProgressInfos[1010].locked = false;
        Tap("UISceneMainMenu.OnClickStory");
        Tap("UIControlChapterItem@2._button");
        Run(1f); // the page selects the latest open level
        Tap("UIControlFooter._btnFight");
        TrickManager tricks = BattleManager.Instance.trickManager;
        Assert.True(RunUntil(() => tricks.trickState == TrickManager.ETrickSystemState.BLOCKING, 20f), Taps.Where());
        Assert.NotNull(Find<UIBossSkillInBattle>());
        Assert.NotNull(tricks.GetComponent<TrickColorFilter>());
        Assert.NotNull(tricks.GetComponent<TrickScale>());

        Assert.True(RunUntil(() => tricks.trickState == TrickManager.ETrickSystemState.RUNING, 30f), "no trick started");
        Assert.True(tricks.backgroundCover.activeSelf);
        Assert.True(RunUntil(() => tricks.trickState != TrickManager.ETrickSystemState.RUNING, 6f), "the trick did not end");
        Assert.False(tricks.backgroundCover.activeSelf);
    }

    [Fact]
    public void ASkillIgnoresTapsWhileItCoolsAndCoolsAgainAfterItsCast()
    {
        StartNewGuest();
        Equip("Dobble_1", null);
        Fight();
        DobbleSkill addCombo = Skill(1001);
        float cooldown = addCombo.SkillProperty.cooldown;
        addCombo.UIDobbleSkill.OnClickSkill();
        Run(cooldown - 1f);
        Assert.Equal(ESkillState.COOLING, addCombo.CurrSkillState);
        Assert.Equal(0, BattleManager.Instance.scoreManager.dobbleActivationCount);

        Assert.True(RunUntil(() => addCombo.CurrSkillState == ESkillState.WAITING, 1.5f), "not ready after its cooldown");
        addCombo.UIDobbleSkill.OnClickSkill();
        Assert.True(RunUntil(() => addCombo.CurrSkillState == ESkillState.COOLING, 3f), addCombo.CurrSkillState.ToString());
        Assert.Equal(1, BattleManager.Instance.scoreManager.dobbleActivationCount);
        Assert.Equal(cooldown, addCombo.CooldownCounter, 1);
    }

    [Fact]
    public void TheActiveHelperChargesItsEnergyWithMatchesAndSpendsItOnItsCast()
    {
        StartNewGuest();
        Equip("Dobble_8", null);
        Fight();
        DobbleSkill helper = Skill(1008);
        Assert.Equal(ESkillCastType.ENERGY_CHARGE, helper.SkillCastType);
        for (int i = 0; i < 3; i++)
        {
            TapShared();
            Run(1f);
            Assert.Equal(ESkillState.COOLING, helper.CurrSkillState);
        }
        TapShared();
        Assert.True(RunUntil(() => helper.CurrSkillState == ESkillState.WAITING, 3f), "no energy after four matches");
        Assert.Equal(1, helper.CastEnergyCounter);

        Assert.True(RunUntil(() => BattleManager.Instance.cardController.cardStateController.CheckIdle(), 3f));
        int score = Score;
        helper.UIDobbleSkill.OnClickSkill();
        Assert.True(RunUntil(() => helper.CurrSkillState == ESkillState.COOLING, 5f), helper.CurrSkillState.ToString());
        Assert.Equal(0, helper.CastEnergyCounter);
        Assert.True(RunUntil(() => Score > score, 5f), "the helper matched nothing");
    }

    [Fact]
    public void AOneTimeSkillIsReadyAtOnceAndGoneAfterItsCast()
    {
        StartNewGuest();
        Equip("Dobble_10", null);
        Fight();
        DobbleSkill recover = Skill(1010);
        Assert.Equal(ESkillCastType.ONE_TIME_USE_ONCE, recover.SkillCastType);
        Assert.True(RunUntil(() => recover.CurrSkillState == ESkillState.WAITING, 0.5f));

        recover.UIDobbleSkill.OnClickSkill();
        Assert.True(RunUntil(() => recover.CurrSkillState == ESkillState.CHAOS, 3f), recover.CurrSkillState.ToString());
        Run(5f);
        recover.UIDobbleSkill.OnClickSkill();
        Run(1f);
        Assert.Equal(ESkillState.CHAOS, recover.CurrSkillState);
        Assert.Equal(1, BattleManager.Instance.scoreManager.dobbleActivationCount);
    }

    [Fact]
    public void APowerBoughtAndEquippedAfterSkippingTheTutorialGoesIntoTheBattle()
    {
        StartGame();
        foreach (string tap in new[] { "UISceneLogin._btnGuest", "MessageBox._btnOption1", "TutorialManager._btnSkipTutorial",
            "UIDialogGetReward._btnClose", "UIDialogNewUnlocked.btnOk", "UIDialogPreview._btnGotIt",
            "UIDialogLoginReward.btnGetReward", "UIDialogLoginReward.btnOk",
            "UIDialogPVPMessage._btnYes", "UIDialogGetReward._btnClose", "UIDialogKeyRewardHelp.OnPointerClick",
            "UIDialogKeyRewardHelp.OnPointerClick", "UIDialogKeyRewardHelp.OnPointerClick", "UIDialogKeyRewardHelp._btnClose",
            "UIDialogPlayerLevelup._btnOpen", "UISceneOpenBox.OnOKBtnClick",
            "UILayoutPVPMainPage.OnClickReturn",
            "UISceneMainMenu.OnClickShop", "UIControlCardSale@Goldfinger._buyBtn", "DialogBuyCard._btnBuyAll",
            "UIDialogNewUnlocked.btnOk", "UISceneShop._btnBack", "UISceneMainMenu.OnClickCollections",
            "UIPanelDobbleCollection._viewPowerBtn", "UIControlCardForCollection@Goldfinger.OnPointerClick",
            "UIDialogPowerCardInfo._btnEquip", "UISceneCollection.OnClickBack" })
        {
            Tap(tap);
        }
        Fight();
        Assert.Equal(new[] { 1001, 2001 }, DobbleInBattle.instance.dobbleInBattleList.Single().equipedSkill.Select(s => s.SkillProperty.id).OrderBy(id => id));
    }

    [Fact]
    public void EquippingAnotherDobbleTakesTheFormerOnesSkillOff()
    {
        StartNewGuest();
        Equip("Dobble_1", "Power_3");
        Equip("Dobble_2", "Power_3");
        DobbleInBattleSet equiped = DobbleDataManager.instance.GetEquiped().Single();
        Assert.Equal("Dobble_2", equiped.dobbleID);
        Assert.Equal(new[] { 1002, 2003 }, equiped.skillIdSlotDic.Keys.OrderBy(id => id));

        Restart();
        Assert.Equal("Dobble_2", UserProfile.current.gameInfo.powerEquipedInfos.dobble);
        Assert.Equal(new[] { 1002, 2003 }, DobbleDataManager.instance.GetEquiped().Single().skillIdSlotDic.Keys.OrderBy(id => id));
    }
}
