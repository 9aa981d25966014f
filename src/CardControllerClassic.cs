using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// The cards of a classic battle: two cards that share exactly one symbol. Tapping it scores classicScore,
// the bottom card moves up to the top and a new bottom card comes that shares one symbol with it.
public class CardControllerClassic : MonoBehaviour
{
    public List<GameObject> cardList = new List<GameObject>();
    [HideInInspector]
    public GameObject cardContainer;
    [HideInInspector]
    public GameObject symbolPool;
    protected GameObject cardPrefab;
    protected GameObject backupCard;
    [HideInInspector]
    public CardStateController cardStateController;
    [HideInInspector]
    public BattleData battleData;

    public bool isBeginTiming;
    protected float totalTime;
    public float thinkingTime = 5f;
    public List<Symbol> needDestroyHintVFXSymbolList = new List<Symbol>();
    protected List<Symbol> needDestroyClassicMatchVFXSymbolList = new List<Symbol>();
    public int matchNum = 1;
    public int matchIndex;
    protected bool isAiEliminate;
    protected float once_match_timer;
    protected float moveCardDuration = 0.5f;
    protected float hoverOffsetY = 0.5f;

    protected const float wrongClickDuration = 1f;

    protected virtual void Awake()
    {
        cardPrefab = Resources.Load("Prefabs/card") as GameObject;
    }

