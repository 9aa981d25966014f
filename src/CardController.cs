using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// The cards of a battle: the player's card (cardList[0], top) and the card to match (cardList[1], bottom).
// A tapped symbol whose id is on both cards eliminates every symbol of that id; the bottom card's symbols fill the top card's gaps,
// the bottom card leaves and a new one comes that shares matchNum symbols with the top card.
public class CardController : MonoBehaviour
{
    public delegate void OnCardEvent();
    public event OnCardEvent onEliminateSymbolsComplete;
    public event OnCardEvent onAiEliminateSymbolsComplete;
    public event OnCardEvent onGenerateBottomCardsComplete;
    public delegate void OnTryToEliminateSymbol(bool isSuccess);
    public event OnTryToEliminateSymbol onTryToEliminateSymbol;

    // Fixed layouts the tutorial sets for the next cards.
    public static List<int> symbolListForTopCard;
    public static List<int> symbolListForBottomCard;
    public static List<int> symbolListForAICard;

    protected const float wrongClickDuration = 1f;

    public List<GameObject> cardList = new List<GameObject>();
    public List<GameObject> symbolListA = new List<GameObject>();
    public List<GameObject> symbolListB = new List<GameObject>();
    public List<GameObject> eliminateSymbolList = new List<GameObject>();

    [HideInInspector]
    public GameObject cardContainer;
    [HideInInspector]
    public GameObject symbolPool;
    protected GameObject cardPrefab;
    protected GameObject backupCard;
    [HideInInspector]
    public BattleData battleData;
    [HideInInspector]
    public CardStateController cardStateController;

    public int matchIndex;
    public int matchNum = 1;
    public int eliminateSymbolNum;
    protected int eliminateSymbolIndex;
    protected int totalEliminations;
    protected int needEliminatedNum;
    protected int helperActiveMagnitude;
    protected int activeFacter = 50;

    protected bool hasHint;
    public bool isBeginTiming;
    protected bool isCollectionCombo;
    protected bool isGenerateItem;
    protected bool isFurying;
    public bool isGoldenFinger;
    protected bool shouldElimateSameColor;
    private bool shouldEliminateAllSameColor;
    private bool shouldPunch;
    protected bool shouldEliminateExtraSymbol;
    protected bool isEliminationByDobblePower;
    protected bool isActiveHelper;
    protected bool isEater;
    protected bool isAiEliminate;
    protected bool isFrozenTime;
    protected bool isGamble;
    protected bool isGambleAddition;
    protected bool isGambleDecrease;
    public bool isLinkedEliminate;

    protected float totalTime;
    public float thinkingTime = 5f;
    protected float once_match_timer;
    protected float eliminateDelayTime;
    protected float furyScoreFactor = 1f;
    protected float enableInputDuration = 0.3f;
    protected float removeCardDuration = 0.5f;
    protected float outsideY = -14f;
    protected float shadowOffsetY = -0.3f;
    protected float shadowOffsetDuration = 0.3f;

    protected ComboHint comboHint;
    protected Sprite itemSprite;
    protected Sprite comboSprite;
    protected ComboVFXLevel currentComboVFXLevel = ComboVFXLevel.ONE;
    protected int lastEliminatedSymbolNum;

    public List<Symbol> needDestroyHintVFXSymbolList = new List<Symbol>();
    public List<Symbol> recoverSymbols = new List<Symbol>();
    protected List<GameObject> paints;
    public HintType hintType = HintType.LEAST;
    public int InspireSymbolID = -1;
    public float InspireGenProbability;

    public bool ShouldEliminateAllSameColor
    {
        get { return shouldEliminateAllSameColor; }
        set { shouldEliminateAllSameColor = value; }
    }

    public bool ShouldPunch
    {
        get { return shouldPunch; }
        set { shouldPunch = value; }
    }

    public int LastEliminatedSymbolNum
    {
        get { return lastEliminatedSymbolNum; }
    }

    protected virtual void Awake()
    {
        cardPrefab = Resources.Load("Prefabs/card") as GameObject;
    }

    protected virtual void Update()
    {
        if (BattleManager.Instance.gameState == BattleManager.EGameState.INGAME)
        {
            if (hasHint && isBeginTiming && cardStateController.CheckIdle())
            {
                totalTime += Time.deltaTime;
                if (totalTime > thinkingTime)
                {
                    isBeginTiming = false;
                    totalTime = 0;
                    ShowHint();
                }
            }
        }
        else if (needDestroyHintVFXSymbolList.Count > 0)
        {
            DestroyHintVFX();
        }
    }

