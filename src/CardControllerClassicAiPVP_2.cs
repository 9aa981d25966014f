/*
 * Builds and animates the classic-mode card stack for a match against the AI: cardList[0] sits at
 * the player's card position, cardList[1] is the shared public card, and cardOpponent holds the
 * AI's card. Each new card is seeded from another card's random pool and from that card's symbols
 * sorted by SortSymbolByDuplicatePercent, using matchNum. When the AI eliminates,
 * AiTryToEliminateSymbol shows the match effects, scores, and hands the public card to the
 * opponent slot while a fresh public card replaces it. OnMoveBottomToOpponentCompoleted then parks
 * the old opponent card as backupCard for reuse and re-enables input, so backupCard,
 * cardOpponentBackup and needDestroyClassicMatchVFXSymbolList carry state from the elimination to
 * that callback.
 */
using UnityEngine;
using System.Collections.Generic;

public class CardControllerClassicAiPVP_2 : CardControllerClassicAiPVP
{
    /// <summary>
    /// Creates the opening pair. Card 0 draws every symbol from its own fresh random pool; card 1
    /// first takes matchNum symbols using card 0's sorted symbol list, then fills the rest from
    /// card 0's pool. Each card is added to cardList at the end of its own iteration, which lets
    /// iteration 1 read cardList[0]; this relies on cardList starting empty.
    /// </summary>
    protected override void GenerateNormalClassicCard()
    {
        for (int i = 0; i < 2; ++i)
        {
            GameObject cardGO = Instantiate(cardPrefab) as GameObject;
            cardGO.name = "Card" + i;
            cardGO.transform.parent = cardContainer.transform;
            ClassicCardAiPVP card = cardGO.AddComponent<ClassicCardAiPVP>();
            card.InitCard(battleData, i);
            if (i == 0)
            {
                card.InitRandomPool();
                card.GenerateSymbolsFromPool(card.cardRandomPool);
            }
            else
            {
                ClassicCardAiPVP topCard = cardList[0].GetComponent<ClassicCardAiPVP>();
                // Card 0's pool is rebuilt here, and that same list is passed to both calls below,
                // so card 1's duplicates and its filler come from one pool.
                topCard.InitRandomPool();
                List<SymbolDuplicateAvator> sortedList = SymbolFreshCalculator.instance.SortSymbolByDuplicatePercent(topCard.symbolList);
                card.GenerateDuplicateSymbols(matchNum, sortedList, topCard.cardRandomPool);
                card.GenerateSymbolsFromPool(topCard.cardRandomPool);
            }
            if (i == 0)
            {
                card.transform.localPosition = battleData.battleUiData.myCard_LocPos;
                card.transform.localScale = battleData.battleUiData.myCard_LocScale;
                card.SetupSortingOrder("TopCard", "Symbol", "VFX");
            }
            else
            {
                card.transform.localPosition = battleData.battleUiData.publicCard_LocPos;
                card.transform.localScale = battleData.battleUiData.publicCard_LocScale;
                card.SetupSortingOrder("BottomCard", "UpperSymbol", "UpperVFX");
                // Read after card 1's symbols exist, so matchIndex holds the ID of the symbol card
                // 1 reports as matched.
                matchIndex = card.matchedSymbol.symbolID;
            }
            cardList.Add(cardGO);
        }
    }