    protected virtual void Update()
    {
        if (BattleManager.Instance.gameState == BattleManager.EGameState.INGAME)
        {
            if (isBeginTiming && cardStateController.CheckIdle())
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

    protected virtual void ResetCardControllerClassic()
    {
        StopAllCoroutines();
        cardList.Clear();
        cardContainer = BattleManager.Instance.cardContainer;
        symbolPool = BattleManager.Instance.symbolPool;
        cardStateController = BattleManager.Instance.cardStateController;
        isBeginTiming = false;
        totalTime = 0;
        BattleConfigs.TryGetValue<float>("HintTime", ref thinkingTime);
        needDestroyHintVFXSymbolList.Clear();
        needDestroyClassicMatchVFXSymbolList.Clear();
        for (int i = 0; i < cardContainer.transform.childCount; ++i)
        {
            Destroy(cardContainer.transform.GetChild(i).gameObject);
        }
        backupCard = null;
        matchNum = 1;
        cardStateController.ResetCardState();
    }

    public virtual void InitCardControllerClassic()
    {
        ResetCardControllerClassic();
        battleData = BattleManager.Instance.battleData;
        BattleManager.Instance.symbolSpriteSet = MonoSingleton<ResourceManager>.instance.GetAsset<SpriteSet>(battleData.symbolTheme, true, true);
        MonoSingleton<GlobleStateController>.instance.currentState = GlobleStateController.GameStates.DISABLE_INPUT;
        StartCoroutine(CoroutineInitCards());
    }

    private IEnumerator CoroutineInitCards()
    {
        yield return new WaitForEndOfFrame();
        GenerateNormalClassicCard();
        Debugger.Log("cards: " + cardList[0].GetComponent<Card>() + " / " + cardList[1].GetComponent<Card>());
        once_match_timer = 0;
        isBeginTiming = true;
        MonoSingleton<GlobleStateController>.instance.currentState = GlobleStateController.GameStates.ENABLE_INPUT;
    }

    protected virtual void GenerateNormalClassicCard()
    {
        for (int i = 0; i < 2; ++i)
        {
            GameObject cardGO = Instantiate(cardPrefab) as GameObject;
            cardGO.name = "Card" + i;
            cardGO.transform.SetParent(cardContainer.transform);
            ClassicCard card = cardGO.AddComponent<ClassicCard>();
            card.InitCard(battleData, i);
            if (i == 0)
            {
                card.InitRandomPool();
                card.GenerateSymbolsFromPool(card.cardRandomPool);
                card.transform.localPosition = battleData.battleUiData.myCard_LocPos;
                card.transform.localScale = battleData.battleUiData.myCard_LocScale;
                card.SetupSortingOrder("TopCard", "Symbol", "VFX");
            }
            else
            {
                GenerateSymbolsAgainst(card, cardList[0].GetComponent<ClassicCard>());
                card.transform.localPosition = battleData.battleUiData.publicCard_LocPos;
                card.transform.localScale = battleData.battleUiData.publicCard_LocScale;
                card.SetupSortingOrder("BottomCard", "UpperSymbol", "UpperVFX");
                matchIndex = card.matchedSymbol.symbolID;
            }
            cardList.Add(cardGO);
        }
    }

    // matchNum (one) of the top card's ids, the rest from ids it does not hold.
    private void GenerateSymbolsAgainst(ClassicCard card, ClassicCard topCard)
    {
        topCard.InitRandomPool();
        List<SymbolDuplicateAvator> sortedList = MonoSingleton<SymbolFreshCalculator>.instance.SortSymbolByDuplicatePercent(topCard.symbolList);
        card.GenerateDuplicateSymbols(matchNum, sortedList, topCard.cardRandomPool);
        card.GenerateSymbolsFromPool(topCard.cardRandomPool);
    }

    protected virtual void GenerateBackupCard(int cardIndex, bool isRefresh = false)
    {
        ClassicCard card;
        if (backupCard == null)
        {
            backupCard = Instantiate(cardPrefab) as GameObject;
            card = backupCard.AddComponent<ClassicCard>();
        }
        else
        {
            card = backupCard.GetComponent<ClassicCard>();
            card.ResetCard();
        }
        GameObject cardGO = backupCard;
        backupCard = null;
        cardGO.name = "Card" + cardIndex;
        cardGO.transform.SetParent(cardContainer.transform);
        card.InitCard(battleData, cardIndex);
        GenerateSymbolsAgainst(card, cardList[isRefresh ? 0 : 1].GetComponent<ClassicCard>());
        cardGO.transform.localPosition = battleData.battleUiData.publicCard_LocPos;
        cardGO.transform.localScale = battleData.battleUiData.publicCard_LocScale;
        cardList.Add(cardGO);
        cardList[1].GetComponent<Card>().SetupSortingOrder("ThirdCard", "ThirdSymbol", "ThirdVFX");
        card.SetupSortingOrder("BottomCard", "UpperSymbol", "UpperVFX");
    }

    public virtual bool TryToMatchSymbol(Symbol symbol)
    {
        if (symbol.cardIndex > 1 || !cardStateController.IsIdle)
        {
            return false;
        }
        List<GameObject> otherSymbols = cardList[symbol.cardIndex == 0 ? 1 : 0].GetComponent<ClassicCard>().symbolList;
        bool result = MonoSingleton<SymbolFreshCalculator>.instance.IsAvailableForMatch(symbol, otherSymbols, false, false);
        if (result)
        {
            MonoSingleton<GlobleStateController>.instance.currentState = GlobleStateController.GameStates.DISABLE_INPUT;
            cardStateController.currentState = CardStateController.CardStates.CLASSIC_MATCHED_SYMBOLS_BEGIN;
            isBeginTiming = false;
            DestroyHintVFX();
            foreach (GameObject go in cardList[0].GetComponent<ClassicCard>().symbolList)
            {
                ShowMatch(go.GetComponent<Symbol>(), symbol.symbolID);
            }
            foreach (GameObject go in cardList[1].GetComponent<ClassicCard>().symbolList)
            {
                ShowMatch(go.GetComponent<Symbol>(), symbol.symbolID);
            }
            AudioManager.Instance.PlaySFX("SFX_Eliminate");
            EventDispatcher.Instance.DispatchEvent("AddClassicScoreEvent", (object)battleData.classicScore);
            BattleManager.Instance.gameResult.gameplayEliminationStep++;
            GenerateBackupCard(2);
            cardStateController.currentState = CardStateController.CardStates.CLASSIC_MATCHED_SYMBOLS_DURATION;
            MoveMiddleCardToTop();
        }
        else
        {
            symbol.SymbolState = Symbol.ESymbolState.WRONGCLICKED;
            MonoSingleton<GlobleStateController>.instance.currentState = GlobleStateController.GameStates.DISABLE_INPUT;
            cardStateController.SetWrongClick(wrongClickDuration);
            AudioManager.Instance.PlaySFX("SFX_WrongClick", 1f);
        }
        CollectAiPVPInfo(result, symbol.symbolID);
        return result;
    }

    private void ShowMatch(Symbol symbol, int symbolID)
    {
        if (symbol.symbolID == symbolID)
        {
            symbol.ShowClassicMatchVFX();
            needDestroyClassicMatchVFXSymbolList.Add(symbol);
        }
    }

    protected virtual void MoveMiddleCardToTop()
    {
        LeanTween.scale(cardList[1], battleData.battleUiData.myCard_LocScale, moveCardDuration).setEase(LeanTweenType.easeOutExpo);
        LeanTween.moveLocal(cardList[1], battleData.battleUiData.myCard_LocPos, moveCardDuration).setEase(LeanTweenType.easeOutExpo)
            .setOnComplete(OnMoveMiddleCardToTopComplete);
        AudioManager.Instance.PlaySFX("SFX_CardMove");
    }

    // The old top card leaves; the moved card is the player's card now and the new card is the one to match.
    protected virtual void OnMoveMiddleCardToTopComplete()
    {
        foreach (Symbol symbol in needDestroyClassicMatchVFXSymbolList)
        {
            if (symbol != null)
            {
                symbol.DestroyClassicMatchVFX();
            }
        }
        needDestroyClassicMatchVFXSymbolList.Clear();
        backupCard = cardList[0];
        backupCard.name = "CardBackup";
        backupCard.transform.localPosition = new Vector3(0, -14, 0);
        cardList.RemoveAt(0);
        cardList[0].name = "Card0";
        ClassicCard topCard = cardList[0].GetComponent<ClassicCard>();
        topCard.SetupSortingOrder("TopCard", "Symbol", "VFX");
        topCard.CleanMatchedSymbolForCard0();
        cardList[1].name = "Card1";
        cardList[1].GetComponent<ClassicCard>().SetupSortingOrder("BottomCard", "UpperSymbol", "UpperVFX");
        ReSetSymbolCardIndex(0);
        ReSetSymbolCardIndex(1);
        matchIndex = cardList[1].GetComponent<ClassicCard>().matchedSymbol.symbolID;
        Debugger.Log("cards: " + cardList[0].GetComponent<Card>() + " / " + cardList[1].GetComponent<Card>());
        UIManagerForBattle.Instance.uiGamePlayControl.psCardLandingDust.Play(true);
        isBeginTiming = true;
        totalTime = 0;
        once_match_timer = 0;
        cardStateController.currentState = CardStateController.CardStates.CLASSIC_MATCHED_SYMBOLS_END;
        MonoSingleton<GlobleStateController>.instance.currentState = GlobleStateController.GameStates.ENABLE_INPUT;
    }

    // After HintTime without a tap, the shared symbol lights up on both cards.
    private void ShowHint()
    {
        foreach (GameObject card in cardList)
        {
            foreach (GameObject go in card.GetComponent<ClassicCard>().symbolList)
            {
                Symbol symbol = go.GetComponent<Symbol>();
                if (symbol.symbolID == matchIndex)
                {
                    symbol.ShowHint();
                    needDestroyHintVFXSymbolList.Add(symbol);
                }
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

    public void ReSetSymbolCardIndex(int cardIndex)
    {
        Card card = cardList[cardIndex].GetComponent<Card>();
        card.cardIndex = cardIndex;
        foreach (GameObject symbol in card.symbolList)
        {
            symbol.GetComponent<Symbol>().cardIndex = cardIndex;
        }
    }

    public virtual void AiTryToEliminateSymbol()
    {
    }

    protected virtual void CollectAiPVPInfo(bool canEliminate, int symbolID)
    {
    }

    public virtual void CalculateAiPVPCollectedInfo()
    {
    }
}