    protected virtual void ResetCardController()
    {
        StopAllCoroutines();
        cardList.Clear();
        symbolListA.Clear();
        symbolListB.Clear();
        eliminateSymbolList.Clear();
        cardContainer = BattleManager.Instance.cardContainer;
        symbolPool = BattleManager.Instance.symbolPool;
        for (int i = 0; i < symbolPool.transform.childCount; i++)
        {
            Destroy(symbolPool.transform.GetChild(i).gameObject);
        }
        for (int i = 0; i < cardContainer.transform.childCount; i++)
        {
            Destroy(cardContainer.transform.GetChild(i).gameObject);
        }
        backupCard = null;
        cardStateController = BattleManager.Instance.cardStateController;
        matchNum = 1;
        eliminateSymbolNum = 0;
        eliminateSymbolIndex = 0;
        totalEliminations = 0;
        if (comboHint == null)
        {
            comboHint = new ComboHint();
        }
        else
        {
            comboHint.Init();
        }
        hasHint = true;
        isCollectionCombo = false;
        isGenerateItem = false;
        itemSprite = null;
        comboSprite = null;
        needEliminatedNum = 0;
        isFurying = false;
        furyScoreFactor = 1f;
        isBeginTiming = false;
        totalTime = 0;
        BattleConfigs.TryGetValue<float>("HintTime", ref thinkingTime);
        needDestroyHintVFXSymbolList.Clear();
        isGoldenFinger = false;
        shouldElimateSameColor = false;
        ShouldEliminateAllSameColor = false;
        ShouldPunch = false;
        shouldEliminateExtraSymbol = false;
        isFrozenTime = false;
        MonoSingleton<SymbolFreshCalculator>.instance.ClearMatchedSymbolList();
        cardStateController.ResetCardState();
    }

    public virtual void InitCardController()
    {
        ResetCardController();
        battleData = BattleManager.Instance.battleData;
        BattleManager.Instance.symbolSpriteSet = MonoSingleton<ResourceManager>.instance.GetAsset<SpriteSet>(battleData.symbolTheme);
        MonoSingleton<GlobleStateController>.instance.currentState = GlobleStateController.GameStates.DISABLE_INPUT;
        StartCoroutine(CoroutineInitCards());
    }

    private IEnumerator CoroutineInitCards()
    {
        yield return new WaitForEndOfFrame();
        NormalCard topCard = CreateCard(0, battleData.battleUiData.myCard_LocPos, battleData.battleUiData.myCard_LocScale);
        if (symbolListForTopCard != null && symbolListForTopCard.Count > 0)
        {
            topCard.GenerateCardBySymbolList(symbolListForTopCard);
            symbolListForTopCard = null;
        }
        else
        {
            topCard.InitRandomPool();
            topCard.GenerateSymbolsFromPool(topCard.cardRandomPool);
        }
        topCard.SetupSortingOrder("TopCard", "Symbol", "VFX");

        NormalCard bottomCard = CreateCard(1, battleData.battleUiData.publicCard_LocPos, battleData.battleUiData.publicCard_LocScale);
        if (symbolListForBottomCard != null && symbolListForBottomCard.Count > 0)
        {
            bottomCard.GenerateCardBySymbolList(symbolListForBottomCard);
            symbolListForBottomCard = null;
            bottomCard.UpdateMatchedSymbol();
        }
        else
        {
            GenerateSymbolsForBottomCard(bottomCard, topCard);
        }
        bottomCard.SetupSortingOrder("BottomCard", "UpperSymbol", "UpperVFX");

        symbolListA = topCard.symbolList;
        symbolListB = bottomCard.symbolList;
        GetSymbolPosA(symbolListA);
        GetSymbolPosB(symbolListB);
        Debugger.Log("cards: " + topCard + " / " + bottomCard);
        once_match_timer = 0;
        isBeginTiming = true;
        MonoSingleton<GlobleStateController>.instance.currentState = GlobleStateController.GameStates.ENABLE_INPUT;
    }

    private NormalCard CreateCard(int cardIndex, Vector3 cardPos, Vector3 cardScale)
    {
        GameObject cardGO = Instantiate(cardPrefab) as GameObject;
        cardGO.name = "Card" + cardIndex;
        cardGO.transform.SetParent(cardContainer.transform);
        cardGO.transform.localPosition = cardPos;
        cardGO.transform.localScale = cardScale;
        NormalCard card = cardGO.AddComponent<NormalCard>();
        card.InitCard(battleData, cardIndex);
        card.SetInspire(InspireSymbolID, InspireGenProbability);
        cardList.Add(cardGO);
        return card;
    }