    /// <summary>
    /// Reuses the parked backupCard GameObject when there is one, calling ResetCard on it, and
    /// otherwise instantiates a new card. The source card is cardList[0] when isRefresh is true and
    /// cardList[1] otherwise, so both entries must exist. isAddBomb is always true here.
    /// </summary>
    protected override void GenerateBackupCard(int cardIndex, bool isRefresh = false)
    {
        GameObject cardGO;
        ClassicCardAiPVP card;
        if (backupCard == null)
        {
            cardGO = Instantiate(cardPrefab) as GameObject;
            cardGO.name = "Card" + cardIndex;
            cardGO.transform.SetParent(cardContainer.transform);
            card = cardGO.AddComponent<ClassicCardAiPVP>();
            Debug.Log("===New card===");
        }
        else
        {
            cardGO = backupCard;
            backupCard.name = "Card" + cardIndex;
            backupCard.transform.SetParent(cardContainer.transform);
            card = backupCard.GetComponent<ClassicCardAiPVP>();
            card.ResetCard();
            Debug.Log("===Resuse card===");
        }

        card.InitCard(battleData, cardIndex);
        ClassicCardAiPVP topCard;
        bool isAddBomb = true;
        if (isRefresh)
        {
            topCard = cardList[0].GetComponent<ClassicCardAiPVP>();
        }
        else
        {
            topCard = cardList[1].GetComponent<ClassicCardAiPVP>();
        }
        ClassicCardAiPVP opponent = cardOpponent.GetComponent<ClassicCardAiPVP>();
        // The source card's pool is rebuilt with the opponent's symbol list passed in. The
        // resulting list object is then used for the duplicates, the AI symbol and the filler.
        topCard.InitRandomPool(opponent.symbolList);
        List<int> randomPool = topCard.cardRandomPool;
        List<SymbolDuplicateAvator> sortedList = SymbolFreshCalculator.instance.SortSymbolByDuplicatePercent(topCard.symbolList);

		// UpdateMathcedSymbol runs before opponent.symbolMatchedList is read on the next line, so
		// the list passed in is refreshed first.
		opponent.UpdateMathcedSymbol();

		card.GenerateDuplicateSymbols(matchNum, sortedList, randomPool, isAddBomb, opponent.symbolMatchedList);

        // One more symbol is added from the ID the opponent card picks. Only after that does
        // GenerateSymbolsFromPool fill the remaining slots.
        int symbolId = opponent.AiGetASymbolIdForOpponent();
        card.AiGenerateDuplicateSymbol(randomPool, symbolId);
        card.GenerateSymbolsFromPool(randomPool, isAddBomb);

        cardGO.transform.localPosition = battleData.battleUiData.publicCard_LocPos;
        cardGO.transform.localScale = battleData.battleUiData.publicCard_LocScale;
        // The new card is appended, so with two cards already in the list it becomes cardList[2].
        // Entries 0 and 1 are then put back at their fixed positions. cardList[1] gets the Third
        // sorting layers and the new card the Bottom ones, while both share the public card
        // position.
        cardList.Add(cardGO);

        cardList[0].transform.localPosition = battleData.battleUiData.myCard_LocPos;
        cardList[0].transform.localScale = battleData.battleUiData.myCard_LocScale;
        cardList[1].transform.localPosition = battleData.battleUiData.publicCard_LocPos;
        cardList[1].transform.localScale = battleData.battleUiData.publicCard_LocScale;
        cardList[1].GetComponent<Card>().SetupSortingOrder("ThirdCard", "ThirdSymbol", "ThirdVFX");
        cardGO.GetComponent<Card>().SetupSortingOrder("BottomCard", "UpperSymbol", "UpperVFX");
    }

    /// <summary>
    /// Reuses cardOpponent if it exists, otherwise instantiates one, then places it at the opponent
    /// position with card index 3. Its symbols are seeded from cardList[0] and cardList[1], so both
    /// must exist before this is called.
    /// </summary>
    protected override GameObject GenerateOpponentClassicCard()
    {
        GameObject cardGO = null;
        ClassicCardAiPVP card = null;
        if (cardOpponent != null)
        {
            cardGO = cardOpponent;
            card = cardGO.GetComponent<ClassicCardAiPVP>();
        }
        else
        {
            cardGO = Instantiate(cardPrefab) as GameObject;
            card = cardGO.AddComponent<ClassicCardAiPVP>();
        }
        cardGO.name = "CardOpponent";
        cardGO.transform.parent = cardContainer.transform;
        cardGO.transform.localPosition = battleData.battleUiData.oppoCard_LocPos;
        cardGO.transform.localScale = battleData.battleUiData.oppoCard_LocScale;
        card.InitCard(battleData, 3);

        ClassicCardAiPVP topCard = cardList[0].GetComponent<ClassicCardAiPVP>();
        ClassicCardAiPVP bottomCard = cardList[1].GetComponent<ClassicCardAiPVP>();

        GenerateOpponentRealSymbols(card, topCard, bottomCard);
        card.SetupSortingOrder("TopCard", "Symbol", "VFX");
        return cardGO;
    }

