/*
 * Manages one card in a PVP match where a player side and an AI side compete for matching symbols.
 * It fills free slots with symbol objects and records which of its symbols match the player's card
 * or the AI's card. It also moves or copies queued symbols into another card's free slots. Symbol
 * IDs are chosen by weights built from duplicate counts, or from the shared cardRandomPool, and
 * are placed at random positions taken from eliminatePosList. Transfer methods read the receiving
 * card's cadidateMovingNum for how many to send, consume this card's queue and the receiver's
 * slots front-first in step, and clear the receiver's counts afterwards.
 */
using UnityEngine;
using System.Collections.Generic;


/*
 * card class for PVP mode
 */
public class NormalCardAiPVP_2 : NormalCardAiPVP_1
{
    /// <summary>
    /// Symbols queued to leave this card for the player side. Every transfer method takes index 0
    /// and removes it, so list order is send order.
    /// </summary>
    public List<Symbol_AiPVP_2> candidateMovingSymbols = new List<Symbol_AiPVP_2>(7);
    /// <summary>
    /// Same kind of queue for the AI side, used by AiTeleBetweenCards and
    /// AiMoveSymbolToOpponentCard.
    /// </summary>
    public List<Symbol_AiPVP_2> aiCandidateMovingSymbols = new List<Symbol_AiPVP_2>(7);
    /// <summary>
    /// Read on the receiving card: its entries are summed into the number of symbols a transfer
    /// sends, then cleared.
    /// </summary>
    public List<int> cadidateMovingNum = new List<int>(4);

	/// <summary>
	/// Loads the prefab only when none is assigned, and does so before the base initialization
	/// runs. Afterwards the player queue and the moving counts are emptied, while
	/// aiCandidateMovingSymbols keeps its contents.
	/// </summary>
	public override void InitCard(BattleData _battleData, int _cardIndex){
        if(symbolPrefab == null)
        {
            symbolPrefab = Resources.Load("Prefabs/symbol_AiPVP_2") as GameObject;
        }

		base.InitCard (_battleData, _cardIndex);
        candidateMovingSymbols.Clear();
        cadidateMovingNum.Clear();
    }

    /// <summary>
    /// Pre-creates num inactive symbol instances under symbolPool at local z -1 and unit scale. A
    /// num of zero or less creates none.
    /// </summary>
    public virtual void GeneratePoolSymbols(int num, GameObject symbolPool)
    {
        GameObject go = null;
        for(int i = 0; i < num; i++)
        {
            go = Object.Instantiate(symbolPrefab);
            go.name = "Symbol_Pool";
            go.transform.parent = symbolPool.gameObject.transform;
            go.transform.localPosition = new Vector3(0, 0, -1);
            go.transform.localScale = Vector3.one;
            go.SetActive(false);
        }
    }

    public void MoveSymbolToAnotherCard(NormalCardAiPVP_2 anotherCard)
    {
        // Any empty input means there is nothing to send, so the method returns without touching
        // either card.
        if(anotherCard.cadidateMovingNum.Count <= 0 || candidateMovingSymbols.Count <= 0 || anotherCard.eliminatePosList.Count <= 0)
        {
            return;
        }
		// The total to send is the sum of the receiver's counts; for example, counts [2, 1] give
		// 3.
		int allMoveNum = 0;
		for(int i = 0;  i < anotherCard.cadidateMovingNum.Count; i++)
		{
			allMoveNum += anotherCard.cadidateMovingNum[i];
		}
		// i stays 0 while allMoveNum counts down, so the body runs exactly allMoveNum times. Each
		// pass consumes the front of both lists, so this queue and the receiver's eliminatePosList
		// each need at least that many entries.
		for(int i = 0; i < allMoveNum; allMoveNum--)
		{	
			// The front symbol flies to the receiver's front free slot at z -1 and becomes
			// clickable, then both fronts are dropped.
			candidateMovingSymbols[0].MoveBetweenCards(new Vector3(anotherCard.eliminatePosList[0].x, anotherCard.eliminatePosList[0].y, -1));
            candidateMovingSymbols[0].IsClickable = true;
            candidateMovingSymbols.RemoveAt(0);
            anotherCard.eliminatePosList.RemoveAt(0);
        }
        // Clearing the counts makes a repeated call return early at the first check.
        anotherCard.cadidateMovingNum.Clear();
    }