    // The bottom card gets matchNum of the top card's ids, the rest from ids the top card does not hold.
    private void GenerateSymbolsForBottomCard(NormalCard bottomCard, NormalCard topCard)
    {
        topCard.InitRandomPool(topCard.symbolList);
        List<SymbolDuplicateAvator> duplicateList = MonoSingleton<SymbolFreshCalculator>.instance.SortSymbolByDuplicatePercent(topCard.symbolList);
        matchNum = SymbolFreshCalculator.GetMatchNumByPercent(battleData.percentHave2Matchable);
        bottomCard.GenerateDuplicateSymbolsByWeights(matchNum, BattleConfigs.GetValue<float>("DuplicateWeightPower"), duplicateList, topCard.cardRandomPool);
        bottomCard.GenerateSymbolsFromPool(topCard.cardRandomPool);
    }

    protected virtual void GenerateBackupCard(int cardIndex, bool isSwitchWithBottom = true)
    {
        NormalCard card;
        if (backupCard == null)
        {
            backupCard = Instantiate(cardPrefab) as GameObject;
            card = backupCard.AddComponent<NormalCard>();
        }
        else
        {
            card = backupCard.GetComponent<NormalCard>();
            card.ResetCard();
        }
        backupCard.name = "Card" + cardIndex;
        backupCard.transform.SetParent(cardContainer.transform);
        backupCard.transform.localPosition = new Vector3(battleData.battleUiData.publicCard_LocPos.x, outsideY, battleData.battleUiData.publicCard_LocPos.z);
        backupCard.transform.localScale = battleData.battleUiData.publicCard_LocScale;
        card.InitCard(battleData, cardIndex);
        card.SetInspire(InspireSymbolID, InspireGenProbability);
        GenerateSymbolsForBottomCard(card, cardList[0].GetComponent<NormalCard>());
        card.SetupSortingOrder("BottomCard", "UpperSymbol", "UpperVFX");
        cardList.Add(backupCard);
        LeanTween.moveLocal(backupCard, battleData.battleUiData.publicCard_LocPos, removeCardDuration).setEase(LeanTweenType.easeOutBack);
        StartCoroutine(ResetCardList(isSwitchWithBottom));
    }

    public virtual IEnumerator ResetCardList(bool isSwitchWithBottom = false)
    {
        yield return new WaitForSeconds(enableInputDuration);

        GameObject oldBottomCard = cardList[1];
        cardList.RemoveAt(1);
        ReSetSymbolCardIndex(1);
        backupCard = oldBottomCard;
        backupCard.name = "cardBackup";
        symbolListA = cardList[0].GetComponent<NormalCard>().symbolList;
        symbolListB = cardList[1].GetComponent<NormalCard>().symbolList;
        GetSymbolPosA(symbolListA);
        GetSymbolPosB(symbolListB);
        Debugger.Log("cards: " + cardList[0].GetComponent<Card>() + " / " + cardList[1].GetComponent<Card>());
        MonoSingleton<GlobleStateController>.instance.currentState = GlobleStateController.GameStates.ENABLE_INPUT;
        OnGenerateBottomCompleteEventTrigger();

        yield return new WaitForSeconds(removeCardDuration - enableInputDuration);

        isBeginTiming = true;
        totalTime = 0;
        once_match_timer = 0;
        if (BattleManager.Instance.IsInHurrah)
        {
            bool isLastAutoElinimate = UIManagerForBattle.Instance.uiGamePlayControl.uiRefreshCardBut.GetRefreshTimes() == 0;
            yield return new WaitForSeconds(0.3f);
            UIManagerForBattle.Instance.uiGamePlayControl.uiRefreshCardBut.ReduceRefreshTimes();
            AutoEliminateCalculator.Instance.AutoEliminateSymbol(isLastAutoElinimate);
        }
    }

    #region tap