    /// <summary>
    /// Runs the same seeding sequence as the other generators: bottomCard's symbols go into the top
    /// card's pool, and bottomCard's matched list and chosen symbol are used for the duplicates.
    /// The extra trailing true is passed only here. Afterwards, AI timing is recomputed from the
    /// finished card and passed to ResetAiTimer, and isAiEliminate is cleared.
    /// </summary>
    protected override void GenerateOpponentRealSymbols(ClassicCardAiPVP currentCard, ClassicCardAiPVP topCard, ClassicCardAiPVP bottomCard)
    {
        topCard.InitRandomPool(bottomCard.symbolList);
        List<int> topRandomPool = topCard.cardRandomPool;
        List<SymbolDuplicateAvator> sortedList = SymbolFreshCalculator.instance.SortSymbolByDuplicatePercent(topCard.symbolList);
        currentCard.GenerateDuplicateSymbols(matchNum, sortedList, topRandomPool, true, bottomCard.symbolMatchedList, true);

        int symbolId = bottomCard.AiGetASymbolIdForOpponent();
        currentCard.AiGenerateDuplicateSymbol(topRandomPool, symbolId);
        currentCard.GenerateSymbolsFromPool(topRandomPool);

        AiUpdateInfo aiUpdateInfo = CalculateAiUpdatInfo(currentCard, true);

        ResetAiTimer(aiUpdateInfo);
        isAiEliminate = false;
    }

    /// <summary>
    /// Animates cardList[1] onto the player's card position in two halves of moveCardDuration. It
    /// first grows to hoverCardScale at a point hoverOffsetY left of and above the target, then
    /// settles to myCard_LocScale and myCard_LocPos. OnMoveMiddleCardToTopComplete runs when the
    /// second half ends, and the shadow follows a matching path.
    /// </summary>
    protected override void MoveMiddleCardToTop()
    {
        float hoverCardScale = BattleConfigs.GetValue<float>("CardHoverScale");
        float shadowEndAlpha = BattleConfigs.GetValue<float>("CardShadowEndAlpha");
        float apexCardScale = BattleConfigs.GetValue<float>("CardApexScale");

        GameObject shadow = cardList[1].GetComponent<Card>().GetShadow();

        // The shadow's target scale is divided by hoverCardScale, so doubling hoverCardScale
        // halves both the x and the y target.
        LeanTween.scale(shadow, new Vector3(1.4765f * (0.9608938f / hoverCardScale), 1.4765f * (0.9209251f / hoverCardScale), 1), moveCardDuration * 0.5f).setEase(LeanTweenType.easeOutCirc);
        LeanTween.moveLocalY(shadow, -hoverOffsetY, moveCardDuration * 0.5f).setEase(LeanTweenType.easeOutSine);
        LeanTween.moveLocalX(shadow, hoverOffsetY, moveCardDuration * 0.5f).setEase(LeanTweenType.easeOutSine);
        // Shadow alpha first goes to the midpoint of shadowEndAlpha and 0.7058824; for
        // shadowEndAlpha 0.3 that is about 0.503. It then goes to shadowEndAlpha over one quarter
        // of the duration and back to 0.7058824 over the last quarter.
        LeanTween.alpha(shadow, (shadowEndAlpha + 0.7058824f) / 2f, moveCardDuration * 0.5f).setOnComplete(() =>
            {
                LeanTween.scale(shadow, battleData.battleUiData.myCard_LocScale, moveCardDuration * 0.5f).setEase(LeanTweenType.easeOutExpo);
                // The shadow's move waits a quarter of the duration and then lasts a quarter, so
                // it ends together with the card's second half. Its local position is then reset
                // to (0, 0, 0.5).
                LeanTween.move(shadow, new Vector2(battleData.battleUiData.myCard_LocPos.x, battleData.battleUiData.myCard_LocPos.y),
                    moveCardDuration * 0.25f).setDelay(moveCardDuration * 0.25f).setEase(LeanTweenType.easeOutExpo)
                    .setOnComplete(() =>
                        {
                            shadow.transform.localPosition = new Vector3(0, 0, 0.5f);
                        });
                LeanTween.alpha(shadow, shadowEndAlpha, moveCardDuration * 0.25f).setEase(LeanTweenType.linear).setOnComplete(() =>
                    {
                        LeanTween.alpha(shadow, 0.7058824f, moveCardDuration * 0.25f).setEase(LeanTweenType.linear);
                    });
            });
        LeanTween.scale(cardList[1], new Vector3(hoverCardScale, hoverCardScale, 1), moveCardDuration * 0.5f).setEase(LeanTweenType.easeOutSine);
        LeanTween.move(cardList[1], new Vector2(battleData.battleUiData.myCard_LocPos.x - hoverOffsetY, battleData.battleUiData.myCard_LocPos.y + hoverOffsetY),
            moveCardDuration * 0.5f).setEase(LeanTweenType.easeOutSine)
            .setOnComplete(() =>
                {
                    // The sound plays at the turn between the hover half and the settling half.
                    AudioManager.Instance.PlaySFX("SFX_CardMove");
                    LeanTween.scale(cardList[1], battleData.battleUiData.myCard_LocScale, moveCardDuration * 0.5f).setEase(LeanTweenType.easeOutExpo);
                    LeanTween.move(cardList[1], new Vector2(battleData.battleUiData.myCard_LocPos.x, battleData.battleUiData.myCard_LocPos.y),
                        moveCardDuration * 0.5f).setOnComplete(OnMoveMiddleCardToTopComplete)
                        .setEase(LeanTweenType.easeOutExpo);
                });
    }