    /// <summary>
    /// symbol pos,composite_0: move symbol between two cards.
    /// </summary>
    public void TeleBetweenCards(NormalCardAiPVP_2 newCard)
    {
        // Unlike MoveSymbolToAnotherCard, this places a fresh copy at the receiver's slot instead
        // of flying the original there. The same empty-input check and count sum apply.
        if(newCard.cadidateMovingNum.Count <= 0 || candidateMovingSymbols.Count <= 0 
            || newCard.eliminatePosList.Count <= 0)
        {
            return;
        }
        int allMoveNum = 0;
        for (int i = 0; i < newCard.cadidateMovingNum.Count; i++)
        {
            allMoveNum += newCard.cadidateMovingNum[i];
        }
        Symbol_AiPVP_2 symbol = null;
        // As in the other transfers, i stays 0 and allMoveNum counts down, so one copy is made per
        // unit counted.
        for (int i = 0; i < allMoveNum; allMoveNum--)
        {
            // The copy starts at the original's position on the upper sorting layers. It is hidden
            // and put under the original's parent, then moved to the target slot in IDLE state.
            symbol = DuplicateSymbol(candidateMovingSymbols[0], candidateMovingSymbols[0].transform.position).GetComponent<Symbol_AiPVP_2>();
            symbol.gameObject.SetActive(false);
            symbol.transform.SetParent(candidateMovingSymbols[0].transform.parent.transform);
            symbol.transform.localScale = Vector3.one;        
            symbol.transform.position = (Vector3)newCard.eliminatePosList[0];
            symbol.SymbolState = Symbol.ESymbolState.IDLE;

            // Swaps cardIndex between the copy and the original, so the copy carries the
            // original's card index.
            int newSymbolCardIndex = symbol.cardIndex;
            symbol.cardIndex = candidateMovingSymbols[0].cardIndex;
            candidateMovingSymbols[0].cardIndex = newSymbolCardIndex;

            // The receiver's symbolList drops the original's object (List.Remove does nothing if
            // it is absent) and gains the copy. The original is then dumped into the copy and
            // leaves the queue.
            newCard.symbolList.Remove(candidateMovingSymbols[0].gameObject);
            newCard.symbolList.Add(symbol.gameObject);
            candidateMovingSymbols[0].Dump(symbol);
            candidateMovingSymbols.RemoveAt(0);
            newCard.eliminatePosList.RemoveAt(0);
        }
        newCard.cadidateMovingNum.Clear();
    }

    /// <summary>
    /// symbol pos,composite_1: move symbol between two cards.
    /// </summary>
    public void AiTeleBetweenCards(NormalCardAiPVP_2 newCard)
    {
        // Same steps as TeleBetweenCards, but drawing from the AI queue; the receiver's counts are
        // summed and cleared the same way.
        if (newCard.cadidateMovingNum.Count <= 0 || aiCandidateMovingSymbols.Count <= 0 
            || newCard.eliminatePosList.Count <= 0)
        {
            return;
        }
        int allMoveNum = 0;
        for (int i = 0; i < newCard.cadidateMovingNum.Count; i++)
        {
            allMoveNum += newCard.cadidateMovingNum[i];
        }
        Symbol_AiPVP_2 symbol = null;
        for (int i = 0; i < allMoveNum; allMoveNum--)
        {
            symbol = DuplicateSymbol(aiCandidateMovingSymbols[0], aiCandidateMovingSymbols[0].transform.position).GetComponent<Symbol_AiPVP_2>();
            symbol.gameObject.SetActive(false);
            symbol.transform.SetParent(aiCandidateMovingSymbols[0].transform.parent.transform);
            symbol.transform.localScale = Vector3.one;
            symbol.transform.position = (Vector3)newCard.eliminatePosList[0];
            symbol.SymbolState = Symbol.ESymbolState.IDLE;

            int newSymbolCardIndex = symbol.cardIndex;
            symbol.cardIndex = aiCandidateMovingSymbols[0].cardIndex;
            aiCandidateMovingSymbols[0].cardIndex = newSymbolCardIndex;

            newCard.symbolList.Remove(aiCandidateMovingSymbols[0].gameObject);
            newCard.symbolList.Add(symbol.gameObject);
            aiCandidateMovingSymbols[0].Dump(symbol);
            aiCandidateMovingSymbols.RemoveAt(0);
            newCard.eliminatePosList.RemoveAt(0);
        }
        newCard.cadidateMovingNum.Clear();
    }

    /// <summary>
    /// Creates a symbol with the old one's ID at pos and lifts it to the UpperSymbol and UpperVFX
    /// sorting layers. The z of a Vector3 argument is dropped by the Vector2 parameter.
    /// </summary>
    private GameObject DuplicateSymbol(Symbol oldSymbol, Vector2 pos)
    {
        GameObject newSymbolGo = GenerateSymbolGoByPos(oldSymbol.symbolID, pos);
        newSymbolGo.GetComponent<Symbol>().SetupSortingLayer("UpperSymbol", "UpperVFX");
        return newSymbolGo;
    }

    /// <summary>
    /// AI-queue counterpart of MoveSymbolToAnotherCard. It flies the originals rather than copying
    /// them, with the same count rule and the same front-consuming loop.
    /// </summary>
    public void AiMoveSymbolToOpponentCard(NormalCardAiPVP_2 anotherCard)
    {
        if (anotherCard.cadidateMovingNum.Count <= 0 || aiCandidateMovingSymbols.Count <= 0 || anotherCard.eliminatePosList.Count <= 0)
        {
            return;
        }
        int allMoveNum = 0;
        for (int i = 0; i < anotherCard.cadidateMovingNum.Count; i++)
        {
            allMoveNum += anotherCard.cadidateMovingNum[i];
        }
        for (int i = 0; i < allMoveNum; allMoveNum--)
        {
            aiCandidateMovingSymbols[0].MoveBetweenCards(new Vector3(anotherCard.eliminatePosList[0].x, anotherCard.eliminatePosList[0].y, -1));
            aiCandidateMovingSymbols[0].IsClickable = true;
            aiCandidateMovingSymbols.RemoveAt(0);
            anotherCard.eliminatePosList.RemoveAt(0);
        }
        anotherCard.cadidateMovingNum.Clear();
    }