    public virtual bool TryToEliminateSymbol(Symbol symbol)
    {
        if (symbol == null || !symbol.isActiveAndEnabled || symbol.cardIndex > 1 || cardList.Count < 2 || !cardStateController.IsIdle
            || (symbol.SymbolState != Symbol.ESymbolState.IDLE && symbol.SymbolState != Symbol.ESymbolState.WRONGCLICKED
                && symbol.SymbolState != Symbol.ESymbolState.TIMESUP))
        {
            return false;
        }

        List<GameObject> otherCardSymbols = symbol.cardIndex == 0 ? symbolListB : symbolListA;
        bool canEliminate = MonoSingleton<SymbolFreshCalculator>.instance.IsAvailableForMatch(symbol, otherCardSymbols,
            shouldElimateSameColor, ShouldEliminateAllSameColor);
        if (canEliminate)
        {
            MonoSingleton<GlobleStateController>.instance.currentState = GlobleStateController.GameStates.DISABLE_INPUT;
            isBeginTiming = false;
            totalTime = 0;
            DestroyHintVFX();
            FuryModeController furyModeController = BattleManager.Instance.furyModeController;
            bool inFury = furyModeController.FuryState == EFuryState.FURY_FURYING;
            if (inFury && furyModeController.furyModeInstance != null)
            {
                furyModeController.furyModeInstance.FuryModeOperation(symbol.symbolID);
                needEliminatedNum = furyModeController.needEliminatedNum;
            }
            CollectMatchSymbols(symbol);
            eliminateSymbolNum = eliminateSymbolList.Count;
            lastEliminatedSymbolNum = eliminateSymbolNum;
            if (symbol.symbolID != -1)
            {
                helperActiveMagnitude += activeFacter;
            }
            JudgeComboVFXLevel();
            CheckGoals();
            BattleManager.Instance.scoreManager.CalculateScore(eliminateSymbolList, isFurying || inFury, 0, isGoldenFinger,
                inFury ? furyModeController.ScoreFactor : furyScoreFactor, isFrozenTime);
            CollectTrackerInfo(eliminateSymbolNum);
            BattleManager.Instance.gameResult.gameplayEliminationStep++;
            eliminateDelayTime = 0;
            eliminateSymbolIndex = 0;
            cardStateController.currentState = CardStateController.CardStates.CLEAR_MATCHED_SYMBOLS_BEGIN;
        }
        else
        {
            symbol.SymbolState = Symbol.ESymbolState.WRONGCLICKED;
            MonoSingleton<GlobleStateController>.instance.currentState = GlobleStateController.GameStates.DISABLE_INPUT;
            cardStateController.SetWrongClick(wrongClickDuration);
            AudioManager.Instance.PlaySFX("SFX_WrongClick", 1f);
        }
        if (onTryToEliminateSymbol != null)
        {
            onTryToEliminateSymbol(canEliminate);
        }
        return canEliminate;
    }

    private static bool ContainsSymbol(List<GameObject> symbolList, int symbolID)
    {
        for (int i = 0; i < symbolList.Count; i++)
        {
            if (symbolList[i].GetComponent<Symbol>().symbolID == symbolID)
            {
                return true;
            }
        }
        return false;
    }

    private void CollectMatchSymbols(Symbol symbol)
    {
        eliminateSymbolList.Clear();
        NormalCard topCard = cardList[0].GetComponent<NormalCard>();
        NormalCard bottomCard = cardList[1].GetComponent<NormalCard>();
        topCard.CollectMatchSymbols(symbol, eliminateSymbolList, true, shouldElimateSameColor, ShouldEliminateAllSameColor, shouldEliminateExtraSymbol);
        bottomCard.CollectMatchSymbols(symbol, eliminateSymbolList, false, shouldElimateSameColor, ShouldEliminateAllSameColor, false, ShouldPunch);
        foreach (GameObject go in eliminateSymbolList)
        {
            go.GetComponent<Symbol>().SymbolState = Symbol.ESymbolState.ELIMINATING;
        }
    }

    protected virtual void JudgeComboVFXLevel()
    {
        if (ShouldPunch)
        {
            currentComboVFXLevel = ComboVFXLevel.RIFT;
        }
        else if (ShouldEliminateAllSameColor)
        {
            currentComboVFXLevel = ComboVFXLevel.FALL;
        }
        else if (isEater)
        {
            currentComboVFXLevel = ComboVFXLevel.EATER;
        }
        else if (isActiveHelper)
        {
            currentComboVFXLevel = ComboVFXLevel.FLOWER;
        }
        else if (isEliminationByDobblePower)
        {
            currentComboVFXLevel = ComboVFXLevel.DOBLE_NORMAL_POWER;
        }
        else if (isGamble)
        {
            currentComboVFXLevel = isGambleAddition ? ComboVFXLevel.GAMBLE_ADDITION : ComboVFXLevel.GAMBLE_DECREASE;
        }
        else
        {
            currentComboVFXLevel = eliminateSymbolNum < 4 ? ComboVFXLevel.ONE : ComboVFXLevel.TWO;
        }
    }