    /// <summary>
    /// Starts an AI elimination. It marks the AI state as beginning, blocks global input until
    /// OnMoveBottomToOpponentCompoleted re-enables it, shows the match effects, scores, and starts
    /// moving the public card to the opponent slot. cardStateController must be a
    /// CardStateControllerAiPVP_2; otherwise the as-cast yields null and the assignment throws.
    /// </summary>
    public override void AiTryToEliminateSymbol()
    {
		(cardStateController as CardStateControllerAiPVP_2).ai_currentState = AiCardStates.AI_CLASSIC_MATCHED_SYMBOLS_BEGIN;
		GlobleStateController.instance.currentState = GlobleStateController.GameStates.DISABLE_INPUT;

		DestroyHintVFX();

		// OnMoveBottomToOpponentCompoleted passes this flag to CalculateAiUpdatInfo when it
		// recomputes AI timing.
		isAiEliminate = true;

		CollectAiEliminateSymbol();
		BattleManager.Instance.scoreManager.AiClassicCalculateScore();

		AiMoveBottomCardToOpponent();
	}

    /// <summary>
    /// Shows the match effect on the aiMatchedSymbol of both the AI card and the public card, and
    /// queues both so their effects are destroyed once the card has landed. It reads cardList[1],
    /// so it has to run before AiMoveBottomCardToOpponent takes that card out of the list.
    /// </summary>
    protected override void CollectAiEliminateSymbol()
    {
        ClassicCardAiPVP aiCard = cardOpponent.GetComponent<ClassicCardAiPVP>();
        aiCard.aiMatchedSymbol.AiShowClassicMatchVFX();
        needDestroyClassicMatchVFXSymbolList.Add(aiCard.aiMatchedSymbol);

        ClassicCardAiPVP middleCard = cardList[1].GetComponent<ClassicCardAiPVP>();
        middleCard.aiMatchedSymbol.AiShowClassicMatchVFX();
        needDestroyClassicMatchVFXSymbolList.Add(middleCard.aiMatchedSymbol);
		AudioManager.Instance.PlaySFX("SFX_Eliminate");
    }

