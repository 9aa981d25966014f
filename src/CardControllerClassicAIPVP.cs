/*
 * Runs the classic two-card matching mode against an AI opponent: a top and a bottom card sit in
 * cardList, and a small third card (cardOpponent) represents the AI's card. Every generated card
 * is built to share matchNum symbols with its neighbour and one extra symbol picked for the other
 * side. A player match builds a backup card and slides the bottom card up. An AI match instead
 * swaps the opponent card into the top slot and rebuilds the old top card as the next opponent
 * card. After each move the AI timer is re-armed from both cards, and per-match timing and
 * wrong-tap counts are added to the shared AiCollectedInfo.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using com.adjust.sdk;

public class CardControllerClassicAiPVP : CardControllerClassic {

    /// <summary>
    /// Cleared on every reset.
    /// </summary>
    protected int aiEliminateSymbolNum;
    /// <summary>
    /// The AI's card. After an AI match it points at the former top card, which is then rebuilt in
    /// place.
    /// </summary>
    protected GameObject cardOpponent = null;
    /// <summary>
    /// Placed once at the opponent position and scale, but never given a card component here.
    /// </summary>
    protected GameObject cardOpponentBackup = null;
    protected readonly Vector2 oppoCardPos = new Vector2(3.52f, 5.75f);
    protected readonly Vector3 oppoCardScale = new Vector3(0.45f, 0.45f, 1);
    protected readonly Vector3 oppoTempCardPos = new Vector3(0f, 22f, -1f);
    /// <summary>
    /// Not readonly because CardControllerClassicAiPVP_1 swaps this with bottomCardPos on reset.
    /// </summary>
    protected Vector3 topCardPos = (Vector3)new Vector2(-1.35f, 2.58f);
    protected Vector3 bottomCardPos = (Vector3)new Vector2(0.75f, -5.15f);

    /// <summary>
    /// Replaced in ResetCardControllerClassic by the AI controller's instance, so the statistics
    /// written here land in the object the AI controller holds.
    /// </summary>
    protected AiCollectedInfo aiCollectedInfo = new AiCollectedInfo();

    public CardControllerClassicAiPVP()
    {

    }

    /// <summary>
    /// Accumulates how long the player has spent on the current match. It only counts while the
    /// game is running, the cards are idle, input is enabled and the start countdown is not
    /// playing. The value is zeroed after each card move completes.
    /// </summary>
    protected override void Update()
    {
        base.Update();
        if (BattleManager.Instance.gameState == BattleManager.EGameState.INGAME && cardStateController.IsIdle &&
            MonoSingleton<GlobleStateController>.instance.currentState == GlobleStateController.GameStates.ENABLE_INPUT &&
            !BattleManager.Instance.currentGameModeEntity.battleStartCountdown.isPlaying)
        {
            once_match_timer += Time.deltaTime;
        }
    }

    /// <summary>
    /// Restores a clean board: it stops coroutines, empties the card list, rebinds shared
    /// references from BattleManager and destroys every card object under the container.
    /// </summary>
    protected override void ResetCardControllerClassic()
    {
        this.StopAllCoroutines();
        cardList.Clear();
        cardContainer = BattleManager.Instance.cardContainer;
        symbolPool = BattleManager.Instance.symbolPool;
        cardStateController = BattleManager.Instance.cardStateController;
        isBeginTiming = false;
        totalTime = 0;
        BattleConfigs.TryGetValue("HintTime", out thinkingTime);
        needDestroyHintVFXSymbolList.Clear();

        // Unity defers Destroy until the end of the frame, so childCount and GetChild stay valid
        // throughout this loop.
        for (int i = 0; i < cardContainer.transform.childCount; ++i)
        {
            UnityEngine.Object.Destroy(cardContainer.transform.GetChild(i).gameObject);
        }
        cardOpponent = null;
        cardOpponentBackup = null;
        aiEliminateSymbolNum = 0;

        // Rebinds to the AI controller's shared statistics object instead of keeping the field
        // initializer's instance.
        aiCollectedInfo = BattleManager.Instance.aiController.aiCollectedInfo;

        cardStateController.currentState = CardStateController.CardStates.IDLE;
        cardStateController.StopAllCoroutines();
    }

    /// <summary>
    /// Resets the board and loads the symbol sprite theme. Input stays disabled while the cards are
    /// built one frame later.
    /// </summary>
    public override void InitCardControllerClassic()
    {
        ResetCardControllerClassic();
        battleData = BattleManager.Instance.battleData;

        BattleManager.Instance.symbolSpriteSet = MonoSingleton<ResourceManager>.instance.GetAsset<SpriteSet>(battleData.symbolTheme, true, true);
        MonoSingleton<GlobleStateController>.instance.currentState = GlobleStateController.GameStates.DISABLE_INPUT;
        StartCoroutine(CoroutineInitCardControllerClassic());
    }

    /// <summary>
    /// Waits for the end of the frame, after the children destroyed in the reset, before building
    /// cards. The opponent card is built last because it reads both entries of cardList.
    /// </summary>
    protected IEnumerator CoroutineInitCardControllerClassic()
    {
        yield return new WaitForEndOfFrame();
        GenerateNormalClassicCard();
        cardOpponent = GenerateOpponentClassicCard();
    }

    /// <summary>
    /// Builds the two starting cards. Card 0 draws all its symbols from its own random pool. Card 1
    /// takes matchNum duplicates from card 0's symbols, ordered by SortSymbolByDuplicatePercent,
    /// then fills the rest from card 0's pool.
    /// </summary>
    protected override void GenerateNormalClassicCard()
    {
        for (int index = 0; index < 2; ++index)
        {
            GameObject cardGB = Instantiate(cardPrefab) as GameObject;
            cardGB.name = "Card" + index;
            cardGB.transform.parent = cardContainer.transform;
            ClassicCardAiPVP classicCard = cardGB.AddComponent<ClassicCardAiPVP>();
            classicCard.InitCard(battleData, index);

            if (index == 0)
            {
                classicCard.InitRandomPool();
                classicCard.GenerateSymbolsFromPool(classicCard.cardRandomPool);
            }
            else
            {
                ClassicCardAiPVP preCard = cardList[0].GetComponent<ClassicCardAiPVP>();
                preCard.InitRandomPool();
                List<SymbolDuplicateAvator> sortedDuplicatListPre = MonoSingleton<SymbolFreshCalculator>.instance.SortSymbolByDuplicatePercent(preCard.symbolList);
                classicCard.GenerateDuplicateSymbols(matchNum, sortedDuplicatListPre, preCard.cardRandomPool, true);
                classicCard.GenerateSymbolsFromPool(preCard.cardRandomPool);
            }

            if (index == 0)
            {
                cardGB.transform.localPosition = topCardPos;
                classicCard.SetupSortingOrder("TopCard", "Symbol", "VFX");
            }
            else
            {
                cardGB.transform.localPosition = bottomCardPos;
                classicCard.SetupSortingOrder("BottomCard", "UpperSymbol", "UpperVFX");
                // Records the bottom card's matched symbol id as the current answer.
                matchIndex = classicCard.matchedSymbol.symbolID;
            }

            cardList.Add(cardGB);
        }
    }

    /// <summary>
    /// Builds the card that becomes the new bottom card after a player match, reusing backupCard
    /// when one exists. It shares matchNum symbols with the reference card, which is cardList[1]
    /// normally and cardList[0] when isRefresh is set. It also receives the symbol id the opponent
    /// card picks, so it has a symbol in common with the AI's card as well.
    /// </summary>
    protected override void GenerateBackupCard(int cardIndex, bool isRefresh = false)
    {
        GameObject cardGb;
        ClassicCardAiPVP card;
        if (backupCard == null)
        {
            cardGb = Instantiate(cardPrefab) as GameObject;
            cardGb.name = "Card" + cardIndex;
            cardGb.transform.SetParent(cardContainer.transform);
            card = cardGb.AddComponent<ClassicCardAiPVP>();
        }
        else
        {
            cardGb = backupCard;
            backupCard.name = "Card" + cardIndex;
            backupCard.transform.SetParent(cardContainer.transform);
            card = backupCard.GetComponent<ClassicCardAiPVP>();
            // A reused object must be reset before InitCard gives it a new index and symbols.
            card.ResetCard();
        }
        card.InitCard(battleData, cardIndex);

        ClassicCardAiPVP bottomCardComponent;
        bool needSameSymbol = true;
        if (isRefresh)
        {
            bottomCardComponent = cardList[0].GetComponent<ClassicCardAiPVP>();
        }
        else
        {
            bottomCardComponent = cardList[1].GetComponent<ClassicCardAiPVP>();
        }

        ClassicCardAiPVP oppoCardComponent = cardOpponent.GetComponent<ClassicCardAiPVP>();
        // The reference card's pool is built with the opponent card's symbol list passed in, and
        // that pool supplies the new card's filler symbols.
        bottomCardComponent.InitRandomPool(oppoCardComponent.symbolList);
        List<int> randomPool = bottomCardComponent.cardRandomPool;

        List<SymbolDuplicateAvator> sortedDuplicatListPre = MonoSingleton<SymbolFreshCalculator>.instance.SortSymbolByDuplicatePercent(bottomCardComponent.symbolList);
        card.GenerateDuplicateSymbols(matchNum, sortedDuplicatListPre, randomPool, needSameSymbol, oppoCardComponent.symbolMatchedList);
        // Refreshed matched-symbol data is needed before the opponent card chooses the id to share
        // with the new card.
        oppoCardComponent.UpdateMathcedSymbol();
        int symbolIDForOppo = oppoCardComponent.AiGetASymbolIdForOpponent();
        card.AiGenerateDuplicateSymbol(randomPool, symbolIDForOppo);

        card.GenerateSymbolsFromPool(randomPool, needSameSymbol);
        cardGb.transform.localPosition = bottomCardPos;
        // cardList now holds three cards. The old bottom card (index 1) is put on the third
        // sorting layer so the new card, on the bottom layer, is drawn over it while it slides up.
        cardList.Add(cardGb);
        cardList[0].transform.localPosition = topCardPos;
        cardList[1].transform.localPosition = bottomCardPos;
        cardList[1].GetComponent<Card>().SetupSortingOrder("ThirdCard", "ThirdSymbol", "ThirdVFX");
        cardGb.GetComponent<Card>().SetupSortingOrder("BottomCard", "UpperSymbol", "UpperVFX");
    }

    /// <summary>
    /// Creates or reuses the AI's card at the opponent position and scale, then generates its
    /// symbols against the current top and bottom cards. InitCard receives index 3, outside the 0–2
    /// range used by cardList.
    /// </summary>
    protected virtual GameObject GenerateOpponentClassicCard()
    {
        GameObject cardGB = null;
        ClassicCardAiPVP classicCard = null;
        if (cardOpponentBackup == null)
        {
            cardOpponentBackup = Instantiate(cardPrefab) as GameObject;
            cardOpponentBackup.name = "CardOpponentBackup";
            cardOpponentBackup.transform.parent = cardContainer.transform;
            cardOpponentBackup.transform.localPosition = oppoCardPos;
            cardOpponentBackup.transform.localScale = oppoCardScale;
        }

        // After an AI match, cardOpponent is the old top card, which already has a
        // ClassicCardAiPVP component, so it is rebuilt in place instead of instantiated.
        if(cardOpponent != null)
        {
            cardGB = cardOpponent;
            classicCard = cardGB.GetComponent<ClassicCardAiPVP>();
        }
        else
        {
            cardGB = Instantiate(cardPrefab) as GameObject;
            classicCard = cardGB.AddComponent<ClassicCardAiPVP>();
        }
        cardGB.name = "CardOpponent";
        cardGB.transform.parent = cardContainer.transform;
        cardGB.transform.localPosition = oppoCardPos;
        cardGB.transform.localScale = oppoCardScale;

        classicCard.InitCard(battleData, 3);
        ClassicCardAiPVP topCardComponent = cardList[0].GetComponent<ClassicCardAiPVP>();
        ClassicCardAiPVP bottomCardComponent = cardList[1].GetComponent<ClassicCardAiPVP>();

        GenerateOpponentRealSymbols(classicCard, topCardComponent, bottomCardComponent);
        classicCard.SetupSortingOrder("TopCard", "Symbol", "VFX");
        return cardGB;
    }

    /// <summary>
    /// Gives the opponent card matchNum symbols shared with the top card and one symbol chosen by
    /// the bottom card. It then stores the bottom card's matched id as matchIndex and re-arms the
    /// AI timer for the new layout.
    /// </summary>
    protected virtual void GenerateOpponentRealSymbols(ClassicCardAiPVP currentCard, ClassicCardAiPVP topCard, ClassicCardAiPVP bottomCard)
    {
        topCard.InitRandomPool(bottomCard.symbolList);
        List<int> randomPool = topCard.cardRandomPool;
        List<SymbolDuplicateAvator> sortedDuplicatListPre = MonoSingleton<SymbolFreshCalculator>.instance.SortSymbolByDuplicatePercent(topCard.symbolList);

        currentCard.GenerateDuplicateSymbols(matchNum, sortedDuplicatListPre, randomPool, true, bottomCard.symbolMatchedList, true);
        bottomCard.UpdateMathcedSymbol();
        int symbolIDForOppo = bottomCard.AiGetASymbolIdForOpponent();
        currentCard.AiGenerateDuplicateSymbol(randomPool, symbolIDForOppo);

        currentCard.GenerateSymbolsFromPool(randomPool);
        matchIndex = bottomCard.matchedSymbol.symbolID;

        // Always passes true as the eliminate flag here, whatever the value of isAiEliminate. The
        // field is then cleared for the next round.
        AiUpdateInfo aiUpdateInfo = CalculateAiUpdatInfo(currentCard, true);
        ResetAiTimer(aiUpdateInfo);
        isAiEliminate = false;
    }

    /// <summary>
    /// Checks a tapped symbol against the symbols of the other player card. On success it locks
    /// input, highlights both symbols, awards score, builds the backup card at index 2 and starts
    /// the slide. The result is recorded for AI statistics either way.
    /// </summary>
    public override bool TryToMatchSymbol(Symbol symbol)
    {
        int index = symbol.symbolID;
        int cardIndex = symbol.cardIndex;
        // For example, a tap on card 1 (cardIndex 1) is checked against card 0's symbols.
        int cardIndex2 = cardIndex == 0? 1 : 0;
        List<GameObject> symbolList = cardList[cardIndex2].GetComponent<ClassicCardAiPVP>().symbolList;

        bool result = MonoSingleton<SymbolFreshCalculator>.instance.IsAvailableForMatch(symbol, symbolList, false, false);

        if (result == true)
        {
            MonoSingleton<GlobleStateController>.instance.currentState = GlobleStateController.GameStates.DISABLE_INPUT;
            cardStateController.currentState = CardStateController.CardStates.CLASSIC_MATCHED_SYMBOLS_BEGIN;
            DestroyHintVFX();
            symbol.ShowClassicMatchVFX();
            needDestroyClassicMatchVFXSymbolList.Add(symbol);

            // Highlights the first symbol on card 0 whose id equals the tapped one. Its VFX is
            // queued for cleanup with the tapped symbol.
            foreach (GameObject go in cardList[0].GetComponent<ClassicCardAiPVP>().symbolList)
            {
                Symbol s = go.GetComponent<Symbol>();
                if (s.symbolID == symbol.symbolID)
                {
                    s.ShowClassicMatchVFX();
                    needDestroyClassicMatchVFXSymbolList.Add(s);
                    break;
                }
            }

            AudioManager.Instance.PlaySFX("SFX_Eliminate");

            EventDispatcher.Instance.DispatchEvent("AddClassicScoreEvent", (object)BattleManager.Instance.battleData.classicScore);
            // Must run before MoveMiddleCardToTop, which animates cardList[1] while the new card
            // sits under it at the bottom position.
            GenerateBackupCard(2);
            cardStateController.currentState = CardStateController.CardStates.CLASSIC_MATCHED_SYMBOLS_DURATION;
            MoveMiddleCardToTop();
        }
        else
        {
            Debug.Log("not Elinimate");
        }

        CollectAiPVPInfo(result, symbol.symbolID);

        return result;
    }

    /// <summary>
    /// Animates cardList[1] from the bottom slot to the top slot in two halves of moveCardDuration.
    /// In the first half it lifts by hoverOffsetY at the hover scale. In the second half it travels
    /// to topCardPos while scaling to the apex value and back to one. Its shadow tweens alongside,
    /// and the card tween ends in OnMoveMiddleCardToTopComplete.
    /// </summary>
    protected override void MoveMiddleCardToTop()
    {
        float cardHoverScale = BattleConfigs.GetValue<float>("CardHoverScale");
        float cardShadowEndAlpha = BattleConfigs.GetValue<float>("CardShadowEndAlpha");
        float cardApexScale = BattleConfigs.GetValue<float>("CardApexScale");
        GameObject shadow = cardList[1].GetComponent<Card>().GetShadow();
        LeanTween.scale(shadow, new Vector3(1.4765f * (0.9608938f / cardHoverScale), 1.4765f * (0.9209251f / cardHoverScale), 1.0f), moveCardDuration * 0.5f).setEase(LeanTweenType.easeOutCirc);
        LeanTween.moveLocalY(shadow, -hoverOffsetY, moveCardDuration * 0.5f).setEase(LeanTweenType.easeOutSine);
        // The first half brings the shadow's alpha halfway between CardShadowEndAlpha and the
        // value it is restored to at the end.
        LeanTween.alpha(shadow, (cardShadowEndAlpha + 0.7058824f) * 0.5f, moveCardDuration * 0.5f).setOnComplete(
            () => {
                LeanTween.scale(shadow, new Vector3(1.4765f * (0.9608938f / cardApexScale), 1.4765f * (0.9209251f / cardApexScale), 1.0f), moveCardDuration * 0.25f).setEase(LeanTweenType.easeOutCirc).setOnComplete(
                () => {
                    LeanTween.scale(shadow, Vector3.one, moveCardDuration * 0.25f).setEase(LeanTweenType.easeInCirc);
                }
            );
            LeanTween.move(shadow, new Vector2(topCardPos.x, topCardPos.y), moveCardDuration * 0.25f).setDelay(moveCardDuration * 0.25f).setEase(LeanTweenType.easeOutExpo).setOnComplete(
                    () => {
                    // The shadow's tweened world move is followed by a snap back to a fixed local
                    // offset, so it ends directly under its own card.
                    shadow.transform.localPosition = new Vector3(0f, 0f, 0.5f);
                }
                );
            LeanTween.alpha(shadow, cardShadowEndAlpha, moveCardDuration * 0.25f).setEase(LeanTweenType.linear).setOnComplete(
                () => {
                    LeanTween.alpha(shadow, 0.7058824f, moveCardDuration * 0.25f).setEase(LeanTweenType.linear);
                }
                );
            }
        );

        LeanTween.scale(cardList[1], new Vector3(cardHoverScale, cardHoverScale, 1.0f), moveCardDuration * 0.5f);
        LeanTween.move(cardList[1], new Vector2(bottomCardPos.x, bottomCardPos.y + hoverOffsetY), moveCardDuration * 0.5f).setEase(LeanTweenType.easeOutSine).setOnComplete(
           () => {
               AudioManager.Instance.PlaySFX("SFX_CardMove");
               LeanTween.scale(cardList[1], new Vector3(cardApexScale, cardApexScale, 1.0f), moveCardDuration * 0.25f).setOnComplete(
                   () => {
                       LeanTween.scale(cardList[1], Vector3.one, moveCardDuration * 0.25f);
                   });
               LeanTween.move(cardList[1], new Vector2(topCardPos.x, topCardPos.y), moveCardDuration * 0.5f).setOnComplete(OnMoveMiddleCardToTopComplete).setEase(LeanTweenType.easeOutExpo);
           }
       );
    }

    /// <summary>
    /// Runs after the base completion logic. It re-arms the AI timer from the opponent card and the
    /// new top card, then clears the per-match timer so the next player match is timed from zero.
    /// </summary>
    protected override void OnMoveMiddleCardToTopComplete()
    {
        base.OnMoveMiddleCardToTopComplete();

        ClassicCardAiPVP opponent = cardOpponent.GetComponent<ClassicCardAiPVP>();
        AiUpdateInfo aiUpdateInfo = CalculateAiUpdatInfo(opponent, isAiEliminate);
        ResetAiTimer(aiUpdateInfo);
        isAiEliminate = false;
        once_match_timer = 0f;

        cardStateController.currentState = CardStateController.CardStates.CLASSIC_MATCHED_SYMBOLS_END;
    }

    /// <summary>
    /// AI match path: it clears hints, highlights the matched pair, scores for the AI and swaps the
    /// opponent card into the top slot. isAiEliminate is set here and cleared again when the next
    /// opponent card is generated.
    /// </summary>
    public override void AiTryToEliminateSymbol()
    {
        base.AiTryToEliminateSymbol();
        DestroyHintVFX();
        isAiEliminate = true;
        CollectAiEliminateSymbol();
        BattleManager.Instance.scoreManager.AiClassicCalculateScore();
        AiMoveCardToTop();
    }

    /// <summary>
    /// Highlights the opponent card's matched symbol and the first top-card symbol with the same
    /// id. Both are queued so OnMoveOpponentToTopCompoleted can remove their VFX.
    /// </summary>
    protected virtual void CollectAiEliminateSymbol()
    {
        ClassicCardAiPVP opponent = cardOpponent.GetComponent<ClassicCardAiPVP>();
        Symbol matchSymbol = opponent.matchedSymbol;
        matchSymbol.AiShowClassicMatchVFX();
        needDestroyClassicMatchVFXSymbolList.Add(matchSymbol);

        List<GameObject> playerSymbolList = cardList[0].GetComponent<ClassicCardAiPVP>().symbolList;
        Symbol playerSymbol = null;
        for(int i = 0; i < playerSymbolList.Count; ++i)
        {
            playerSymbol = playerSymbolList[i].GetComponent<Symbol>();
            if(matchSymbol.symbolID == playerSymbol.symbolID)
            {
                playerSymbol.AiShowClassicMatchVFX();
                needDestroyClassicMatchVFXSymbolList.Add(playerSymbol);
                break;
            }
        }

        AudioManager.Instance.PlaySFX("SFX_Eliminate");
    }

    /// <summary>
    /// Swaps the opponent card and cardList[0] before animating, so tweens on cardList[0] move the
    /// AI's card. cardOpponent now holds the old top card, which is regenerated as the next
    /// opponent card when the move finishes.
    /// </summary>
    protected void AiMoveCardToTop()
    {
        (cardStateController as CardStateControllerAiPVP_2).ai_currentState = AiCardStates.AI_CLASSIC_MATCHED_SYMBOLS_DURATION;
        cardOpponent.GetComponent<ClassicCardAiPVP>().SetupSortingOrder("ThirdCard", "ThirdSymbol", "ThirdVFX");
        SetTopSymbolsAiEliminating(true);
        GameObject opponent = cardOpponent;
        cardOpponent = cardList[0];
        cardList[0] = opponent;
        cardList[0].name = "Card0";

        float cardHoverScale = BattleConfigs.GetValue<float>("CardHoverScale");
        float cardShadowEndAlpha = BattleConfigs.GetValue<float>("CardShadowEndAlpha");
        float cardApexScale = BattleConfigs.GetValue<float>("CardApexScale");
        GameObject shadow = cardList[0].GetComponent<Card>().GetShadow();
        LeanTween.scale(shadow, new Vector3(1.4765f * (0.9608938f / cardHoverScale), 1.4765f * (0.9209251f / cardHoverScale), 1f), moveCardDuration * 0.5f).setEase(LeanTweenType.easeOutCirc);
        LeanTween.alpha(shadow, (cardShadowEndAlpha + 0.7058824f) * 0.5f, moveCardDuration * 0.5f);
        LeanTween.moveLocalY(shadow, -2f, moveCardDuration * 0.5f).setEase(LeanTweenType.easeOutSine).setOnComplete(() => {
            LeanTween.scale(shadow, new Vector3(1.4765f * (0.9608938f / cardApexScale), 1.4765f * (0.9209251f / cardApexScale), 1f),
               moveCardDuration * 0.25f).setEase(LeanTweenType.easeOutCirc).setOnComplete(
                   () => {
                       LeanTween.scale(shadow, new Vector3(1.4187597f, 1.3597459f, 1f), moveCardDuration * 0.25f).setEase(LeanTweenType.easeInCirc);
                   }
               );
           LeanTween.move(shadow, new Vector2(topCardPos.x, topCardPos.y), moveCardDuration * 0.5f).setEase(LeanTweenType.easeOutExpo).setOnComplete(
               () => {
                   shadow.transform.localPosition = new Vector3(0f, 0f, 0.5f);
               }
               );
           LeanTween.alpha(shadow, cardShadowEndAlpha, moveCardDuration * 0.25f).setEase(LeanTweenType.linear).setOnComplete(
               () => {
                   LeanTween.alpha(shadow, 0.7058824f, moveCardDuration * 0.25f).setEase(LeanTweenType.linear);
               }
               );
        }
        );

        LeanTween.scale(cardList[0], new Vector3(cardHoverScale, cardHoverScale, 1f), moveCardDuration * 0.5f);
        // The card first dips to one unit below the opponent position at the hover scale. It then
        // travels to topCardPos, scaling to the apex value and back to one over the second half.
        LeanTween.move(cardList[0], new Vector2(oppoCardPos.x, oppoCardPos.y - 1f), moveCardDuration * 0.5f).setEase(LeanTweenType.easeOutSine).setOnComplete(() => {
                AudioManager.Instance.PlaySFX("SFX_CardMove");
                LeanTween.move(cardList[0], new Vector2(topCardPos.x, topCardPos.y), moveCardDuration * 0.5f).setOnComplete(OnMoveOpponentToTopCompoleted).setEase(LeanTweenType.easeOutExpo);
                LeanTween.scale(cardList[0], new Vector3(cardApexScale, cardApexScale, 1), moveCardDuration * 0.25f).setOnComplete(
                    () => {
                        LeanTween.scale(cardList[0], Vector3.one, moveCardDuration * 0.25f);
                    });
            }
        );
    }

    /// <summary>
    /// Clears the match VFX and rebuilds the next opponent card from the old top card. It restores
    /// the top sorting layer on the new top card, resets the timer and re-enables input.
    /// </summary>
    protected virtual void OnMoveOpponentToTopCompoleted()
    {
        SetTopSymbolsAiEliminating(false);

        for(int i = 0; i < needDestroyClassicMatchVFXSymbolList.Count; ++i)
        {
            needDestroyClassicMatchVFXSymbolList[i].AiDestroyClassicMatchVFX();
        }
        needDestroyClassicMatchVFXSymbolList.Clear();
        // GenerateOpponentClassicCard reads cardList[0] and cardList[1], so it runs after the swap
        // and produces symbols against the new top card.
        cardOpponent = GenerateOpponentClassicCard();
        cardList[0].GetComponent<ClassicCardAiPVP>().SetupSortingOrder("TopCard", "Symbol", "VFX");
        cardList[0].GetComponent<ClassicCardAiPVP>().CleanMatchedSymbolForCard0();
        (cardStateController as CardStateControllerAiPVP_2).ai_currentState = AiCardStates.AI_CLASSIC_MATCHED_SYMBOLS_END;

        UIGamePlayControl.Instance.psCardLandingDust.Play(true);
        // These run after the swap. TryToMatchSymbol relies on each symbol's cardIndex to find the
        // card on the other side.
        ReSetSymbolCardIndex(0);
        ReSetSymbolCardIndex(1);
        once_match_timer = 0f;
        MonoSingleton<GlobleStateController>.instance.currentState = GlobleStateController.GameStates.ENABLE_INPUT;
    }

    protected void SetTopSymbolsAiEliminating(bool isAiEliminating)
    {
        List<GameObject> topSymbolList = cardList[0].GetComponent<ClassicCardAiPVP>().symbolList;
        Symbol symbol = null;
        for (int i = 0; i < topSymbolList.Count; ++i)
        {
            symbol = topSymbolList[i].GetComponent<Symbol>();
        }
    }


    /// <summary>
    /// A correct match adds the elapsed once_match_timer to the total matching time and counts the
    /// match. A wrong tap only increments matchWrongTimes. The timer itself is zeroed elsewhere,
    /// after the card move completes.
    /// </summary>
    protected override void CollectAiPVPInfo(bool canEliminate, int symbolID)
    {
        if(canEliminate == true)
        {
            aiCollectedInfo.sumClassicMatchingTime += once_match_timer;
            ++aiCollectedInfo.matchedTimesTotal;
        }
        else
        {
            ++aiCollectedInfo.matchWrongTimes;
        }
    }

    /// <summary>
    /// Delegates the end-of-battle summary to the shared AiCollectedInfo.
    /// </summary>
    public override void CalculateAiPVPCollectedInfo()
    {
        aiCollectedInfo.CalculateFinalCollectInfo();
    }

    protected void ResetAiTimer(AiUpdateInfo aiUpdateInfo)
    {
        BattleManager.Instance.aiController.GenerateTimerByCardsInfoClassic(aiUpdateInfo);
    }

    /// <summary>
    /// Packs the opponent card's AI timer data and the top card's player timer data, with the
    /// eliminate flag, into one AiUpdateInfo. The eliminated count is fixed at 1 per call.
    /// </summary>
    protected AiUpdateInfo CalculateAiUpdatInfo(ClassicCardAiPVP opponent, bool isAiEliminate)
    {
        AiUpdateInfo aiUpdateInfo = new AiUpdateInfo();
        EliminationInfo eliminationInfo = new EliminationInfo();
        ClassicCardAiPVP playerCard = cardList[0].GetComponent<ClassicCardAiPVP>();
        aiUpdateInfo.isAiEliminate = isAiEliminate;
        aiUpdateInfo.oppoCardData = opponent.CollectAiTimerInfo(null);
        aiUpdateInfo.playerCardData = playerCard.CollectPlayerTimerInfo(null);
        eliminationInfo.allEliminatedNum = 1;
        aiUpdateInfo.eliminationInfo = eliminationInfo;

        return aiUpdateInfo;
    }
}

/// <summary>
/// Variant that mirrors the board by exchanging the top and bottom card positions on each reset.
/// </summary>
public class CardControllerClassicAiPVP_1 : CardControllerClassicAiPVP
{
    protected Vector3 newTopCardPos;
    protected Vector3 newBottomCardPos;

    
    public CardControllerClassicAiPVP_1()
    {
    }

    protected override void ResetCardControllerClassic()
    {
        base.ResetCardControllerClassic();
        // Uses the two new fields as temporaries for the swap. For example, topCardPos (-1.35,
        // 2.58) and bottomCardPos (0.75, -5.15) trade values, so card 0 is placed low and card 1
        // high.
        newTopCardPos = bottomCardPos;
        newBottomCardPos = topCardPos;
        topCardPos = newTopCardPos;
        bottomCardPos = newBottomCardPos;
    }
}