    // An item may drop from the tap, a big enough combo counts for the combo goal; both fly to the goal board.
    private void CheckGoals()
    {
        comboHint.ResetComboType();
        comboHint.JudgeImageHintType(eliminateSymbolNum);
        UnityEngine.Object goal;
        if (battleData.extraGoalDic.TryGetValue(EExtraGoal.ITEM, out goal))
        {
            GoalData item = goal as GoalData;
            isGenerateItem = !item.isAchieved && Random.Range(0f, 1f) < item.generatePercent;
            itemSprite = isGenerateItem ? MonoSingleton<ResourceManager>.instance.GetAsset<Sprite>(item.icon) : null;
        }
        if (battleData.extraGoalDic.TryGetValue(EExtraGoal.COMBO, out goal))
        {
            GoalData combo = goal as GoalData;
            isCollectionCombo = !combo.isAchieved && eliminateSymbolNum >= combo.combType;
            if (isCollectionCombo)
            {
                comboHint.JudgeImageHintType(eliminateSymbolNum, combo);
            }
        }
        // The arena's keys: a combo of the arena's size earns one, up to the goal's count.
        if (battleData.extraGoalDic.TryGetValue(EExtraGoal.KEY, out goal))
        {
            GoalData key = goal as GoalData;
            if (!key.isAchieved && eliminateSymbolNum >= key.combType)
            {
                key.currentCount++;
                MonoSingleton<RewardSystemController>.instance.keyToCombo[key.currentCount] = eliminateSymbolNum;
            }
        }
        comboHint.ShowComboHint(comboSprite);
    }

    public void GenerateCollectItem(GameObject symbolGO, string itemName, EExtraGoal goalType, string completeEvent, Sprite sprite = null)
    {
        UnityEngine.Object goal;
        if (!battleData.extraGoalDic.TryGetValue(goalType, out goal))
        {
            return;
        }
        GoalData goalData = goal as GoalData;
        GameObject item = new GameObject(itemName);
        item.AddComponent<SpriteRenderer>().sprite = sprite;
        item.transform.position = symbolGO.transform.position;
        LeanTween.move(item, goalData.pos, 0.6f).setEase(LeanTweenType.easeInCirc).setOnComplete(() =>
        {
            goalData.currentCount++;
            EventDispatcher.Instance.DispatchEvent(completeEvent, goalData);
            Destroy(item);
        });
    }

    private void CollectTrackerInfo(int comboCount)
    {
        TrackCollectionInfo info = BattleManager.Instance.trackCollectionInfo;
        if (info == null || comboCount <= 0)
        {
            return;
        }
        info.playerSymbolsMatched += comboCount;
        info.playerCombosTotalCount++;
        switch ((ComboSymbol)comboCount)
        {
            case ComboSymbol.eliminate_02: info.playerCombosCount_02++; break;
            case ComboSymbol.eliminate_03: info.playerCombosCount_03++; break;
            case ComboSymbol.eliminate_04: info.playerCombosCount_04++; break;
            case ComboSymbol.eliminate_05: info.playerCombosCount_05++; break;
            case ComboSymbol.eliminate_06: info.playerCombosCount_06++; break;
            case ComboSymbol.eliminate_07: info.playerCombosCount_07++; break;
            case ComboSymbol.eliminate_08: info.playerCombosCount_08++; break;
            case ComboSymbol.eliminate_09: info.playerCombosCount_09++; break;
            case ComboSymbol.eliminate_10: info.playerCombosCount_10++; break;
            case ComboSymbol.eliminate_11: info.playerCombosCount_11++; break;
            case ComboSymbol.eliminate_12: info.playerCombosCount_12++; break;
            case ComboSymbol.eliminate_13: info.playerCombosCount_13++; break;
            case ComboSymbol.eliminate_14: info.playerCombosCount_14++; break;
            case ComboSymbol.eliminate_15: info.playerCombosCount_15++; break;
            case ComboSymbol.eliminate_16: info.playerCombosCount_16++; break;
        }
    }

    // Called every frame of CLEAR_MATCHED_SYMBOLS_DURATION: one symbol each SymbolEliminateDelay.
    public virtual void EliminateSymbols()
    {
        eliminateDelayTime += Time.deltaTime;
        float delay = ShouldPunch ? 0f : BattleConfigs.GetValue<float>("SymbolEliminateDelay");
        if ((eliminateDelayTime > delay || ShouldEliminateAllSameColor) && eliminateSymbolList.Count > 0)
        {
            eliminateDelayTime = 0;
            GameObject thisSymbol = eliminateSymbolList[0];
            eliminateSymbolList.RemoveAt(0);
            Symbol s = thisSymbol.GetComponent<Symbol>();
            bool isLast = eliminateSymbolList.Count == 0;
            s.EliminateSymbol(eliminateSymbolNum, true, eliminateSymbolIndex++, isLast, currentComboVFXLevel, isFurying && needEliminatedNum > 0);
            if (isGenerateItem && s.cardIndex == 0)
            {
                isGenerateItem = false;
                GenerateCollectItem(thisSymbol, "Item", EExtraGoal.ITEM, "FlyGoalItemCompleteEvent", itemSprite);
            }
            if (isCollectionCombo)
            {
                isCollectionCombo = false;
                GenerateCollectItem(thisSymbol, "Combo", EExtraGoal.COMBO, "FlyGoalComboCompleteEvent");
            }
            if (isLast)
            {
                eliminateSymbolIndex = 0;
                isEliminationByDobblePower = false;
                isActiveHelper = false;
                isEater = false;
            }
        }
    }