    /// <summary>
    /// Hands the public card to the AI. The current opponent card is kept in cardOpponentBackup,
    /// cardList[1] becomes cardOpponent, and AiGenerateBottomCard refills the public slot from
    /// cardList[0] and the new opponent card. The card and its shadow then animate to the opponent
    /// position in two halves of moveCardDuration, ending in OnMoveBottomToOpponentCompoleted.
    /// </summary>
    protected virtual void AiMoveBottomCardToOpponent()
    {
		(cardStateController as CardStateControllerAiPVP_2).ai_currentState = AiCardStates.AI_CLASSIC_MATCHED_SYMBOLS_DURATION;
		SetTopSymbolsAiEliminating(true);
        cardOpponentBackup = cardOpponent;

        cardOpponent = cardList[1];
        // With a two-card list, only cardList[0] remains after this, so the Add in
        // AiGenerateBottomCard lands at index 1.
        cardList.RemoveAt(1);
        cardOpponent.name = "CardOpponent";
        cardOpponent.GetComponent<ClassicCardAiPVP>().SetupSortingOrder("ThirdCard", "ThirdSymbol", "ThirdVFX");
        AiGenerateBottomCard(1, cardList[0].GetComponent<ClassicCardAiPVP>(), cardOpponent.GetComponent<ClassicCardAiPVP>());

        float hoverCardScale = BattleConfigs.GetValue<float>("CardHoverScale");
        float shadowEndAlpha = BattleConfigs.GetValue<float>("CardShadowEndAlpha");
        float apexCardScale = BattleConfigs.GetValue<float>("CardApexScale");

        GameObject shadow = cardOpponent.GetComponent<Card>().GetShadow();

        LeanTween.scale(shadow, new Vector3(1.4765f * (0.9608938f / hoverCardScale), 1.4765f * (0.9209251f / hoverCardScale), 1), moveCardDuration * 0.5f).setEase(LeanTweenType.easeOutCirc);
        LeanTween.moveLocalY(shadow, -hoverOffsetY, moveCardDuration * 0.5f).setEase(LeanTweenType.easeOutSine);
        // Unlike MoveMiddleCardToTop, the shadow here shifts by -hoverOffsetY on both axes.
        LeanTween.moveLocalX(shadow, -hoverOffsetY, moveCardDuration * 0.5f).setEase(LeanTweenType.easeOutSine);
        LeanTween.alpha(shadow, (shadowEndAlpha + 0.7058824f) / 2f, moveCardDuration * 0.5f).setOnComplete(() =>
            {
                LeanTween.scale(shadow, battleData.battleUiData.oppoCard_LocScale, moveCardDuration * 0.5f).setEase(LeanTweenType.easeOutExpo);
                LeanTween.move(shadow, new Vector2(battleData.battleUiData.oppoCard_LocPos.x, battleData.battleUiData.oppoCard_LocPos.y),
                    moveCardDuration * 0.25f).setDelay(moveCardDuration * 0.25f).setEase(LeanTweenType.easeOutExpo)
                    .setOnComplete(() =>
                        {
                            shadow.transform.localPosition = new Vector3(0, 0, 0.5f);
                        });
                LeanTween.alpha(shadow, shadowEndAlpha, moveCardDuration * 0.25f).setEase(LeanTweenType.linear).setOnComplete(() =>
                    {
                        LeanTween.alpha(shadow, 0.7058824f, moveCardDuration * 0.25f).setEase(LeanTweenType.linear);
                    });
            });

        // The hover scale adds 0.05 to every axis of oppoCard_LocScale; for (0.8, 0.8, 1) it is
        // (0.85, 0.85, 1.05).
        Vector3 hoverScale = new Vector3(battleData.battleUiData.oppoCard_LocScale.x + 0.05f, battleData.battleUiData.oppoCard_LocScale.y + 0.05f, battleData.battleUiData.oppoCard_LocScale.z + 0.05f);
        LeanTween.scale(cardOpponent, hoverScale, moveCardDuration * 0.5f).setEase(LeanTweenType.easeOutSine);
        // The hover point is half of hoverOffsetY to the right of and above the opponent position.
        LeanTween.move(cardOpponent, new Vector2(battleData.battleUiData.oppoCard_LocPos.x + hoverOffsetY * 0.5f, battleData.battleUiData.oppoCard_LocPos.y + hoverOffsetY * 0.5f),
            moveCardDuration * 0.5f).setEase(LeanTweenType.easeOutSine)
            .setOnComplete(() =>
                {
                    AudioManager.Instance.PlaySFX("SFX_CardMove");
                    LeanTween.scale(cardOpponent, battleData.battleUiData.oppoCard_LocScale, moveCardDuration * 0.5f).setEase(LeanTweenType.easeOutExpo);
                    LeanTween.move(cardOpponent, new Vector2(battleData.battleUiData.oppoCard_LocPos.x, battleData.battleUiData.oppoCard_LocPos.y),
                        moveCardDuration * 0.5f).setOnComplete(OnMoveBottomToOpponentCompoleted)
                        .setEase(LeanTweenType.easeOutExpo);
                });
    }

    /// <summary>
    /// Finishes the AI elimination once the card lands. It destroys the queued effects and parks
    /// the replaced opponent card as backupCard at (0, -14, 0) with unit scale, where the next
    /// AiGenerateBottomCard or GenerateBackupCard picks it up. It also gives the new opponent card
    /// index 3 and top sorting, recomputes AI timing, and returns the AI state to END and global
    /// input to ENABLE_INPUT. cardOpponentBackup must have been set by AiMoveBottomCardToOpponent,
    /// because backupCard is dereferenced right after the swap.
    /// </summary>
    protected virtual void OnMoveBottomToOpponentCompoleted()
    {
        SetTopSymbolsAiEliminating(false);
        for (int i = 0; i < needDestroyClassicMatchVFXSymbolList.Count; ++i)
        {
            needDestroyClassicMatchVFXSymbolList[i].AiDestroyClassicMatchVFX();
        }
        // Cleared so the next elimination destroys only the symbols it queues itself.
        needDestroyClassicMatchVFXSymbolList.Clear();
        backupCard = cardOpponentBackup;
        cardOpponentBackup = null;
        backupCard.name = "CardBackup";
        backupCard.transform.localPosition = new Vector3(0, -14, 0);
        backupCard.transform.localScale = Vector3.one;
        ClassicCardAiPVP card = cardOpponent.GetComponent<ClassicCardAiPVP>();
        card.SetupSortingOrder("TopCard", "Symbol", "VFX");
        ResetOpponentCardIndex(3);

        // cardList[1] is the card AiGenerateBottomCard just created, so matchIndex follows the new
        // public card.
        ClassicCardAiPVP topCard = cardList[1].GetComponent<ClassicCardAiPVP>();
        matchIndex = topCard.matchedSymbol.symbolID;

        AiUpdateInfo aiUpdateInfo = CalculateAiUpdatInfo(card, isAiEliminate);

        ResetAiTimer(aiUpdateInfo);
        isAiEliminate = false;
        once_match_timer = 0;

		(cardStateController as CardStateControllerAiPVP_2).ai_currentState = AiCardStates.AI_CLASSIC_MATCHED_SYMBOLS_END;
		GlobleStateController.instance.currentState = GlobleStateController.GameStates.ENABLE_INPUT;
	}