    /// <summary>
    /// Builds IDs for bottomCard's free slots in three phases: shared duplicates drawn from the Ys
    /// selector, then alternating draws from the Xs and Zs selectors limited by a and b, then plain
    /// picks from cardRandomPool. otherNum grows by one per plain pick. Duplicate candidates are
    /// weighted by (int)(1000 * duplicateNum^weightPower); with weightPower 2, a duplicateNum of 2
    /// weighs 4000 against 1000 for a duplicateNum of 1.
    /// </summary>
    public List<int> GenerateNewSymbolForBottom(NormalCardAiPVP_2 bottomCard, float weightPower, List<int> Xs, List<int> Ys, List<int> Zs,
        int a, int b, ref int otherNum)
    {
        // change logic as follow:
        // 1. judge if there are missing duplicate symbol from a to b
        // 2. generate new duplicate symbol that is more rarer and pk chance
        int duplicateTopNum = 0;
        int generateSymbolID = -1;

        // Free slots on the bottom card; for example, symbolMaxNum 8 with 5 symbols gives 3. Each
        // phase stops adding once the list reaches this count.
        int lastNum = bottomCard.symbolMaxNum - bottomCard.symbolList.Count;

        // caculate newSymbol List
        List<int> newIDList = new List<int>(lastNum);

        // Xs feeds the top selector, Ys the opponent selector and Zs the opponent-of-opponent
        // selector.
        List<SymbolDuplicateAvator> topDuplicateAvatarList = MonoSingleton<SymbolFreshCalculator>.instance.SortSymbolByDuplicatePercent(Xs);
        List<SymbolDuplicateAvator> opponentDuplicateAvatarList = MonoSingleton<SymbolFreshCalculator>.instance.SortSymbolByDuplicatePercent(Ys);
        List<SymbolDuplicateAvator> OpponentOpponentDuplicateAvatarList = MonoSingleton<SymbolFreshCalculator>.instance.SortSymbolByDuplicatePercent(Zs);

        int topDupAvatarCount = topDuplicateAvatarList.Count;
        int opDupAvatarCount = opponentDuplicateAvatarList.Count;
        int oppoDupAvatarCount = OpponentOpponentDuplicateAvatarList.Count;

        RandomSelector<SymbolDuplicateAvator> topSymbolSelector = new RandomSelector<SymbolDuplicateAvator>();
        for (int j = 0; j < topDuplicateAvatarList.Count; j++)
        {
            topSymbolSelector.AddOption(topDuplicateAvatarList[j], (int)(1000 * Mathf.Pow(topDuplicateAvatarList[j].duplicateNum, weightPower)));
        }

        RandomSelector<SymbolDuplicateAvator> opponentSymbolSelector = new RandomSelector<SymbolDuplicateAvator>();
        for (int j = 0; j < opponentDuplicateAvatarList.Count; j++)
        {
            opponentSymbolSelector.AddOption(opponentDuplicateAvatarList[j], (int)(1000 * Mathf.Pow(opponentDuplicateAvatarList[j].duplicateNum, weightPower)));
        }

        RandomSelector<SymbolDuplicateAvator> oppoOppoSymbolSelector = new RandomSelector<SymbolDuplicateAvator>();
        for (int j = 0; j < OpponentOpponentDuplicateAvatarList.Count; j++)
        {
            oppoOppoSymbolSelector.AddOption(OpponentOpponentDuplicateAvatarList[j], (int)(1000 * Mathf.Pow(OpponentOpponentDuplicateAvatarList[j].duplicateNum, weightPower)));
        }

        // The draws below remove IDs from cardRandomPool, so this call comes first.
        InitRandomPool();

        float comRate = UnityEngine.Random.Range(0f, 1f);
        // On a PK roll the shared count is min(a, b, opponent list size); for example, a 3, b 2
        // and size 4 give 2. Otherwise the count is 0.
        if (comRate <= battleData.PKChance)
        {
            // set up temp symbol num range between [0, min(a, b)]
            duplicateTopNum = Mathf.Min(Mathf.Min(a, b), opDupAvatarCount);
        }
        else
        {
            duplicateTopNum = 0;
        }

        // If either the top list or the opponent-of-opponent list is empty, the shared count
        // becomes 1 (or 0 when Ys yields no duplicates). This overrides the roll in both
        // directions.
        if (topDupAvatarCount == 0 || oppoDupAvatarCount == 0)
            duplicateTopNum = Mathf.Min(1, opDupAvatarCount);    

        // randomly generate rare symbols
        for (int i = 0; i < duplicateTopNum && newIDList.Count < lastNum; i++)
        {
            // random generate symbol ID for oppo; oppo get near
            generateSymbolID = GenerateDuplicateSymbolIDByWeight(opponentSymbolSelector);
            // remove from pool after generate this symbol.
            cardRandomPool.Remove(generateSymbolID);
            newIDList.Add(generateSymbolID);
        }        
    
        // The remaining budgets subtract the shared picks; for example, a 3 with 2 shared leaves
        // at most 1 top draw. A zero or negative budget simply skips that side.
        topDupAvatarCount = Mathf.Min(topDupAvatarCount, a - duplicateTopNum);
        oppoDupAvatarCount = Mathf.Min(oppoDupAvatarCount, b - duplicateTopNum);
        // Each pass takes one top draw and one opponent-of-opponent draw while that side's budget
        // lasts, so a single pass can add up to two IDs.
        while((topDupAvatarCount > 0 || oppoDupAvatarCount > 0) && newIDList.Count < lastNum)
        {
            if (topDupAvatarCount > 0)
            {
                generateSymbolID = GenerateDuplicateSymbolIDByWeight(topSymbolSelector);
                topDupAvatarCount--;
                // The clamp keeps the budget within [0, upCardSymbolNum].
                topDupAvatarCount = Mathf.Clamp(topDupAvatarCount, 0, battleData.upCardSymbolNum);
                cardRandomPool.Remove(generateSymbolID);
                newIDList.Add(generateSymbolID);
            }
            if(oppoDupAvatarCount > 0)
            {
                generateSymbolID = GenerateDuplicateSymbolIDByWeight(oppoOppoSymbolSelector);
                oppoDupAvatarCount--;
                oppoDupAvatarCount = Mathf.Clamp(oppoDupAvatarCount, 0, battleData.upCardSymbolNum);
                cardRandomPool.Remove(generateSymbolID);
                newIDList.Add(generateSymbolID);
            }
        }

        // calc additional common symbol
        while (newIDList.Count < lastNum)
        {                
            generateSymbolID = GenerateRandomSymbolIDFromPool(cardRandomPool);
            ++otherNum;
            newIDList.Add(generateSymbolID);
        }

        // Only the working lists and selectors are cleared; newIDList is returned to the caller.
        topDuplicateAvatarList.Clear();
        opponentDuplicateAvatarList.Clear();
        OpponentOpponentDuplicateAvatarList.Clear();
        topSymbolSelector.ClearOptions();
        opponentSymbolSelector.ClearOptions();
        oppoOppoSymbolSelector.ClearOptions();

        return newIDList;
    }