    public virtual void OnEliminateLastSymbolComplete()
    {
        cardStateController.currentState = CardStateController.CardStates.CLEAR_MATCHED_SYMBOLS_END;
        cardStateController.isScorePopUpComplete = true;
        totalEliminations++;
        // In fury each combo spends fury time (FURY_EXTRA spends it when it picks its extra symbols); the fury step is complete.
        FuryModeController furyModeController = BattleManager.Instance.furyModeController;
        if (furyModeController.FuryState == EFuryState.FURY_FURYING)
        {
            if (furyModeController.FuryType == EFuryType.FURY_SCORE)
            {
                furyModeController.DecreaseTime();
            }
            LeanTween.dispatchEvent(1);
        }
        OnEliminateSymbolsCompleteTrigger();
    }

    // The bottom card's symbols fly into the top card's gaps, then the bottom card leaves.
    public virtual void AddSymbolForTopCard()
    {
        NormalCard topCard = cardList[0].GetComponent<NormalCard>();
        NormalCard bottomCard = cardList[1].GetComponent<NormalCard>();
        while (topCard.symbolList.Count < topCard.symbolMaxNum)
        {
            GameObject symbolGO = null;
            if (bottomCard.preferMoveSymbolList.Count > 0 && SymbolFreshCalculator.IsMovePreSymbol(battleData.percentRefillForDuplication))
            {
                symbolGO = bottomCard.preferMoveSymbolList[0];
            }
            else
            {
                symbolGO = bottomCard.GetRandomSymbolFromList(battleData.percentRefillForDuplication, bottomCard.preferMoveSymbolList);
            }
            if (symbolGO != null && topCard.eliminatePosList.Count > 0)
            {
                Symbol symbol = symbolGO.GetComponent<Symbol>();
                bottomCard.symbolMatchedList.Remove(symbol);
                bottomCard.preferMoveSymbolList.Remove(symbolGO);
                bottomCard.symbolList.Remove(symbolGO);
                topCard.symbolList.Add(symbolGO);
                symbol.transform.SetParent(topCard.transform);
                symbol.cardIndex = 0;
                symbol.SetupSortingLayer("Symbol", "VFX");
                symbol.MoveBetweenCards(new Vector3(topCard.eliminatePosList[0].x, topCard.eliminatePosList[0].y, -1));
                topCard.eliminatePosList.RemoveAt(0);
            }
            else
            {
                topCard.GenerateSymbolsByEliminatePosList(recoverSymbols);
            }
        }
        topCard.eliminatePosList.Clear();
        RemoveMiddleCard();
    }

    protected virtual void RemoveMiddleCard()
    {
        GameObject bottomCard = cardList[1];
        bottomCard.GetComponent<Card>().SetupSortingOrder("ThirdCard", "ThirdSymbol", "ThirdVFX");
        LeanTween.moveLocalY(bottomCard, outsideY, removeCardDuration).setEase(LeanTweenType.easeInBack);
        GameObject shadow = bottomCard.GetComponent<Card>().GetShadow();
        LeanTween.moveLocalY(shadow, shadowOffsetY, shadowOffsetDuration).setEase(LeanTweenType.linear);
        LeanTween.alpha(shadow, BattleConfigs.GetValue<float>("CardShadowEndAlpha"), shadowOffsetDuration).setEase(LeanTweenType.linear);
        AudioManager.Instance.PlaySFX("SFX_CardMove", 1f, false);
        GenerateBackupCard(2);
    }

    // The end of MOVE_AND_CLEAR_BOTTOM: the new pair's matches are known and the cards wait for the next tap.
    public void UpdateGeneralCountDic()
    {
        UpdateMatchedSymbol();
        cardStateController.currentState = CardStateController.CardStates.IDLE;
    }

    public void UpdateMatchedSymbol()
    {
        if (cardList.Count > 1)
        {
            cardList[1].GetComponent<Card>().UpdateMatchedSymbol();
        }
    }

    public virtual bool CheckAllEliminationCompleted()
    {
        return eliminateSymbolList.Count == 0;
    }

    public IEnumerator DelayEnableInput()
    {
        yield return new WaitForSeconds(enableInputDuration);
        MonoSingleton<GlobleStateController>.instance.currentState = GlobleStateController.GameStates.ENABLE_INPUT;
    }