    /// <summary>
    /// Builds the replacement public card from the parked backupCard or a new instance. It is
    /// seeded from topClassicCard's pool, rebuilt with the opponent's symbols, plus the opponent's
    /// matched list and the opponent's chosen symbol. Unlike GenerateBackupCard, it does not call
    /// UpdateMathcedSymbol first and gives no card the Third sorting layers.
    /// </summary>
    protected virtual void AiGenerateBottomCard(int cardIndex, ClassicCardAiPVP topClassicCard, ClassicCardAiPVP oponentClassicCard)
    {
        GameObject cardGO;
        ClassicCardAiPVP card;
        if (backupCard == null)
        {
            cardGO = Instantiate(cardPrefab) as GameObject;
            cardGO.name = "Card" + cardIndex;
            cardGO.transform.SetParent(cardContainer.transform);
            card = cardGO.AddComponent<ClassicCardAiPVP>();
        }
        else
        {
            cardGO = backupCard;
            backupCard.name = "Card" + cardIndex;
            backupCard.transform.SetParent(cardContainer.transform);
            card = backupCard.GetComponent<ClassicCardAiPVP>();
            card.ResetCard();
        }
        card.InitCard(battleData, cardIndex);

        topClassicCard.InitRandomPool(oponentClassicCard.symbolList);
        List<int> randomPool = topClassicCard.cardRandomPool;
        List<SymbolDuplicateAvator> sortedList = SymbolFreshCalculator.instance.SortSymbolByDuplicatePercent(topClassicCard.symbolList);
        card.GenerateDuplicateSymbols(matchNum, sortedList, randomPool, true, oponentClassicCard.symbolMatchedList);
        int symbolId = oponentClassicCard.AiGetASymbolIdForOpponent();
        card.AiGenerateDuplicateSymbol(randomPool, symbolId);
        card.GenerateSymbolsFromPool(randomPool);

        cardGO.transform.localPosition = battleData.battleUiData.publicCard_LocPos;
        cardGO.transform.localScale = battleData.battleUiData.publicCard_LocScale;
        cardList.Add(cardGO);

        // When the list held one card before the Add, cardList[1] is the new card itself, so these
        // lines only reapply the public position to it.
        cardList[0].transform.localPosition = battleData.battleUiData.myCard_LocPos;
        cardList[0].transform.localScale = battleData.battleUiData.myCard_LocScale;
        cardList[1].transform.localPosition = battleData.battleUiData.publicCard_LocPos;
        cardList[1].transform.localScale = battleData.battleUiData.publicCard_LocScale;
        cardGO.GetComponent<Card>().SetupSortingOrder("BottomCard", "UpperSymbol", "UpperVFX");
    }

    /// <summary>
    /// Writes the index onto the opponent card and onto every Symbol on it, since each Symbol
    /// carries its own cardIndex field. It then restarts timing by setting isBeginTiming and
    /// zeroing totalTime.
    /// </summary>
    protected virtual void ResetOpponentCardIndex(int cardIndex)
    {
        ClassicCardAiPVP clssicCard = cardOpponent.GetComponent<ClassicCardAiPVP>();
        clssicCard.cardIndex = cardIndex;
        foreach (GameObject symbol in clssicCard.symbolList)
        {
            Symbol s = symbol.GetComponent<Symbol>();
            s.cardIndex = cardIndex;
        }
        isBeginTiming = true;
        totalTime = 0;
    }
}