    /// <summary>
    /// Zeroing the chosen option's weight keeps it from being drawn again from the same selector,
    /// so repeated calls on one selector yield distinct options.
    /// </summary>
    protected int GenerateDuplicateSymbolIDByWeight(RandomSelector<SymbolDuplicateAvator> duplicateAvatarSelector)
    {
        int generateSymbolID = -1;
        SymbolDuplicateAvator choseDuplicateAvator = duplicateAvatarSelector.RandomSelect();
        duplicateAvatarSelector.SetOptionWeight(choseDuplicateAvator, 0);
        generateSymbolID = choseDuplicateAvator.symbolType;

        return generateSymbolID;
    }

    /// <summary>
    /// Uniform pick with removal. Random.Range with ints excludes the upper bound, so the pool must
    /// be non-empty.
    /// </summary>
    protected int GenerateRandomSymbolIDFromPool(List<int> randomPool)
    {
        int generateSymbolID = -1;
        int randomIndex = UnityEngine.Random.Range(0, randomPool.Count);
        generateSymbolID = randomPool[randomIndex];
        randomPool.RemoveAt(randomIndex);
        return generateSymbolID;
    }

    /// <summary>
    /// Places each ID from referIDList into a random free slot until the card is full. It files
    /// each new symbol as a match for the player, the AI or both. An ID in Ys goes to both sides.
    /// Otherwise Xs adds it to the player lists and Zs adds it to the AI lists, so an ID found in
    /// both Xs and Zs also ends up on both sides.
    /// </summary>
    public void GenerateSymbolsByIDList(List<int> referIDList, List<int> Xs, List<int> Ys, List<int> Zs)
    {   
        int tempPos = -1;
        GameObject newCardGO = null;
        Symbol newSymbol = null;

        for (int i = 0; i < referIDList.Count && symbolList.Count < symbolMaxNum; i++)
        {
            bool isMatchedSymbol = false;
     
            // Each placed symbol needs a free slot. The slot used is removed, so no two symbols
            // share one.
            tempPos = UnityEngine.Random.Range(0, eliminatePosList.Count);
            newCardGO = GenerateSymbolGOByID(referIDList[i], eliminatePosList[tempPos]);
            newCardGO.transform.position = eliminatePosList[tempPos];
            newSymbol = newCardGO.GetComponent<Symbol>();

            eliminatePosList.RemoveAt(tempPos);
            initSymbolState(newCardGO);

            symbolList.Add(newCardGO);

            for (int j = 0; j < Ys.Count; j++)
            {
                if (referIDList[i] == Ys[j])
                {
                    // set up symbol List which will be matched this round. (Player)
                    symbolMatchedList.Add(newSymbol);
                    preferMoveSymbolList.Add(newCardGO);

                    // set up symbol List which will be matched this round. (AI)
                    aiSymbolMatchedList.Add(newSymbol);
                    aiPreferMoveSymbolList.Add(newCardGO);

                    isMatchedSymbol = true;

                    // Only the first ID, on card index 1, sets the controller's matchIndex, and
                    // only when it matched through Ys or Xs.
                    if(i == 0 && cardIndex == 1)
                    {
                        BattleManager.Instance.cardController.matchIndex = referIDList[i];
                    }

                    break;
                }
            }

            if (!isMatchedSymbol)
            {
                // find id in Xs
                // add it to symbol list
                for (int j = 0; j < Xs.Count; j++)
                {
                    if (referIDList[i] == Xs[j])
                    {
                        // set up symbol List which will be matched this round. (only Player)
                        symbolMatchedList.Add(newSymbol);
                        preferMoveSymbolList.Add(newCardGO);

                        if (i == 0 && cardIndex == 1)
                        {
                            BattleManager.Instance.cardController.matchIndex = referIDList[i];
                        }

                        break;
                    }
                }
                // find id in Zs
                // add it to symbol list
                for (int j = 0; j < Zs.Count; j++)
                {
                    if (referIDList[i] == Zs[j])
                    {
                        // set up symbol List which will be matched this round. (AI)
                        aiSymbolMatchedList.Add(newSymbol);

                        aiPreferMoveSymbolList.Add(newCardGO);

                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Places up to matchPairNum weighted duplicates from topDuplicateAvatorList as player matches.
    /// Each one is also filed as an AI match when its type appears in opponentDuplicateAvatorList.
    /// A full card returns at once.
    /// </summary>
    public void GenerateDuplicateSymbolsByWeights_AiPVP_ME_Temp(int matchPairNum, float weightPower, List<SymbolDuplicateAvator> topDuplicateAvatorList,
        List<SymbolDuplicateAvator> opponentDuplicateAvatorList, List<int> referCardRandomPool, bool shouldRemoveFromPool = true, List<Symbol> matchedList = null, bool isRecordMatched = false)
    {
        if (symbolList.Count == symbolMaxNum)
        {
            return;
        }

        RandomSelector<SymbolDuplicateAvator> symbolSelector = new RandomSelector<SymbolDuplicateAvator>();
        for (int i = 0; i < topDuplicateAvatorList.Count; i++)
        {
            symbolSelector.AddOption(topDuplicateAvatorList[i], (int)(1000 * Mathf.Pow(topDuplicateAvatorList[i].duplicateNum, weightPower)));
        }
        int randomIndex;

        // For example, matchPairNum 3 with 2 candidates gives 2 iterations.
        int createMatchCount = Mathf.Min(matchPairNum, topDuplicateAvatorList.Count);
        SymbolDuplicateAvator randomSymbolDuplicateAvator = null;
        GameObject newCardGO = null;

        bool isMatchedSymbol = false;

        for (int i = 0; i < createMatchCount; i++)
        {
            // first, random pop a symbol cell by weight
            randomSymbolDuplicateAvator = symbolSelector.RandomSelect();
            symbolSelector.SetOptionWeight(randomSymbolDuplicateAvator, 0);

            // remove from pool afford create this symbol.
            if (shouldRemoveFromPool)
            {
                // This happens before the checks below, so a type that is then skipped still
                // leaves the pool.
                referCardRandomPool.Remove(randomSymbolDuplicateAvator.symbolType);
            }

            //Player vs Item check to generate Item
            isMatchedSymbol = false;
            // A type the AI already matches on this card is skipped, and the iteration still
            // counts as used.
            for (int j = 0; j < aiSymbolMatchedList.Count; j++)
            {
                if (aiSymbolMatchedList[j].symbolID == randomSymbolDuplicateAvator.symbolType)
                {
                    isMatchedSymbol = true;
                    break;
                }
            }
            if (isMatchedSymbol)
            {
                continue;
            }

            // add case: generate duplicated symbol if there exist the same symbol on top card or bottom card; dec 16th
            bool isTopDupSymbol = false;
            for (int j = 0; j < symbolList.Count; j++)
            {
                if (symbolList[j].GetComponent<Symbol>().symbolID == randomSymbolDuplicateAvator.symbolType)
                {
                    isTopDupSymbol = true;
                    break;
                }
            }
            if (isTopDupSymbol)
            {
                // A type already on this card is retried without using up the iteration. Its
                // weight is already zero, so the next draw picks another type.
                --i;
                // if top card has symbol duplicate then return, and continue iteration
                continue;
            }

            // second, create new symbol with the result and random choose id
            randomIndex = UnityEngine.Random.Range(0, eliminatePosList.Count);
            newCardGO = GenerateSymbolGOByID(randomSymbolDuplicateAvator.symbolType, eliminatePosList[randomIndex]);
            newCardGO.transform.position = eliminatePosList[randomIndex];
            eliminatePosList.RemoveAt(randomIndex);

            initSymbolState(newCardGO);
            symbolList.Add(newCardGO);

            //Player vs Match
            symbolMatchedList.Add(newCardGO.GetComponent<Symbol>());
            preferMoveSymbolList.Add(newCardGO);

            //AI vs Match
            if (opponentDuplicateAvatorList != null)
            {
                for (int j = 0; j < opponentDuplicateAvatorList.Count; j++)
                {
                    if (opponentDuplicateAvatorList[j].symbolType == randomSymbolDuplicateAvator.symbolType)
                    {
                        aiSymbolMatchedList.Add(newCardGO.GetComponent<Symbol>());
                        aiPreferMoveSymbolList.Add(newCardGO);
                        break;
                    }
                }
            }

            // matchIndex is set only when a symbol is placed while i is 0 on card 1. A skip at i 0
            // moves past this case.
            if (i == 0 && cardIndex == 1)
            {
                BattleManager.Instance.cardController.matchIndex = randomSymbolDuplicateAvator.symbolType;
            }
        }
    }

    /// <summary>
    /// Mirror of the player-side method for the AI side. It draws from opponentDuplicateAvatarList,
    /// skips types the player already matches, and retries types already on this card. Results go
    /// into the AI lists, and also into the player lists when the type is in
    /// topDuplicateAvatorList. matchIndex is not touched.
    /// </summary>
    public void GenerateDuplicateSymbolsByWeights_AiPVP_AI_Temp(int matchPairNum, float weightPower, List<SymbolDuplicateAvator> opponentDuplicateAvatorList,
    List<SymbolDuplicateAvator> topDuplicateAvatorList, List<int> referCardRandomPool, bool shouldRemoveFromPool = true, List<Symbol> matchedList = null, bool isRecordMatched = false)
    {
        if (symbolList.Count == symbolMaxNum)
        {
            return;
        }

        RandomSelector<SymbolDuplicateAvator> symbolSelector = new RandomSelector<SymbolDuplicateAvator>();
        for (int i = 0; i < opponentDuplicateAvatorList.Count; i++)
        {
            symbolSelector.AddOption(opponentDuplicateAvatorList[i], (int)(1000 * Mathf.Pow(opponentDuplicateAvatorList[i].duplicateNum, weightPower)));
        }
        int randomIndex;

        int createMatchCount = Mathf.Min(matchPairNum, opponentDuplicateAvatorList.Count);
        SymbolDuplicateAvator randomSymbolDuplicateAvator = null;
        GameObject newCardGO = null;

        bool isMatchedSymbol = false;

        for (int i = 0; i < createMatchCount; i++)
        {
            // first, random pop a symbol cell by weight
            randomSymbolDuplicateAvator = symbolSelector.RandomSelect();
            symbolSelector.SetOptionWeight(randomSymbolDuplicateAvator, 0);

            // remove from pool afford create this symbol.
            if (shouldRemoveFromPool)
            {
                referCardRandomPool.Remove(randomSymbolDuplicateAvator.symbolType);
            }

            //Player vs Item check to generate Item
            isMatchedSymbol = false;
            for (int j = 0; j < symbolMatchedList.Count; j++)
            {
                if (symbolMatchedList[j].symbolID == randomSymbolDuplicateAvator.symbolType)
                {
                    isMatchedSymbol = true;
                    break;
                }
            }
            if (isMatchedSymbol)
            {
                continue;
            }

            // add case: generate duplicated symbol if there exist the same symbol on top card or bottom card; dec 16th
            bool isBottomDupSymbol = false;
            for (int j = 0; j < symbolList.Count; j++)
            {
                if (symbolList[j].GetComponent<Symbol>().symbolID == randomSymbolDuplicateAvator.symbolType)
                {
                    isBottomDupSymbol = true;
                    break;
                }
            }
            if (isBottomDupSymbol)
            {
                --i;
                // if top card has symbol duplicate then return, and continue iteration
                continue;
            }

            // second, create new symbol with the result and random choose id
            randomIndex = UnityEngine.Random.Range(0, eliminatePosList.Count);
            newCardGO = GenerateSymbolGOByID(randomSymbolDuplicateAvator.symbolType, eliminatePosList[randomIndex]);
            newCardGO.transform.position = eliminatePosList[randomIndex];
            eliminatePosList.RemoveAt(randomIndex);

            initSymbolState(newCardGO);            
            symbolList.Add(newCardGO);

            aiPreferMoveSymbolList.Add(newCardGO);

            aiSymbolMatchedList.Add(newCardGO.GetComponent<Symbol>());

            if (topDuplicateAvatorList != null)
            {
                for (int j = 0; j < topDuplicateAvatorList.Count; j++)
                {
                    if (topDuplicateAvatorList[j].symbolType == randomSymbolDuplicateAvator.symbolType)
                    {
                        symbolMatchedList.Add(newCardGO.GetComponent<Symbol>());

                        preferMoveSymbolList.Add(newCardGO);

                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Fills every free slot, one symbol per pass. When both duplicate lists are given, each slot
    /// flips a 50/50 coin for a side, and may take a duplicate from that side's list; otherwise it
    /// picks from the pool. Each placed symbol is then filed as a player match or an AI match by
    /// type.
    /// </summary>
    public void GenerateSymbolsFromPool_AiPVP_Temp(List<int> referCardRandomPool, bool shouldRemoveFromPool = true, List<SymbolDuplicateAvator> duplicateAvatorList = null,
        List<SymbolDuplicateAvator> opponentDuplicateAvatorList = null, bool isRecordMatched = false)
    {
        int randomPos, randomIndex;

        bool isDupTop = false;
        bool isDupBottom = false;

        // do generate created symbol -- add in dec 17th
        int createCount = symbolMaxNum - symbolList.Count;

        // add to ensure weird case combo may be empty
        int generatePos = -1;
        SymbolDuplicateAvator currentGenerateSymbolDuplicateAvator = null;

        GameObject newCardGO = null;
        for (int i = 0; i < createCount; i++)
        {
            isDupTop = false;
            isDupBottom = false;

            // split into two part: duplicated symbol and common symbol

            // phase 1: choose generate duplicate symbol from top or bottom if has percent 50% change to enter
            if (duplicateAvatorList != null && opponentDuplicateAvatorList != null)
            {
                // generate rate: 50% : 50%
                // condition 
                float randomPercent = UnityEngine.Random.Range(0, 1.0f);
                // For example, randomPercent 0.3 chooses the top list and 0.7 chooses the opponent
                // list.
                if (randomPercent <= 0.5f)
                {
                    // change to stable generate probility
                    isDupTop = SymbolFreshCalculator.IsDuplicatedTargetSymbol(battleData.percentDuplicateWhenSwitch) && duplicateAvatorList.Count > 0;
                    if (isDupTop && duplicateAvatorList.Count > 0)
                    {
                        // Uniform pick, removed from the list so it is not reused by a later slot.
                        generatePos = UnityEngine.Random.Range(0, duplicateAvatorList.Count);
                        currentGenerateSymbolDuplicateAvator = duplicateAvatorList[generatePos];
                        randomIndex = duplicateAvatorList[generatePos].symbolType;

                        // just remove in top
                        duplicateAvatorList.RemoveAt(generatePos);

                        // When the type is absent from the pool, the slot is retried. Each retry
                        // shrinks the duplicate list, so once the list is empty the Count check
                        // sends the slot to the pool branch.
                        if (shouldRemoveFromPool && !referCardRandomPool.Contains(randomIndex))
                        {
                            --i;
                            continue;
                        }

                    }
                    else
                    {
                        // Fallback when the duplicate check fails: a uniform pick from the pool,
                        // removed only in phase 2.
                        generatePos = UnityEngine.Random.Range(0, referCardRandomPool.Count);
                        randomIndex = referCardRandomPool[generatePos];
                    }
                }
                else
                {
                    isDupBottom = SymbolFreshCalculator.IsDuplicatedTargetSymbol(battleData.percentDuplicateWhenSwitch) && opponentDuplicateAvatorList.Count > 0;
                    if (isDupBottom && opponentDuplicateAvatorList.Count > 0)
                    {
                        generatePos = UnityEngine.Random.Range(0, opponentDuplicateAvatorList.Count);
                        currentGenerateSymbolDuplicateAvator = opponentDuplicateAvatorList[generatePos];
                        randomIndex = opponentDuplicateAvatorList[generatePos].symbolType;

                        // just remove in opponent
                        opponentDuplicateAvatorList.RemoveAt(generatePos);

                        if (shouldRemoveFromPool && !referCardRandomPool.Contains(randomIndex))
                        {
                            --i;
                            continue;
                        }

                    }
                    else
                    {
                        generatePos = UnityEngine.Random.Range(0, referCardRandomPool.Count);
                        randomIndex = referCardRandomPool[generatePos];
                    }                        
                }

            }
            else
            {
                // Without both duplicate lists, every slot is a plain pool pick.
                generatePos = UnityEngine.Random.Range(0, referCardRandomPool.Count);
                randomIndex = referCardRandomPool[generatePos];
            }            
            

            // phase 2: compare symbol exists on top or bottom card if not generate common symbol and remove from pool
            if (shouldRemoveFromPool)
            {
                // List.Remove drops one occurrence. With shouldRemoveFromPool false the pool is
                // left unchanged, so the same ID can come up again.
                referCardRandomPool.Remove(randomIndex);
            }

            // randompos  0 <= randompos <= eliminateposlist.Count (guaranteed by Logic of CreateCardEliminatePosList)
            randomPos = UnityEngine.Random.Range(0, eliminatePosList.Count);
            newCardGO = GenerateSymbolGOByID(randomIndex, eliminatePosList[randomPos]);
            newCardGO.transform.position = eliminatePosList[randomPos];
            eliminatePosList.RemoveAt(randomPos);

            initSymbolState(newCardGO);
            symbolList.Add(newCardGO);

            /* for mevb case, generate from duplicated symbol pool. Dec 17th */
            if (duplicateAvatorList != null && !isDupTop)
            {
                for (int j = 0; j < duplicateAvatorList.Count; j++)
                {
                    // if generationdone by duplicateinfo
                    if (duplicateAvatorList[j].symbolType == randomIndex)
                    {
                        currentGenerateSymbolDuplicateAvator = duplicateAvatorList[j];
                        isDupTop = true;
                        break;
                    }
                }
            }

            // Matches are filed only on cards whose index is above 0.
            if (isDupTop && cardIndex > 0)
            {
                symbolMatchedList.Add(newCardGO.GetComponent<Symbol>());
                preferMoveSymbolList.Add(newCardGO);
            }

            if (opponentDuplicateAvatorList != null && !isDupBottom)
            {
                for (int j = 0; j < opponentDuplicateAvatorList.Count; j++)
                {
                    // if generationdone by duplicateinfo
                    if (opponentDuplicateAvatorList[j].symbolType == randomIndex)
                    {
                        currentGenerateSymbolDuplicateAvator = opponentDuplicateAvatorList[j];
                        isDupBottom = true;
                        break;
                    }
                }
            }       

            // The AI-side filing follows the same cardIndex rule as the player side above.
            if (isDupBottom && cardIndex > 0)
            {
                aiSymbolMatchedList.Add(newCardGO.GetComponent<Symbol>());

                aiPreferMoveSymbolList.Add(newCardGO);
            }
        }        
    }

    /// <summary>
    /// Rebuilds the four match lists from scratch. Player matches are this card's symbols whose ID
    /// appears in the controller's symbolListA; AI matches are those whose ID appears on the
    /// opponent card. The Contains check adds each symbol once; for example, two ID-3 symbols in
    /// symbolListA still add this card's ID-3 symbol only once.
    /// </summary>
    public override void UpdateMatchedSymbol()
    {
        List<Symbol_AiPVP_2> m_Symbols = new List<Symbol_AiPVP_2>(8);
        for(int i = 0; i < symbolList.Count; i++)
        {
            m_Symbols.Add(symbolList[i].GetComponent<Symbol_AiPVP_2>());
        }

        // update matched symbols for left
        symbolMatchedList.Clear();
        preferMoveSymbolList.Clear();
        // The as cast requires the active controller to be a CardControllerAiPVP_2.
        CardControllerAiPVP_2 currCardController = BattleManager.Instance.cardController as CardControllerAiPVP_2;
        for (int i = 0; i < currCardController.symbolListA.Count; i++)
        {
            for (int j = 0; j < m_Symbols.Count; j++)
            {
                if (m_Symbols[j].symbolID == currCardController.symbolListA[i].GetComponent<Symbol_AiPVP_2>().symbolID && 
                    !symbolMatchedList.Contains(m_Symbols[j]))
                {
                    symbolMatchedList.Add(m_Symbols[j]);
                    preferMoveSymbolList.Add(m_Symbols[j].gameObject);
                }
            }
        }

        // update matched symbols for right
        aiSymbolMatchedList.Clear();
        aiPreferMoveSymbolList.Clear();
        NormalCardAiPVP_2 aiCrad = (BattleManager.Instance.cardController as CardControllerAiPVP_2).cardOpponent.GetComponent<NormalCardAiPVP_2>();
        for (int i = 0; i < aiCrad.symbolList.Count; i++)
        {
            for (int j = 0; j < m_Symbols.Count; j++)
            {
                if (m_Symbols[j].symbolID == aiCrad.symbolList[i].GetComponent<Symbol_AiPVP_2>().symbolID && 
                    !aiSymbolMatchedList.Contains(m_Symbols[j]))
                {
                    aiSymbolMatchedList.Add(m_Symbols[j]);
                    aiPreferMoveSymbolList.Add(m_Symbols[j].gameObject);
                }
            }
        }
    }

    /// <summary>
    /// Remove flying symbols from pool， disallow to rebirth these symbols
    /// </summary>
    public void RemoveFlyingSymbolsFromPool()
    {
        // Drops one pool occurrence per queued symbol, first the player queue and then the AI
        // queue, so queued IDs are not drawn again from the pool.
        for (int i = 0; i < candidateMovingSymbols.Count; i++)
            cardRandomPool.Remove(candidateMovingSymbols[i].GetComponent<Symbol>().symbolID);
        for (int i = 0; i < aiCandidateMovingSymbols.Count; i++)
            cardRandomPool.Remove(aiCandidateMovingSymbols[i].GetComponent<Symbol>().symbolID);
    }
}

/// <summary>
/// Plain data for a symbol placement: position, angle and a scale that defaults to 1.
/// </summary>
public class SymbolPos
{
    public Vector2 pos;
    public float angle;
    public float scale = 1;
}