    public IEnumerator DelayEnableInputByFrame(int frames)
    {
        for (int i = 0; i < frames; i++)
        {
            yield return null;
        }
        MonoSingleton<GlobleStateController>.instance.currentState = GlobleStateController.GameStates.ENABLE_INPUT;
    }

    #endregion

    #region hint

    // After HintTime without a tap, the matching symbols the hint type points at light up.
    public void ShowHint()
    {
        if (!SymbolCalculateUtil.FindAndSortAllMatchedSymbol(symbolListA, symbolListB))
        {
            return;
        }
        Dictionary<int, int> ascMatched = SymbolCalculateUtil.GetAscMatchedSymbolID();
        int hintSymbolID = hintType == HintType.MOST ? ascMatched[ascMatched.Count - 1] : ascMatched[0];
        foreach (Symbol symbol in SymbolCalculateUtil.AllMatchedSymbolDic[hintSymbolID])
        {
            if (!needDestroyHintVFXSymbolList.Contains(symbol))
            {
                symbol.ShowHint();
                needDestroyHintVFXSymbolList.Add(symbol);
            }
        }
    }

    public void DestroyHintVFX()
    {
        foreach (Symbol symbol in needDestroyHintVFXSymbolList)
        {
            if (symbol != null)
            {
                symbol.DestroyHint();
            }
        }
        needDestroyHintVFXSymbolList.Clear();
    }

    #endregion

    #region cards

    public void GetSymbolPosA(List<GameObject> symbolList)
    {
        FillPosList(BattleManager.Instance.PosListA, symbolList);
    }

    public void GetSymbolPosB(List<GameObject> symbolList)
    {
        FillPosList(BattleManager.Instance.PosListB, symbolList);
    }

    private static void FillPosList(List<Vector3> posList, List<GameObject> symbolList)
    {
        posList.Clear();
        foreach (GameObject symbol in symbolList)
        {
            posList.Add(symbol.transform.position);
        }
    }

    public void ReSetSymbolCardIndex(int cardIndex)
    {
        Card card = cardList[cardIndex].GetComponent<Card>();
        card.cardIndex = cardIndex;
        foreach (GameObject symbol in card.symbolList)
        {
            symbol.GetComponent<Symbol>().cardIndex = cardIndex;
        }
    }

    // The id the skills turn symbols into: the matching id with the most copies.
    public int ChooseTargetSymbolId()
    {
        if (!SymbolCalculateUtil.FindAndSortAllMatchedSymbol(symbolListA, symbolListB))
        {
            return matchIndex;
        }
        Dictionary<int, int> ascMatched = SymbolCalculateUtil.GetAscMatchedSymbolID();
        return ascMatched[ascMatched.Count - 1];
    }

    // The symbols of the top or bottom card that do not match, the rarest first.
    public List<Symbol> GetSymbolListOrderingByCountAsc(bool topCard)
    {
        return OrderByCountAsc(topCard ? symbolListA : symbolListB, topCard ? symbolListB : symbolListA);
    }

    protected static List<Symbol> OrderByCountAsc(List<GameObject> symbolList, List<GameObject> otherList)
    {
        Dictionary<int, int> counts = new Dictionary<int, int>();
        List<Symbol> result = new List<Symbol>();
        foreach (GameObject go in symbolList)
        {
            Symbol symbol = go.GetComponent<Symbol>();
            if (ContainsSymbol(otherList, symbol.symbolID))
            {
                continue;
            }
            int count;
            counts.TryGetValue(symbol.symbolID, out count);
            counts[symbol.symbolID] = count + 1;
            result.Add(symbol);
        }
        result.Sort((a, b) => counts[a.symbolID].CompareTo(counts[b.symbolID]));
        return result;
    }

    public void SetUpCardGrey()
    {
        cardList[0].GetComponent<Card>().SetCardGrey();
    }

    public void SetUpCardNormalColor()
    {
        cardList[0].GetComponent<Card>().SetCardNormalColor();
    }

    public void SetPublicCardGrey()
    {
        cardList[1].GetComponent<Card>().SetCardGrey();
    }

    public void SetPublicCardNormalColor()
    {
        cardList[1].GetComponent<Card>().SetCardNormalColor();
    }

    public virtual void SetAiCardGrey()
    {
    }

    public virtual void SetAiCardNormalColor()
    {
    }

    #endregion

    #region events

    public void OnEliminateSymbolsCompleteTrigger()
    {
        if (onEliminateSymbolsComplete != null)
        {
            onEliminateSymbolsComplete();
        }
    }

    protected void OnAiEliminateSymbolsCompleteTrigger()
    {
        if (onAiEliminateSymbolsComplete != null)
        {
            onAiEliminateSymbolsComplete();
        }
    }

