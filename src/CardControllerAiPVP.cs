/*
 * Runs a matching battle where the player and an AI opponent both eliminate symbols that match a
 * shared card, and each side keeps its own queue, effect level, skill flags and helper charge.
 * InitCardController resets state and starts a coroutine. The coroutine builds the card at
 * myCard_LocPos (cardList[0]), a separate opponent card, the shared card (cardList[1]) and a
 * backup, then seeds the AI timer. Player clicks pass through TryToEliminateSymbol, which also
 * logs statistics for the AI. AI turns pass through AiTryToEliminateSymbol, and AiEliminateSymbols
 * then pops one symbol per call. Each round ends by sending cardList[1] away, swapping in a backup
 * and rebuilding the AI timer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Most per-player battle state from CardController has a second, ai-prefixed copy here, and the
/// overrides pick a side through an isAi flag on the buff parameters or a bool argument.
/// </summary>
public class CardControllerAiPVP : CardController
{
    protected readonly Vector3 oppoTempCardPos = new Vector3(0, 22.0f, -1);
    /// <summary>
    /// Seconds of accumulated frame time that AiEliminateSymbols waits between popping AI symbols;
    /// an active AI all-same-color elimination skips this wait.
    /// </summary>
    protected const float aiEliminateDelayTime = 0.06f;
    /// <summary>
    /// The opponent card is kept outside cardList, so index lookups into cardList never reach it.
    /// GenerateOpponentCard reuses it when it is not null.
    /// </summary>
    public GameObject cardOpponent;
    protected GameObject cardOpponentBackup;
    /// <summary>
    /// Set to true when an AI all-same-color elimination also collects from cardList[0]; nothing in
    /// this class sets it back to false.
    /// </summary>
    public bool ShouldRefillBothCards;
    /// <summary>
    /// Size of the last AI elimination, counted after link-skill additions. It chooses the AI
    /// effect level and is added to the player's count when the AI timer is rebuilt.
    /// </summary>
    protected int aiEliminateSymbolNum;
    /// <summary>
    /// AiEliminateSymbols removes symbols from the front of this queue one at a time; 8 is only the
    /// initial capacity.
    /// </summary>
    protected List<Symbol> aiEliminateSymbolList = new List<Symbol>(8);
    protected List<Symbol> aiNotEliminateSymbolList = new List<Symbol>(7);
    /// <summary>
    /// Shared statistics object taken from the AI controller on reset. CollectAiPVPInfo increments
    /// its counters and adds up the player's match times.
    /// </summary>
    protected AiCollectedInfo aiCollectedInfo;
    //AI攻击方式
    protected ComboVFXLevel aiCurrentComboVFXLevel;
    /// <summary>
    /// Passed to the AI score calculation. EnterFrozenTime raises it for a buff whose isAi is
    /// false, while a buff with isAi set raises the player-side isFrozenTime instead.
    /// </summary>
    protected bool isAiFrozenTime = false;
    //AI干扰方式
    protected bool isAiGamble = false;
    protected bool isAiGambleAddition = false;
    protected bool isAiGambleDecrease = false;
    //消除符号
    protected List<GameObject> opponentSymbols = new List<GameObject>(3);
    protected Vector2 aiRecoverSymbolPos;
    /// <summary>
    /// Stays -1 until the first accepted AI elimination, because ResetCardController leaves this
    /// field and the count below untouched.
    /// </summary>
    protected int aiLastEliminatedSymbolID = -1;
    protected int aiLastEliminatedSymbolNum = 0;
    /// <summary>
    /// Cleared at the start of each accepted AI elimination. MarkRecoveringSymbols sets every
    /// symbol it holds to ELIMINATING.
    /// </summary>
    public List<Symbol> aiRecoverSymbols = new List<Symbol>();
    protected bool shouldAiPunch = false;
    protected bool shouldAiElimateSameColor = false;
    protected bool shouldAiEliminateAllSameColor = false;
    protected bool shouldAiEliminateExtraSymbol = false;
    public List<GameObject> aiPaints;
    protected bool isAiEliminationByDobblePower = false;
    protected bool isAiActiveHelper = false;
    protected bool isAiEater = false;
    //Magnitude
    protected int AIactiveFacter = 50;
    /// <summary>
    /// AIactiveFacter is added to this charge on each accepted AI move, and 100 charge equals one
    /// whole helper symbol in ActiveHelperSymbolNum.
    /// </summary>
    protected int AIhelperActiveMagnitude = 0;
    //AI循环加分
    protected bool isAiFurying = false;
    /// <summary>
    /// Score multiplier handed to AiCalculateScore. EnterFuryMode and QuitFuryMode overwrite it,
    /// and reset returns it to 1.
    /// </summary>
    protected float aiFuryScoreFactor = 1;
    //AI 连线查找
    public bool isAiLinkedEliminate = false;
    /// <summary>
    /// Opponent symbols that AiLinkSkillEliminate checks against the collected AI symbols; the list
    /// is emptied only when a link fires.
    /// </summary>
    public List<GameObject> AiLinkSymbolList = new List<GameObject>();
    /// <summary>
    /// 特殊道具
    /// </summary>
    // 黄金按钮
    public bool isAiGoldenFinger = false;

    protected override void Update()
    {
        if (BattleManager.Instance.gameState == BattleManager.EGameState.INGAME)
        {
            // The hint timer runs only while a hint exists, ResetCardList has started timing and
            // the card is idle. Once the timer passes thinkingTime the hint appears and timing
            // stops until the next card swap restarts it.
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
        else
        {
            // Outside play, pending hint effects are cleaned up on each frame until the list is
            // empty.
            if (needDestroyHintVFXSymbolList.Count > 0)
            {
                DestroyHintVFX();
            }
        }
        // 计算一次匹配时间
        if (BattleManager.Instance.gameState == BattleManager.EGameState.INGAME && cardStateController.IsIdle && MonoSingleton<GlobleStateController>.instance.currentState == GlobleStateController.GameStates.ENABLE_INPUT
            && !BattleManager.Instance.currentGameModeEntity.battleStartCountdown.isPlaying)
        {
            // Advances only while playing, with input enabled, the card idle and no start
            // countdown. The total is added to aiCollectedInfo on a correct click and is zeroed
            // whenever a card is removed.
            once_match_timer += Time.deltaTime;
        }
    }

    /// <summary>
    /// Returns every list, counter and skill flag for both sides to a fresh battle, and destroys
    /// all children of the symbol pool and the card container. Both state machines end IDLE, so
    /// this must run before any card is generated.
    /// </summary>
    protected override void ResetCardController()
    {
        StopAllCoroutines();
        cardList.Clear();
        symbolListA.Clear();
        symbolListB.Clear();
        eliminateSymbolList.Clear();

        cardContainer = BattleManager.Instance.cardContainer;
        symbolPool = BattleManager.Instance.symbolPool;
        // Unity's Destroy defers actual removal to the end of the frame, so childCount stays
        // stable and indexing by i reaches every child.
        for (int i = 0; i < symbolPool.transform.childCount; i++)
        {
            Destroy(symbolPool.transform.GetChild(i).gameObject);
        }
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
        isCollectionCombo = false;
        isGenerateItem = false;
        itemSprite = null;
        comboSprite = null;
        needEliminatedNum = 0;
        isFurying = false;
        isBeginTiming = false;
        totalTime = 0;
        // The hint delay in seconds is read from battle config into thinkingTime, and Update
        // compares totalTime against it.
        BattleConfigs.TryGetValue("HintTime", out thinkingTime);
        needDestroyHintVFXSymbolList.Clear();
        isGoldenFinger = false;
        shouldElimateSameColor = false;
        ShouldEliminateAllSameColor = false;

        for (int i = 0; i < cardContainer.transform.childCount; i++)
        {
            Destroy(cardContainer.transform.GetChild(i).gameObject);
        }

        aiEliminateSymbolList.Clear();
        aiNotEliminateSymbolList.Clear();
        // Nulling the reference makes GenerateOpponentCard build a fresh opponent card instead of
        // reusing the old one.
        cardOpponent = null;
        aiEliminateSymbolNum = 0;
        opponentSymbols.Clear();
        aiCollectedInfo = BattleManager.Instance.aiController.aiCollectedInfo;
        MonoSingleton<SymbolFreshCalculator>.instance.ClearMatchedSymbolList();
        // The cast on the next line requires the state controller to be a
        // CardStateControllerAiPVP_2, as do the other AI state updates in this class; any other
        // type throws InvalidCastException.
        cardStateController.currentState = CardStateController.CardStates.IDLE;
        ((CardStateControllerAiPVP_2)cardStateController).ai_currentState = AiCardStates.IDLE;
        cardStateController.StopAllCoroutines();
        isAiFurying = false;
        aiFuryScoreFactor = 1;
        shouldAiElimateSameColor = false;
        ShouldAiEliminateAllSameColor = false;
        isAiGoldenFinger = false;
        // 冻结计时
        isAiFrozenTime = false;
    }

    /// <summary>
    /// Input is disabled before the setup coroutine starts, and the coroutine's last step enables
    /// it again, so no click lands while cards are being built.
    /// </summary>
    public override void InitCardController()
    {
        ResetCardController();
        battleData = BattleManager.Instance.battleData;
        BattleManager.Instance.symbolSpriteSet = MonoSingleton<ResourceManager>.instance.GetAsset<SpriteSet>(battleData.symbolTheme);
        // 切换游戏状态
        MonoSingleton<GlobleStateController>.instance.currentState = GlobleStateController.GameStates.DISABLE_INPUT;
        StartCoroutine(CoroutineInitCardController());
    }
    // 游戏刚开始的生成cards的序列
    protected virtual IEnumerator CoroutineInitCardController()
    {
        // Cards are built only after this frame ends, after the objects destroyed in
        // ResetCardController are gone.
        yield return new WaitForEndOfFrame();

        // 3张card的位置写成UI效果图那样
        GenerateCard(0, battleData.battleUiData.myCard_LocPos, battleData.battleUiData.myCard_LocScale);
        // Order matters here. Card 0 must exist first because the opponent card draws from
        // cardList[0]'s random pool, and card 1 needs the opponent card as its duplicate
        // reference.
        cardOpponent = GenerateOpponentCard();
        GenerateCard(1, battleData.battleUiData.publicCard_LocPos, battleData.battleUiData.publicCard_LocScale, cardOpponent.GetComponent<NormalCardAiPVP>());
        // The backup is appended as index 2 without switching. ResetCardList later drops it from
        // cardList, after which it is held only through backupCard.
        GenerateBackupCard(2, false);
        symbolListA = cardList[0].GetComponent<NormalCardAiPVP>().symbolList;
        symbolListB = cardList[1].GetComponent<NormalCardAiPVP>().symbolList;

        // 初始化战斗AI。
        NormalCardAiPVP opponent = cardOpponent.GetComponent<NormalCardAiPVP>();
        // Seeds the AI timer from the initial layout, with no AI elimination and zero symbols
        // eliminated.
        AiUpdateInfo aiUpdateInfo = CalculateAiUpdatInfo(opponent, true, 0);
        ResetAiTimer(aiUpdateInfo);
        once_match_timer = 0;
        GetSymbolPosA(symbolListA);
        GetSymbolPosB(symbolListB);
        //切换游戏状态
        MonoSingleton<GlobleStateController>.instance.currentState = GlobleStateController.GameStates.ENABLE_INPUT;
    }
    // 这个是主要初始化card的
    protected virtual void GenerateCard(int cardIndex, Vector3 cardPos, Vector3 cardScale, NormalCardAiPVP anotherReferCard = null)
    {
        // The list position of the new card follows the order of calls, not cardIndex, so card 0
        // has to be generated into an empty cardList.
        var newCard = Instantiate(cardPrefab) as GameObject;
        newCard.name = "Card" + cardIndex;
        newCard.transform.SetParent(cardContainer.transform);
        newCard.transform.localPosition = cardPos;
        newCard.transform.localScale = cardScale;
        var _cardForUpdate = newCard.AddComponent<NormalCardAiPVP>();
        _cardForUpdate.InitCard(battleData, cardIndex);

        // 初始化 符号card
        GenerateSymbols(_cardForUpdate, cardIndex, anotherReferCard);
        cardList.Add(newCard);
    }
    /// <summary>
    /// Index 0 draws straight from its own random pool. Any other index, including backups passed
    /// 2, takes the duplicate-weighted path, which needs the opponent card.
    /// </summary>
    protected void GenerateSymbols(NormalCardAiPVP tempCard, int cardIndex, NormalCardAiPVP opponentReferCard = null)
    {
        // 这下面是初始化 card的符号
        if (cardIndex == 0)
        {
            GenerateSymbolsForCardMiddle(tempCard);
        }
        else
        {
            GenerateSymbolsForCardBottom(tempCard, opponentReferCard);
        }
    }

    /// <summary>
    /// Rebuilds card 0's random pool, draws its symbols from that pool and puts the card on the top
    /// sorting layers.
    /// </summary>
    protected void GenerateSymbolsForCardMiddle(NormalCardAiPVP card_0)
    {
        card_0.InitRandomPool();
        card_0.GenerateSymbolsFromPool(card_0.cardRandomPool);
        card_0.SetupSortingOrder("TopCard", "Symbol", "VFX");
    }

    /// <summary>
    /// Fills a card that shares symbols with both cardList[0] and the opponent card. It places a
    /// rolled number of player-side duplicates, then a separately rolled number of AI-side
    /// duplicates, then fills the rest from cardList[0]'s pool. Both counts come from
    /// GetMatchNumByPercent with percentHave2Matchable, and DuplicateWeightPower is passed to both
    /// duplicate steps.
    /// </summary>
    protected virtual void GenerateSymbolsForCardBottom(NormalCardAiPVP card_1_or_2, NormalCardAiPVP opponentReferCard)
    {
        if (opponentReferCard == null)
        {
            // With a null opponent reference the card gets no symbols.
            return;
        }
        // 中间的优先生成符号
        float dupPercent = BattleConfigs.GetValue<float>("DuplicateWeightPower");
        NormalCardAiPVP middleCard = cardList[0].GetComponent<NormalCardAiPVP>();
        // cardList[0]'s pool is re-initialised here, so each backup generation resets that pool
        // before drawing from it.
        middleCard.InitRandomPool();
        // The sorted results are wrapped in new lists, so the Clear calls below empty only these
        // copies.
        List<SymbolDuplicateAvator> middleCardDuplicateWeightList = new List<SymbolDuplicateAvator>(MonoSingleton<SymbolFreshCalculator>.instance.SortSymbolByDuplicatePercent(middleCard.symbolList));
        List<SymbolDuplicateAvator> opponentDuplicateWeightList = new List<SymbolDuplicateAvator>(MonoSingleton<SymbolFreshCalculator>.instance.SortSymbolByDuplicatePercent(opponentReferCard.symbolList));
        matchNum = SymbolFreshCalculator.GetMatchNumByPercent(battleData.percentHave2Matchable);
        card_1_or_2.GenerateDuplicateSymbolsByWeights_AiPVP_ME(matchNum, dupPercent, middleCardDuplicateWeightList, opponentDuplicateWeightList, middleCard.cardRandomPool, true);
        int aiMatchNum = SymbolFreshCalculator.GetMatchNumByPercent(battleData.percentHave2Matchable);
        card_1_or_2.GenerateDuplicateSymbolsByWeights_AiPVP_AI(aiMatchNum, dupPercent, opponentDuplicateWeightList, middleCardDuplicateWeightList, middleCard.cardRandomPool, true);
        // 剩余的再在除开重复权重之外的符号里面随机生成符号
        card_1_or_2.GenerateSymbolsFromPool_AiPVP(middleCard.cardRandomPool, true, middleCardDuplicateWeightList, opponentDuplicateWeightList);

        middleCardDuplicateWeightList.Clear();
        opponentDuplicateWeightList.Clear();
        card_1_or_2.SetupSortingOrder("BottomCard", "UpperSymbol", "UpperVFX");
    }

    /// <summary>
    /// One backup object is reused across rounds: it is created on first use and otherwise reset.
    /// With isSwitchWithBottom it is placed at the shared card's position to take over from
    /// cardList[1]; otherwise it goes to a fixed local position. Either way it is appended to
    /// cardList, and ResetCardList is started to settle the list later.
    /// </summary>
    protected override void GenerateBackupCard(int cardIndex, bool isSwitchWithBottom = true)
    {
        NormalCardAiPVP tempCardForUpdate;
        if (backupCard == null)
        {
            backupCard = Instantiate(cardPrefab) as GameObject;
            backupCard.name = "Card" + cardIndex;
            backupCard.transform.SetParent(cardContainer.transform);
            tempCardForUpdate = backupCard.AddComponent<NormalCardAiPVP>();
        }
        else
        {
            backupCard.name = "Card" + cardIndex;
            backupCard.transform.SetParent(cardContainer.transform);
            tempCardForUpdate = backupCard.GetComponent<NormalCardAiPVP>();
            tempCardForUpdate.ResetCard();
        }
        if (isSwitchWithBottom)
        {
            backupCard.transform.localPosition = battleData.battleUiData.publicCard_LocPos;
            backupCard.transform.localScale = battleData.battleUiData.publicCard_LocScale;
        }
        else
        {
            backupCard.transform.localPosition = new Vector3(0, -14, 0);
            backupCard.transform.localScale = battleData.battleUiData.publicCard_LocScale;
        }

        tempCardForUpdate.InitCard(battleData, cardIndex);
        // Index 2 routes to the duplicate-weighted generation, so the backup is matched against
        // cardList[0] and the current opponent card, and cardOpponent must not be null here.
        GenerateSymbols(tempCardForUpdate, 2, cardOpponent.GetComponent<NormalCardAiPVP>());

        cardList.Add(backupCard);
        StartCoroutine(ResetCardList(isSwitchWithBottom));
    }

    /// <summary>
    /// Runs in two timed phases that together last removeCardDuration. After enableInputDuration it
    /// fixes up cardList and fires the bottom-complete event; after the remainder it restarts hint
    /// timing and sorting layers. Example: with 0.2 and 0.5, the list changes at 0.2 s and hint
    /// timing restarts at 0.5 s.
    /// </summary>
    public override IEnumerator ResetCardList(bool isSwitchWithBottom = false)
    {
        yield return new WaitForSeconds(enableInputDuration);

        if (isSwitchWithBottom)
        {
            // With switching, cardList is [card0, old shared card, new card]. Removing index 1
            // moves the new card into the shared slot, and the removed object becomes the next
            // backup, so two GameObjects take turns in that role.
            GameObject needRemoveCard = cardList[1];
            cardList.RemoveAt(1);
            ReSetSymbolCardIndex(1);
            backupCard = needRemoveCard;
            backupCard.name = "cardBackup";
            symbolListA = cardList[0].GetComponent<NormalCard>().symbolList;
            symbolListB = cardList[1].GetComponent<NormalCard>().symbolList;
            // Input is enabled again here only on the switching path; the initial path leaves that
            // to the setup coroutine.
            MonoSingleton<GlobleStateController>.instance.currentState = GlobleStateController.GameStates.ENABLE_INPUT;
        }
        else
        {
            // Without switching, the just-added backup at index 2 leaves the list but stays
            // referenced by backupCard.
            cardList.RemoveAt(2);
        }

        OnGenerateBottomCompleteEventTrigger();
        yield return new WaitForSeconds(removeCardDuration - enableInputDuration);

        isBeginTiming = true;
        totalTime = 0;
        cardList[0].GetComponent<NormalCard>().SetupSortingOrder("TopCard", "Symbol", "VFX");
        cardList[1].GetComponent<NormalCard>().SetupSortingOrder("BottomCard", "UpperSymbol", "UpperVFX");
        cardOpponent.GetComponent<NormalCard>().SetupSortingOrder("TopCard", "Symbol", "VFX");

        if (BattleManager.Instance.IsInHurrah)
        {
            int leftRefreshTimes = UIManagerForBattle.Instance.uiGamePlayControl.uiRefreshCardBut.GetRefreshTimes();
            bool isLastAutoElinimate = false;
            // In hurrah mode each swap spends one refresh on an auto-elimination. The last-round
            // flag is set when the count is already zero before this round's reduction.
            if (leftRefreshTimes == 0)
            {
                isLastAutoElinimate = true;
            }
            yield return new WaitForSeconds(0.3f);
            UIManagerForBattle.Instance.uiGamePlayControl.uiRefreshCardBut.ReduceRefreshTimes();
            AutoEliminateCalculator.Instance.AutoEliminateSymbol(isLastAutoElinimate);
        }
    }

    /// <summary>
    /// Creates the opponent card, or repositions and re-initialises the existing one, at the
    /// opponent UI position with card index 3. It then fills the card from cardList[0]'s pool, so
    /// cardList[0] must already exist.
    /// </summary>
    protected virtual GameObject GenerateOpponentCard()
    {
        GameObject newCard;
        NormalCardAiPVP cardAiPVP = null;
        if (cardOpponent != null)
        {
            newCard = cardOpponent;
            cardAiPVP = newCard.GetComponent<NormalCardAiPVP>();
        }
        else
        {
            newCard = Instantiate(cardPrefab) as GameObject;
            cardAiPVP = newCard.AddComponent<NormalCardAiPVP>();
        }
        newCard.name = "CardOpponent";
        newCard.transform.SetParent(cardContainer.transform);
        newCard.transform.localPosition = battleData.battleUiData.oppoCard_LocPos;
        newCard.transform.localScale = battleData.battleUiData.oppoCard_LocScale;
        
        cardAiPVP.InitCard(battleData, 3);// 一个对手专用的index
        GenerateOpponentRealSymbols(cardAiPVP);
        return newCard;
    }
    /// <summary>
    /// 对手card的生成实际符号
    /// </summary>
    /// <param name="card_opponent"></param>
    protected void GenerateOpponentRealSymbols(NormalCardAiPVP card_opponent)
    {
        // Uses cardList[0]'s pool rather than a pool of its own, so card 0 must already have
        // called InitRandomPool.
        card_opponent.GenerateSymbolsFromPool(cardList[0].GetComponent<NormalCardAiPVP>().cardRandomPool);
        card_opponent.SetupSortingOrder("TopCard", "Symbol", "VFX");
    }

    /// <summary>
    /// Statistics are recorded before the matched list is cleared, because CollectAiPVPInfo reads
    /// that list from the calculator.
    /// </summary>
    public override bool TryToEliminateSymbol(Symbol symbol)
    {
        bool canEliminate = base.TryToEliminateSymbol(symbol);
        CollectAiPVPInfo(canEliminate, symbol.symbolID);
        if (canEliminate)
        {
            MonoSingleton<SymbolFreshCalculator>.instance.ClearMatchedSymbolList();
        }
        return canEliminate;
    }

    /// <summary>
    /// Called repeatedly while the player's elimination runs. Each call adds the frame time, and
    /// once it exceeds SymbolEliminateDelay, exactly one symbol is popped from the front. Punch
    /// sets the delay to zero and either all-same-color mode skips the check, but still only one
    /// symbol goes per call. The last symbol gets true as its completion flag and resets
    /// eliminateSymbolIndex.
    /// </summary>
    public override void EliminateSymbols()
    {
        eliminateDelayTime += Time.deltaTime;
        float eliminateDelayTimeTemp = BattleConfigs.GetValue<float>("SymbolEliminateDelay");
        if (ShouldPunch)
        {
            eliminateDelayTimeTemp = 0;
        }
        if (eliminateDelayTime > eliminateDelayTimeTemp || ShouldEliminateAllSameColor || ShouldAiEliminateAllSameColor)
        {
            if (eliminateSymbolList.Count > 0)
            {
                eliminateDelayTime = 0;
                GameObject thisSymbol = eliminateSymbolList[0];
                eliminateSymbolList.Remove(thisSymbol);
                Symbol s = thisSymbol.GetComponent<Symbol>();

                // In fury only the last needEliminatedNum symbols carry the fury flag. Example:
                // six queued with needEliminatedNum 3. The pops leaving 5, 4 and 3 pass false; the
                // pops leaving 2, 1 and 0 pass true, and needEliminatedNum counts down to 0.
                if (isFurying)
                {
                    if (eliminateSymbolList.Count == 0)
                    {
                        s.EliminateSymbol(eliminateSymbolNum, true, eliminateSymbolIndex++, true, currentComboVFXLevel, isFurying && needEliminatedNum > 0);
                        this.eliminateSymbolIndex = 0;
                        this.needEliminatedNum--;
                    }
                    else
                    {
                        if (eliminateSymbolList.Count < this.needEliminatedNum)
                        {
                            s.EliminateSymbol(eliminateSymbolNum, true, eliminateSymbolIndex++, false, currentComboVFXLevel, isFurying && needEliminatedNum > 0);
                            this.needEliminatedNum--;
                        }
                        else
                        {
                            s.EliminateSymbol(eliminateSymbolNum, true, eliminateSymbolIndex++, false, currentComboVFXLevel, !isFurying);
                        }
                    }
                }
                else
                {
                    if (eliminateSymbolList.Count == 0)
                    {
                        s.EliminateSymbol(eliminateSymbolNum, true, eliminateSymbolIndex++, true, currentComboVFXLevel);
                        eliminateSymbolIndex = 0;
                    }
                    else
                    {
                        s.EliminateSymbol(eliminateSymbolNum, true, eliminateSymbolIndex++, false, currentComboVFXLevel);
                    }
                }

                // The item effect spawns once, from the first popped symbol that belongs to card 0
                // while isGenerateItem is set.
                if (isGenerateItem && s.cardIndex == 0)
                {
                    isGenerateItem = false;
                    GenerateCollectItem(thisSymbol, "Item", EExtraGoal.ITEM, "FlyGoalItemCompleteEvent", itemSprite);
                }

                // The combo effect spawns from whichever symbol is popped first after
                // isCollectionCombo is set.
                if (isCollectionCombo)
                {
                    isCollectionCombo = false;
                    GenerateCollectItem(thisSymbol, "Combo", EExtraGoal.COMBO, "FlyGoalComboCompleteEvent");
                }
                // The player's skill visual flags are cleared once the queue empties, so each
                // lasts for a single elimination.
                if (eliminateSymbolList.Count == 0)
                {
                    isEliminationByDobblePower = false;
                    isActiveHelper = false;
                    isEater = false;
                }
            }
        }
        // Runs on every call, whether or not a symbol was popped; the player path passes false
        // here and the AI path passes true.
        MonoSingleton<DobbleInBattle>.instance.uidobbleInBattle.HideWaterScreen(false);
    }

    /// <summary>
    /// After the base removal, the AI timer is rebuilt from the opponent card and from what both
    /// sides removed this round. The AI flag and the match timer are then cleared for the next
    /// round.
    /// </summary>
    protected override void RemoveMiddleCard()
    {
        base.RemoveMiddleCard();
        NormalCardAiPVP opponentCardAiPVP = cardOpponent.GetComponent<NormalCardAiPVP>();
        AiUpdateInfo aiUpdateInfo = CalculateAiUpdatInfo(opponentCardAiPVP, isAiEliminate, eliminateSymbolNum + aiEliminateSymbolNum);
        ResetAiTimer(aiUpdateInfo);
        isAiEliminate = false;
        once_match_timer = 0;
    }

    /// <summary>
    /// Marks the player's elimination finished and counts it in totalEliminations before notifying
    /// listeners.
    /// </summary>
    public override void OnEliminateLastSymbolComplete()
    {
        cardStateController.currentState = CardStateController.CardStates.CLEAR_MATCHED_SYMBOLS_END;
        cardStateController.isScorePopUpComplete = true;
        totalEliminations++;
        OnEliminateSymbolsCompleteTrigger();
    }

    //  ..........AI消除好 .................
    public override void AiTryToEliminateSymbol(Symbol eliminateSymbol = null)
    {
        // Starts one AI move with input disabled. When no symbol is given, the first entry of
        // cardList[1]'s aiSymbolMatchedList that is IDLE or WRONGCLICKED and active is chosen. If
        // none qualifies, input and AI state are restored and the move ends. An accepted move
        // collects, charges the helper, records, scores and logs, and input is not enabled again
        // on that path.
        MonoSingleton<GlobleStateController>.instance.currentState = GlobleStateController.GameStates.DISABLE_INPUT;
        ((CardStateControllerAiPVP_2)cardStateController).ai_currentState = AiCardStates.AI_CLEAR_MATCHED_SYMBOLS_BEGIN;

        // 1. 如果没有传进来 消除的符号, 查询一下有无合理符号
        if (eliminateSymbol == null)
        {
            NormalCardAiPVP AiCardAiPVP = cardList[1].GetComponent<NormalCardAiPVP>();
            if (AiCardAiPVP.aiSymbolMatchedList.Count <= 0)
            {
                MonoSingleton<GlobleStateController>.instance.currentState = GlobleStateController.GameStates.ENABLE_INPUT;
                ((CardStateControllerAiPVP_2)cardStateController).ai_currentState = AiCardStates.IDLE;
                return;
            }

            for (int i = 0; i < AiCardAiPVP.aiSymbolMatchedList.Count; i++)
            {
                if (AiCardAiPVP.aiSymbolMatchedList[i].SymbolState == Symbol.ESymbolState.IDLE ||
                    AiCardAiPVP.aiSymbolMatchedList[i].SymbolState == Symbol.ESymbolState.WRONGCLICKED)
                {
                    if (AiCardAiPVP.aiSymbolMatchedList[i].isActiveAndEnabled)
                    {
                        eliminateSymbol = AiCardAiPVP.aiSymbolMatchedList[i];
                        break;
                    }
                }
            }
            if (eliminateSymbol == null)
            {
                MonoSingleton<GlobleStateController>.instance.currentState = GlobleStateController.GameStates.ENABLE_INPUT;
                ((CardStateControllerAiPVP_2)cardStateController).ai_currentState = AiCardStates.IDLE;
                return;
            }
        }
        // 2. 只有包含 eliminateSymbol, 才可以消除, isEliminate == true
        bool isContainEliminateSymbols = AiCollectEliminateSymbol(eliminateSymbol);
        if (!isContainEliminateSymbols)
        {
            // When collection fails and no AI elimination is already running, input and AI state
            // are restored; during a running one they are left unchanged.
            if (!isAiEliminate)
            {
                MonoSingleton<GlobleStateController>.instance.currentState = GlobleStateController.GameStates.ENABLE_INPUT;
                ((CardStateControllerAiPVP_2)cardStateController).ai_currentState = AiCardStates.IDLE;
            }
            return;
        }

        // Each accepted move with a real symbol ID adds AIactiveFacter to the helper charge, and
        // an ID of -1 adds nothing.
        if (eliminateSymbol.symbolID != -1)
        {
            AIhelperActiveMagnitude += AIactiveFacter;
        }
        // 3. 能消除符号
        aiLastEliminatedSymbolID = eliminateSymbol.symbolID;
        aiLastEliminatedSymbolNum = aiEliminateSymbolNum;
        aiRecoverSymbols.Clear();
        aiRecoverSymbolPos = eliminateSymbol.transform.position;
        // Player recovery entries whose symbol ID appears among the AI's collected symbols are
        // dropped from recoverSymbols.
        ReduceRecoverySymbols(recoverSymbols, aiEliminateSymbolList);
        DestroyHintVFX(); // 1--动效摧毁
        isAiEliminate = true;
        AiJudgeComboVFXLevel();
        // Scoring uses the AI's fury factor, golden finger, frozen flag and the controller's
        // score-loss flag as they stand at the moment of the move.
        BattleManager.Instance.scoreManager.AiCalculateScore(aiEliminateSymbolList, isAiFurying, 0, isAiGoldenFinger, aiFuryScoreFactor,isAiFrozenTime,BattleManager.Instance.aiController.IsScoreLose);
        AiCollectTrackerInfo(aiEliminateSymbolNum, isAiEliminate);
    }

    /// <summary>
    /// Removes from recoverSList each symbol whose ID matches the Symbol component of any
    /// GameObject in eliSymbolList.
    /// </summary>
    protected void ReduceRecoverSymbols(List<Symbol> recoverSList, List<GameObject> eliSymbolList)
    {
        for (int i = 0; i < recoverSList.Count; i++)
        {
            Symbol recover = recoverSList[i];
            foreach (GameObject eli in eliSymbolList)
            {
                if (eli.GetComponent<Symbol>().symbolID == recover.symbolID)
                {
                    recoverSList.Remove(recover);
                    // Stepping i back after a removal stops the next element from being skipped.
                    // Example: with [A, B, C] and B matched, B is removed at i = 1, i drops to 0,
                    // and the loop moves on to index 1, which now holds C.
                    i--;
                    break;
                }
            }
        }
    }
    /// <summary>
    /// Same filtering as ReduceRecoverSymbols, but here the eliminated list holds Symbol components
    /// directly.
    /// </summary>
    protected void ReduceRecoverySymbols(List<Symbol> recoverList, List<Symbol> eliSymbolList)
    {
        for (int i = 0; i < recoverList.Count; i++)
        {
            Symbol recover = recoverList[i];
            foreach (Symbol eli in eliSymbolList)
            {
                if (eli.symbolID == recover.symbolID)
                {
                    recoverList.Remove(recover);
                    i--;
                    break;
                }
            }
        }
    }

    // ★★★★ 收集能消除的符号
    protected bool AiCollectEliminateSymbol(Symbol eliminateSymbol)
    {
        // Rebuilds the AI queue for the chosen symbol. It collects from cardList[1] with the punch
        // option, then from the opponent card with the extra-symbol option, and in all-same-color
        // mode also from cardList[0], which raises ShouldRefillBothCards. Link-skill symbols are
        // added last, so aiEliminateSymbolNum includes them. The method returns true on every
        // path.
        aiEliminateSymbolList.Clear();
        NormalCardAiPVP AiCardAiPVP = cardList[1].GetComponent<NormalCardAiPVP>();
        AiCardAiPVP.AiCollectMatchSymbols(eliminateSymbol, aiEliminateSymbolList,
            shouldAiElimateSameColor, ShouldAiEliminateAllSameColor, false, ShouldAiPunch);

        NormalCardAiPVP opponentCardAiPVP = cardOpponent.GetComponent<NormalCardAiPVP>();
        opponentCardAiPVP.AiCollectMatchSymbols(eliminateSymbol, aiEliminateSymbolList,
            shouldAiElimateSameColor, ShouldAiEliminateAllSameColor, ShouldAiEliminateExtraSymbol);

        if (ShouldAiEliminateAllSameColor)
        {
            ShouldRefillBothCards = true;
            NormalCardAiPVP middleCardAiPVP = cardList[0].GetComponent<NormalCardAiPVP>();
            middleCardAiPVP.AiCollectMatchSymbols(eliminateSymbol, aiEliminateSymbolList,
                shouldAiElimateSameColor, ShouldAiEliminateAllSameColor, false, false);
        }
        AiLinkSkillEliminate(eliminateSymbol);
        aiEliminateSymbolNum = aiEliminateSymbolList.Count;
        return true;
    }
    // AI 执行消除 符号
    public override void AiEliminateSymbols()
    {
        // AI counterpart of EliminateSymbols with the fixed aiEliminateDelayTime, sharing
        // eliminateDelayTime and eliminateSymbolIndex with the player path. Each call past the
        // delay pops one symbol, animates it and updates the AI score for the current index.
        eliminateDelayTime += Time.deltaTime;
        if (eliminateDelayTime > aiEliminateDelayTime || ShouldAiEliminateAllSameColor)
        {
            if (aiEliminateSymbolList.Count > 0)
            {
                eliminateDelayTime = 0;
                Symbol thisSymbolScript = aiEliminateSymbolList[0];
                aiEliminateSymbolList.RemoveAt(0);
                // eliComplete is true only for the final symbol, which both ends the sequence and
                // resets the index. Example: three queued symbols get indices 0, 1 and 2, then the
                // index returns to 0.
                bool eliComplete = aiEliminateSymbolList.Count == 0 ? true : false;
                thisSymbolScript.AiEliminateSymbol(aiEliminateSymbolNum, true, eliminateSymbolIndex, eliComplete);
                BattleManager.Instance.scoreManager.AiScoreUpdate(eliminateSymbolIndex);
                eliminateSymbolIndex = eliComplete == true ? 0 : eliminateSymbolIndex + 1;
            }
        }
        MonoSingleton<DobbleInBattle>.instance.uidobbleInBattle.HideWaterScreen(true);
    }
    /// <summary>
    /// Marks the AI elimination finished and its score popup complete in the AI state controller.
    /// </summary>
    public override void AiOnEliminateLastSymbolComplete()
    {
        ((CardStateControllerAiPVP_2)cardStateController).ai_currentState = AiCardStates.AI_CLEAR_MATCHED_SYMBOLS_END;
        ((CardStateControllerAiPVP_2)cardStateController).ai_isScorePopUpComplete = true;
    }

    // ........ 这样处理 AI 的 card ...
    public override void AiMoveSymbolForOpponentCard()
    {

        // Refills the opponent card up to symbolMaxNum by moving symbols from cardList[1] into its
        // free slots, then sends cardList[1] away. Each pass rolls percentRefillForDuplication to
        // take the head of aiPreferMoveSymbolList; otherwise a random symbol is picked from
        // cardList[1].
        NormalCardAiPVP cardOpponentAiPVP = cardOpponent.GetComponent<NormalCardAiPVP>();
        NormalCardAiPVP middleCardAiPVP = cardList[1].GetComponent<NormalCardAiPVP>();

        // cardList[1] drops to the third sorting layers before its symbols fly to the opponent
        // card.
        middleCardAiPVP.SetupSortingOrder("ThirdCard", "ThirdSymbol", "ThirdVFX");
        List<GameObject> preferMoveSymbolList = middleCardAiPVP.aiPreferMoveSymbolList;
        GameObject moveSymbol = null;
        Symbol moveSymbolScript = null;
        bool isMovePreMatchSymbol = false;
        while (cardOpponentAiPVP.symbolList.Count < cardOpponentAiPVP.symbolMaxNum)
        {
            moveSymbol = null;
            moveSymbolScript = null;
            isMovePreMatchSymbol = SymbolFreshCalculator.IsMovePreSymbol(battleData.percentRefillForDuplication);
            if (preferMoveSymbolList.Count > 0 && isMovePreMatchSymbol)
            {
                moveSymbol = preferMoveSymbolList[0];
            }
            else
            {
                moveSymbol = middleCardAiPVP.GetRandomSymbolFromList(battleData.percentRefillForDuplication, preferMoveSymbolList);
            }
            // A move needs both a symbol and a free slot. The symbol leaves every cardList[1]
            // list, is reparented, gets the opponent index 3 and flies to the first free position,
            // which is then consumed.
            if (moveSymbol != null && cardOpponentAiPVP.eliminatePosList.Count > 0)
            {
                moveSymbolScript = moveSymbol.GetComponent<Symbol>();
                middleCardAiPVP.symbolMatchedList.Remove(moveSymbolScript);
                preferMoveSymbolList.Remove(moveSymbol);
                cardOpponentAiPVP.symbolList.Add(moveSymbol);
                middleCardAiPVP.symbolList.Remove(moveSymbol);
                moveSymbolScript.transform.SetParent(cardOpponentAiPVP.transform);
                moveSymbolScript.cardIndex = 3;
                moveSymbolScript.AiMoveBetweenCards(new Vector3(cardOpponentAiPVP.eliminatePosList[0].x, cardOpponentAiPVP.eliminatePosList[0].y, -1));
                cardOpponentAiPVP.eliminatePosList.RemoveAt(0);
            }
            else
            {
                // With no symbol or slot, the opponent card generates symbols from its position
                // list. The loop ends only when symbolList reaches symbolMaxNum, so this call has
                // to add symbols for the loop to finish.
                cardOpponentAiPVP.AiGenerateSymbolsByEliminatePosList();
            }
        }
        AiRemoveMiddleCard();
    }

    // 对手card移动完成后，进行的步骤
    protected void AiRemoveMiddleCard()
    {
        // Tweens cardList[1] and its shadow out, then requests a switching backup. The backup
        // replaces cardList[1] only after enableInputDuration, so the timer info below is still
        // built from the outgoing card.
        NormalCard _cardForUpdate = cardList[1].GetComponent<NormalCard>();
        LeanTween.move(cardList[1], new Vector2(0, outsideY), removeCardDuration).setEase(LeanTweenType.easeInBack);

        GameObject shadow = cardList[1].GetComponent<Card>().GetShadow();
        LeanTween.moveLocalY(shadow, shadowOffsetY, shadowOffsetDuration).setEase(LeanTweenType.linear);
        LeanTween.alpha(shadow, BattleConfigs.GetValue<float>("CardShadowEndAlpha"), shadowOffsetDuration).setEase(LeanTweenType.linear);
        AudioManager.Instance.PlaySFX("SFX_CardMove", 1f, false);

        GenerateBackupCard(2);

        NormalCardAiPVP opponentCardAiPVP = cardOpponent.GetComponent<NormalCardAiPVP>();
        AiUpdateInfo aiUpdateInfo = CalculateAiUpdatInfo(opponentCardAiPVP, isAiEliminate, eliminateSymbolNum + aiEliminateSymbolNum);
        ResetAiTimer(aiUpdateInfo);
        isAiEliminate = false;
        once_match_timer = 0;
    }

    protected IEnumerator DelaySetSymbolsNotAiEliminating()
    {
        yield return null;
    }
    /// <summary>
    /// Turns a player click into statistics for the AI. A wrong click counts in matchWrongTimes. A
    /// correct one counts the match and its once_match_timer in one of three buckets by the number
    /// of options the calculator reported: 0 or 1 goes to bucket 1, 2 to bucket 2, and 3 or more to
    /// bucket 3.
    /// </summary>
    protected override void CollectAiPVPInfo(bool canEliminate, int symbolID)
    {
        if (canEliminate)
        {
            List<SymbolMatchedAvator> matchedList = MonoSingleton<SymbolFreshCalculator>.instance.GetMatchedSymbolList();
            if (matchedList.Count <= 1)
            {
                aiCollectedInfo.matchedTimes1++;
                aiCollectedInfo.sumMatchingTime1 += once_match_timer;
            }
            else if (matchedList.Count > 1 && matchedList.Count <= 2)
            {
                aiCollectedInfo.matchedTimes2++;
                aiCollectedInfo.sumMatchingTime2 += once_match_timer;
            }
            else
            {
                aiCollectedInfo.matchedTimes3++;
                aiCollectedInfo.sumMatchingTime3 += once_match_timer;
            }
            aiCollectedInfo.matchedTimesTotal++;
            // 选择所消除符号
            if (matchedList.Count >= 2)
            {
                // With at least two options, comboChoiceTimes grows when the clicked ID belongs to
                // an option with the highest matchedNum, ties included. Example: matchedNum values
                // 2, 3 and 3 keep both 3s, so clicking either one counts.
                List<SymbolMatchedAvator> maxMatchedList = new List<SymbolMatchedAvator>();
                maxMatchedList.Add(matchedList[0]);
                for (int i = 1; i < matchedList.Count; i++)
                {
                    if (matchedList[i].matchedNum > maxMatchedList[0].matchedNum)
                    {
                        maxMatchedList.Clear();
                        maxMatchedList.Add(new SymbolMatchedAvator(matchedList[i]));
                    }
                    else if (matchedList[i].matchedNum == maxMatchedList[0].matchedNum)
                    {
                        maxMatchedList.Add(new SymbolMatchedAvator(matchedList[i]));
                    }
                }
                bool isContain = false;
                for (int i = 0; i < maxMatchedList.Count; i++)
                {
                    if (maxMatchedList[i].matchedSymbolID == symbolID)
                    {
                        isContain = true;
                    }
                }
                if (isContain)
                {
                    aiCollectedInfo.comboChoiceTimes++;
                }
                maxMatchedList.Clear();
            }
        }
        else
        {
            aiCollectedInfo.matchWrongTimes++;
        }
    }

    /// <summary>
    /// The AI controller builds its next move timer from this snapshot, so this is called after
    /// every layout change.
    /// </summary>
    protected void ResetAiTimer(AiUpdateInfo aiUpdateInfo)
    {
        BattleManager.Instance.aiController.GenerateTimerByCardsInfo(aiUpdateInfo);
    }

    /// <summary>
    /// Collects what the AI controller schedules from: the opponent and cardList[0] data, each
    /// measured against cardList[1], whether the AI made the last elimination, the combined
    /// eliminated count, and whether cardList[1] holds a trick symbol.
    /// </summary>
    protected AiUpdateInfo CalculateAiUpdatInfo(NormalCardAiPVP opponent, bool isAiEliminate, int lastEliminate)
    {
        AiUpdateInfo aiUpdateInfo = new AiUpdateInfo();
        EliminationInfo eliInfo = new EliminationInfo();
        NormalCardAiPVP bottomCardAiPVP = cardList[0].GetComponent<NormalCardAiPVP>();
        NormalCardAiPVP middleCardAiPVP = cardList[1].GetComponent<NormalCardAiPVP>();

        aiUpdateInfo.isAiEliminate = isAiEliminate;

        aiUpdateInfo.oppoCardData = opponent.CollectAiTimerInfo(middleCardAiPVP);

        aiUpdateInfo.playerCardData = bottomCardAiPVP.CollectPlayerTimerInfo(middleCardAiPVP);
        eliInfo.allEliminatedNum = lastEliminate;
        aiUpdateInfo.eliminationInfo = eliInfo;
        aiUpdateInfo.isContainTrickSymbol = middleCardAiPVP.isContainTrickSymbol;
        return aiUpdateInfo;
    }

    // 2-----设置没有消除的符号不被点击
    public void MarkRecoveringSymbols()
    {
        foreach (var s in aiRecoverSymbols)
        {
            s.SymbolState = Symbol.ESymbolState.ELIMINATING;
        }
    }
    /// <summary>
    /// Chooses the AI effect level by fixed priority: punch, all-same-color, eater, helper, Dobble
    /// power, gamble, then symbol count. Gamble leaves the level alone when it already matches the
    /// active direction. Without any skill, fewer than 4 symbols gives ONE and 4 or more gives TWO.
    /// </summary>
    protected virtual void AiJudgeComboVFXLevel()
    {
        if (ShouldAiPunch)
        {
            aiCurrentComboVFXLevel = ComboVFXLevel.RIFT;
        }
        else if (ShouldAiEliminateAllSameColor)
        {
            aiCurrentComboVFXLevel = ComboVFXLevel.FALL;
        }
        else if (isAiEater)
        {
            aiCurrentComboVFXLevel = ComboVFXLevel.NULL;
        }
        else if (isAiActiveHelper)
        {
            aiCurrentComboVFXLevel = ComboVFXLevel.FLOWER;
        }
        else if (isAiEliminationByDobblePower)
        {
            aiCurrentComboVFXLevel = ComboVFXLevel.DOBLE_NORMAL_POWER;
        }
        else if (isAiGamble)
        {
            if (isAiGambleAddition && aiCurrentComboVFXLevel != ComboVFXLevel.GAMBLE_ADDITION)
            {
                aiCurrentComboVFXLevel = ComboVFXLevel.GAMBLE_ADDITION;
            }
            else if (isAiGambleDecrease && aiCurrentComboVFXLevel != ComboVFXLevel.GAMBLE_DECREASE)
            {
                aiCurrentComboVFXLevel = ComboVFXLevel.GAMBLE_DECREASE;
            }
        }
        else if (aiEliminateSymbolNum < 4)
        {
            aiCurrentComboVFXLevel = ComboVFXLevel.ONE;
        }
        else if (aiEliminateSymbolNum < 7)
        {
            aiCurrentComboVFXLevel = ComboVFXLevel.TWO;
        }
        else
        {
            aiCurrentComboVFXLevel = ComboVFXLevel.TWO;
        }
    }

    /// <summary>
    /// A null buffParas does nothing. A buff with isAi set raises the player-side isFrozenTime, and
    /// one without it raises isAiFrozenTime.
    /// </summary>
    public override void EnterFrozenTime(DobbleSkillBuffParas buffParas)
    {
        if (buffParas != null)
        {
            if (buffParas.isAi)
            {
                isFrozenTime = true;
            }
            else
            {
                isAiFrozenTime = true;
            }
        }
    }
    /// <summary>
    /// Mirrors EnterFrozenTime, except that a null buffParas clears both flags.
    /// </summary>
    public override void QuitFrozenTime(DobbleSkillBuffParas buffParas)
    {
        if (buffParas != null)
        {
            if (buffParas.isAi)
            {
                isFrozenTime = false;
            }
            else
            {
                isAiFrozenTime = false;
            }
        }
        else
        {
            isFrozenTime = false;
            isAiFrozenTime = false;
        }
    }
    /// <summary>
    /// Unlike freeze, isAi selects the side that gets set. Only GAMBLE_ADDITION or GAMBLE_DECREASE
    /// keep gamble on with the matching direction; any other level is still stored but turns gamble
    /// off for that side. A null buffParas is ignored.
    /// </summary>
    public override void EnableSkillGamble(ComboVFXLevel vfxLevel, DobbleSkillBuffParas buffParas = null)
    {
        if (buffParas != null)
        {
            if (buffParas.isAi)
            {
                isAiGamble = true;
                aiCurrentComboVFXLevel = vfxLevel;
                if (aiCurrentComboVFXLevel == ComboVFXLevel.GAMBLE_ADDITION)
                {
                    isAiGambleAddition = true;
                    isAiGambleDecrease = false;
                }
                else if (aiCurrentComboVFXLevel == ComboVFXLevel.GAMBLE_DECREASE)
                {
                    isAiGambleAddition = false;
                    isAiGambleDecrease = true;
                }
                else
                {
                    isAiGamble = false;
                    isAiGambleAddition = false;
                    isAiGambleDecrease = false;
                }
            }
            else
            {
                isGamble = true;
                currentComboVFXLevel = vfxLevel;
                if (currentComboVFXLevel == ComboVFXLevel.GAMBLE_ADDITION)
                {
                    isGambleAddition = true;
                    isGambleDecrease = false;
                }
                else if (currentComboVFXLevel == ComboVFXLevel.GAMBLE_DECREASE)
                {
                    isGambleAddition = false;
                    isGambleDecrease = true;
                }
                else
                {
                    isGamble = false;
                    isGambleAddition = false;
                    isGambleDecrease = false;
                }
            }
        }

    }
    /// <summary>
    /// Clears the gamble flags of the side chosen by isAi; a null buffParas does nothing.
    /// </summary>
    public override void DisableSkillGamble(DobbleSkillBuffParas buffParas = null)
    {
        if (buffParas != null)
        {
            if (buffParas.isAi)
            {
                isAiGamble = false;
                isAiGambleAddition = false;
                isAiGambleDecrease = false;
            }
            else
            {
                isGamble = false;
                isGambleAddition = false;
                isGambleDecrease = false;
            }
        }
    }

    /// <summary>
    /// Read-only views of the last AI elimination, updated in AiTryToEliminateSymbol.
    /// </summary>
    public int AiLastEliminatedSymbolID
    {
        get { return aiLastEliminatedSymbolID; }
    }
    public int AiLastEliminatedSymbolNum
    {
        get { return aiLastEliminatedSymbolNum; }
    }

    public bool ShouldAiPunch
    {
        get { return this.shouldAiPunch; }
        set { this.shouldAiPunch = value; }
    }
    //AI
    public bool ShouldAiElimateSameColor
    {
        get { return this.shouldAiElimateSameColor; }
    }
    public bool ShouldAiEliminateAllSameColor
    {
        get { return this.shouldAiEliminateAllSameColor; }
        set { this.shouldAiEliminateAllSameColor = value; }
    }
    public bool ShouldAiEliminateExtraSymbol
    {
        get { return this.shouldAiEliminateExtraSymbol; }
        set { this.shouldAiEliminateExtraSymbol = value; }
    }

    /// <summary>
    /// Turns on AI same-color collection and stores the paint objects, which remain stored after
    /// DisableAiColorElimate.
    /// </summary>
    public void EnableAiColorElimate(List<GameObject> aiPaints)
    {
        this.shouldAiElimateSameColor = true;
        this.aiPaints = aiPaints;
    }
    public void DisableAiColorElimate()
    {
        this.shouldAiElimateSameColor = false;
    }
    public void EnableAiAllSameColor()
    {
        this.ShouldAiEliminateAllSameColor = true;
    }
    public void DisableAiAllSameColor()
    {
        this.ShouldAiEliminateAllSameColor = false;
    }
    public void EnableAiEliminateExtraSymbol()
    {
        this.ShouldAiEliminateExtraSymbol = true;
    }
    public void DisableAiEliminateExtraSymbol()
    {
        this.ShouldAiEliminateExtraSymbol = false;
    }
    public void EnableAiPunch()
    {
        this.ShouldAiPunch = true;
    }
    public void DisableAiPunch()
    {
        this.ShouldAiPunch = false;
    }

    /// <summary>
    /// Sets the Dobble-power visual on the side matching isAi, and turning it off falls back to
    /// level ONE. A null buffParas does nothing.
    /// </summary>
    public override void SetEliminationVFXByDobblePower(DobbleSkillBuffParas buffParas, bool flag = true)
    {
        if (buffParas != null)
        {
            if (!buffParas.isAi)
            {
                isEliminationByDobblePower = flag;
                currentComboVFXLevel = (flag) ? ComboVFXLevel.DOBLE_NORMAL_POWER : ComboVFXLevel.ONE;
            }
            else
            {
                isAiEliminationByDobblePower = flag;
                aiCurrentComboVFXLevel = (flag) ? ComboVFXLevel.DOBLE_NORMAL_POWER : ComboVFXLevel.ONE;
            }
        }
    }

    /// <summary>
    /// Like the Dobble-power setter, but it also raises the helper flag. For the AI,
    /// AiJudgeComboVFXLevel therefore picks FLOWER ahead of the Dobble-power level.
    /// </summary>
    public override void SetEliminationVFXByActiveHelperPower(DobbleSkillBuffParas buffParas, bool flag = true)
    {
        if (buffParas != null)
        {
            if (!buffParas.isAi)
            {
                isEliminationByDobblePower = flag;
                isActiveHelper = flag;
                currentComboVFXLevel = (flag) ? ComboVFXLevel.DOBLE_NORMAL_POWER : ComboVFXLevel.ONE;
            }
            else
            {
                isAiEliminationByDobblePower = flag;
                isAiActiveHelper = flag;
                aiCurrentComboVFXLevel = (flag) ? ComboVFXLevel.DOBLE_NORMAL_POWER : ComboVFXLevel.ONE;
            }
        }
    }
    /// <summary>
    /// Raises eater together with Dobble power. For the AI, AiJudgeComboVFXLevel then picks NULL,
    /// because eater is checked before helper and Dobble power.
    /// </summary>
    public override void SetEliminationVFXByEater(DobbleSkillBuffParas buffParas, bool flag = true)
    {
        if (buffParas != null)
        {
            if (!buffParas.isAi)
            {
                isEliminationByDobblePower = flag;
                isEater = flag;
                currentComboVFXLevel = (flag) ? ComboVFXLevel.EATER : ComboVFXLevel.ONE;
            }
            else
            {
                isAiEliminationByDobblePower = flag;
                isAiEater = flag;
                aiCurrentComboVFXLevel = (flag) ? ComboVFXLevel.EATER : ComboVFXLevel.ONE;
            }
        }
    }
    // AI 关联技能
    protected void AiLinkSkillEliminate(Symbol symbol)
    {
        // If any linked symbol shares an ID with a collected one, every linked symbol takes the
        // chosen symbol's ID and the opponent card is collected again. A link that fires empties
        // AiLinkSymbolList and forces the Dobble-power level. Example: linked IDs 3 and 9,
        // collected IDs that include 3, and chosen ID 7 turn both linked symbols into 7 before the
        // second pass.
        isAiLinkedEliminate = false;
        Symbol_AiPVP cachedSymbol = null;
        List<Symbol_AiPVP> linkSlist = new List<Symbol_AiPVP>(AiLinkSymbolList.Count);
        // Only entries carrying a Symbol_AiPVP component take part; entries without one are
        // skipped in both lists.
        for (int i = 0; i < AiLinkSymbolList.Count; i++)
        {
            cachedSymbol = AiLinkSymbolList[i].GetComponent<Symbol_AiPVP>();
            if (cachedSymbol != null)
            {
                linkSlist.Add(cachedSymbol);
            }
        }
        List<Symbol_AiPVP> eliSList = new List<Symbol_AiPVP>(aiEliminateSymbolList.Count);
        for (int i = 0; i < aiEliminateSymbolList.Count; i++)
        {
            cachedSymbol = aiEliminateSymbolList[i].GetComponent<Symbol_AiPVP>();
            if (cachedSymbol != null)
            {
                eliSList.Add(cachedSymbol);
            }
        }
        for (int i = 0; i < linkSlist.Count; i++)
        {
            for (int j = 0; j < eliSList.Count; j++)
            {
                if (linkSlist[i].symbolID == eliSList[j].symbolID)
                {
                    isAiLinkedEliminate = true;
                    break;
                }
            }
            if (isAiLinkedEliminate)
            {
                break;
            }
        }
        if (isAiLinkedEliminate)
        {
            NormalCardAiPVP opponentCardAiPVP = cardOpponent.GetComponent<NormalCardAiPVP>();
            for (int i = linkSlist.Count - 1; i >= 0; i--)
            {
                if (linkSlist[i] != null)
                {
                    linkSlist[i].symbolID = symbol.symbolID;
                }
            }
            opponentCardAiPVP.AiCollectMatchSymbols(symbol, aiEliminateSymbolList,
            shouldAiElimateSameColor, ShouldAiEliminateAllSameColor, false);
            AiLinkSymbolList.Clear();

            isAiEliminationByDobblePower = true;
            aiCurrentComboVFXLevel = ComboVFXLevel.DOBLE_NORMAL_POWER;
        }
        linkSlist.Clear();
        eliSList.Clear();
    }

    /// <summary>
    /// Divides a side's charge by 100 and truncates it to whole helper symbols. Example: three AI
    /// moves at the default factor 50 give charge 150, which yields 1.
    /// </summary>
    public override int ActiveHelperSymbolNum(bool isAi)
    {
        int sum;
        if (isAi)
        {
            sum = (int)(AIhelperActiveMagnitude / (float)100);
        }
        else
        {
            sum = (int)(helperActiveMagnitude / (float)100);
        }
        return sum;
    }
    public override int HelperActiveMag(bool isAi)
    {
        if (isAi)
        {
            return AIhelperActiveMagnitude;
        }
        return helperActiveMagnitude;
    }
    /// <summary>
    /// Returns the per-move charge factor of the chosen side, not the accumulated charge.
    /// </summary>
    public override int NinjaChargeFactor(bool isAi)
    {
        if (isAi)
        {
            return AIactiveFacter;
        }
        return activeFacter;
    }
    public override void SetActiveHelperFacter(int facter, bool isAi)
    {
        if (isAi)
        {
            AIactiveFacter = facter;
        }
        else
        {
            activeFacter = facter;
        }
    }

    /// <summary>
    /// Spends helper charge. If the whole-symbol count reaches max, the charge resets to 0;
    /// otherwise 100 per whole symbol is removed and the rest is kept. Example: charge 150 with max
    /// 2 gives count 1 and leaves 50, while max 1 resets it to 0.
    /// </summary>
    public override void ActiveHelper(bool isAI, int max)
    {
        if (isAI)
        {
            if (ActiveHelperSymbolNum(true) >= max)
            {
                AIhelperActiveMagnitude = 0;
            }
            else
            {
                AIhelperActiveMagnitude -= ActiveHelperSymbolNum(isAI) * 100;
            }
        }
        else
        {
            if (ActiveHelperSymbolNum(isAI) >= max)
            {
                helperActiveMagnitude = 0;
            }
            else
            {
                helperActiveMagnitude -= ActiveHelperSymbolNum(isAI) * 100;
            }
        }
    }
    // 进入狂欢模式
    public override void EnterFuryMode(float scoreFactor, DobbleSkillBuffParas BuffPara)
    {
        // Stores the fury factor and raises fury for the side picked by isAi; a null BuffPara
        // changes nothing.
        if (BuffPara != null)
        {
            if (BuffPara.isAi)
            {
                aiFuryScoreFactor = scoreFactor;
                isAiFurying = true;
            }
            else
            {
                furyScoreFactor = scoreFactor;
                isFurying = true;
            }
        }
    }

    // 退出狂欢模式
    public override void QuitFuryMode(float scoreFactor, DobbleSkillBuffParas BuffPara)
    {
        // Clears fury for that side but still stores the passed factor, so the factor after
        // quitting is whatever the caller supplies.
        if (BuffPara != null)
        {
            if (BuffPara.isAi)
            {
                aiFuryScoreFactor = scoreFactor;
                isAiFurying = false;
            }
            else
            {
                furyScoreFactor = scoreFactor;
                isFurying = false;
            }
        }
    }

    /// <summary>
    /// Greys only the opponent card, and does nothing when there is no opponent card.
    /// </summary>
    public override void SetAiCardGrey()
    {
        if (cardOpponent != null)
        {
            Card cardComponent = cardOpponent.GetComponent<Card>();
            cardComponent.SetCardGrey();
        }
    }

    public override void SetAiCardNormalColor()
    {
        if (cardOpponent != null)
        {
            Card cardComponent = cardOpponent.GetComponent<Card>();
            cardComponent.SetCardNormalColor();
        }
    }

    /// <summary>
    /// Adds an accepted AI elimination to the battle tracker. The symbol total grows by comboCount
    /// and the combo total by one, then the count is cast to ComboSymbol and the matching per-size
    /// counter is incremented. A count without a listed member adds only to the totals. Nothing is
    /// logged without a tracker, for a rejected move, or for a count of zero or less.
    /// </summary>
    public void AiCollectTrackerInfo(int comboCount, bool canEliminated)
    {
        if (BattleManager.Instance.trackCollectionInfo == null || !canEliminated || comboCount <= 0)
        {
            return;
        }
        BattleManager.Instance.trackCollectionInfo.aiSymbolsMatched += comboCount;
        BattleManager.Instance.trackCollectionInfo.aiCombosTotalCount++;
        switch ((ComboSymbol)comboCount)
        {
            case ComboSymbol.eliminate_02:
                BattleManager.Instance.trackCollectionInfo.aiCombosCount_02++;
                break;
            case ComboSymbol.eliminate_03:
                BattleManager.Instance.trackCollectionInfo.aiCombosCount_03++;
                break;
            case ComboSymbol.eliminate_04:
                BattleManager.Instance.trackCollectionInfo.aiCombosCount_04++;
                break;
            case ComboSymbol.eliminate_05:
                BattleManager.Instance.trackCollectionInfo.aiCombosCount_05++;
                break;
            case ComboSymbol.eliminate_06:
                BattleManager.Instance.trackCollectionInfo.aiCombosCount_06++;
                break;
            case ComboSymbol.eliminate_07:
                BattleManager.Instance.trackCollectionInfo.aiCombosCount_07++;
                break;
            case ComboSymbol.eliminate_08:
                BattleManager.Instance.trackCollectionInfo.aiCombosCount_08++;
                break;
            case ComboSymbol.eliminate_09:
                BattleManager.Instance.trackCollectionInfo.aiCombosCount_09++;
                break;
            case ComboSymbol.eliminate_10:
                BattleManager.Instance.trackCollectionInfo.aiCombosCount_10++;
                break;
            case ComboSymbol.eliminate_11:
                BattleManager.Instance.trackCollectionInfo.aiCombosCount_11++;
                break;
            case ComboSymbol.eliminate_12:
                BattleManager.Instance.trackCollectionInfo.aiCombosCount_12++;
                break;
            case ComboSymbol.eliminate_13:
                BattleManager.Instance.trackCollectionInfo.aiCombosCount_13++;
                break;
            case ComboSymbol.eliminate_14:
                BattleManager.Instance.trackCollectionInfo.aiCombosCount_14++;
                break;
            case ComboSymbol.eliminate_15:
                BattleManager.Instance.trackCollectionInfo.aiCombosCount_15++;
                break;
            case ComboSymbol.eliminate_16:
                BattleManager.Instance.trackCollectionInfo.aiCombosCount_16++;
                break;
            default:
                break;
        }
    }
}