    public void OnGenerateBottomCompleteEventTrigger()
    {
        if (onGenerateBottomCardsComplete != null)
        {
            onGenerateBottomCardsComplete();
        }
    }

    #endregion

    #region AI side (the AI PVP controllers)

    public virtual void AiTryToEliminateSymbol(Symbol eliminateSymbol = null)
    {
    }

    public virtual void AiEliminateSymbols()
    {
    }

    public virtual void AiOnEliminateLastSymbolComplete()
    {
    }

    public virtual void AiMoveSymbolForOpponentCard()
    {
    }

    protected virtual void CollectAiPVPInfo(bool canEliminate, int symbolID)
    {
    }

    #endregion

    #region skills

    public virtual void EnterFrozenTime(DobbleSkillBuffParas buffParas)
    {
        isFrozenTime = true;
    }

    public virtual void QuitFrozenTime(DobbleSkillBuffParas buffParas)
    {
        isFrozenTime = false;
    }

    public virtual void EnableSkillGamble(ComboVFXLevel vfxLevel, DobbleSkillBuffParas buffParas = null)
    {
        isGamble = vfxLevel == ComboVFXLevel.GAMBLE_ADDITION || vfxLevel == ComboVFXLevel.GAMBLE_DECREASE;
        isGambleAddition = vfxLevel == ComboVFXLevel.GAMBLE_ADDITION;
        isGambleDecrease = vfxLevel == ComboVFXLevel.GAMBLE_DECREASE;
        currentComboVFXLevel = vfxLevel;
    }

    public virtual void DisableSkillGamble(DobbleSkillBuffParas buffParas = null)
    {
        isGamble = false;
        isGambleAddition = false;
        isGambleDecrease = false;
    }

    public virtual void SetEliminationVFXByDobblePower(DobbleSkillBuffParas buffParas, bool flag = true)
    {
        isEliminationByDobblePower = flag;
        currentComboVFXLevel = flag ? ComboVFXLevel.DOBLE_NORMAL_POWER : ComboVFXLevel.ONE;
    }

    public virtual void SetEliminationVFXByActiveHelperPower(DobbleSkillBuffParas buffParas, bool flag = true)
    {
        isEliminationByDobblePower = flag;
        isActiveHelper = flag;
        currentComboVFXLevel = flag ? ComboVFXLevel.DOBLE_NORMAL_POWER : ComboVFXLevel.ONE;
    }

    public virtual void SetEliminationVFXByEater(DobbleSkillBuffParas buffParas, bool flag = true)
    {
        isEliminationByDobblePower = flag;
        isEater = flag;
        currentComboVFXLevel = flag ? ComboVFXLevel.EATER : ComboVFXLevel.ONE;
    }

    public virtual int ActiveHelperSymbolNum(bool isAi)
    {
        return (int)(helperActiveMagnitude / 100f);
    }

    public virtual int HelperActiveMag(bool isAi)
    {
        return helperActiveMagnitude;
    }

    public virtual int NinjaChargeFactor(bool isAi)
    {
        return activeFacter;
    }

    public virtual void SetActiveHelperFacter(int facter, bool isAi)
    {
        activeFacter = facter;
    }

    public virtual void ActiveHelper(bool isAi, int max)
    {
        if (ActiveHelperSymbolNum(isAi) >= max)
        {
            helperActiveMagnitude = 0;
        }
        else
        {
            helperActiveMagnitude -= ActiveHelperSymbolNum(isAi) * 100;
        }
    }

    public virtual void EnterFuryMode(float scoreFactor, DobbleSkillBuffParas buffParas)
    {
        furyScoreFactor = scoreFactor;
        isFurying = true;
    }

    public virtual void QuitFuryMode(float scoreFactor, DobbleSkillBuffParas buffParas)
    {
        furyScoreFactor = scoreFactor;
        isFurying = false;
    }

    public void EnablePunch()
    {
        ShouldPunch = true;
    }

    public void DisablePunch()
    {
        ShouldPunch = false;
    }

    public void EnableEliminateExtraSymbol()
    {
        shouldEliminateExtraSymbol = true;
    }

    public void DisableEliminateExtraSymbol()
    {
        shouldEliminateExtraSymbol = false;
    }

    public void EnableColorElimate(List<GameObject> paints)
    {
        shouldElimateSameColor = true;
        this.paints = paints;
    }

    public void DisableColorElimate()
    {
        shouldElimateSameColor = false;
    }

    public void EnableAllSameColor()
    {
        ShouldEliminateAllSameColor = true;
    }

    public void DisableAllSameColor()
    {
        ShouldEliminateAllSameColor = false;
    }

    #endregion
}
