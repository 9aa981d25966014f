/*
 * Fills and updates one card's symbols in a battle where a player and an AI match against the same
 * cards. It keeps two parallel sets of matchable symbols: symbolMatchedList and
 * preferMoveSymbolList for the player side, and aiSymbolMatchedList and aiPreferMoveSymbolList for
 * the AI side. The generators draw symbol IDs from a shared ID pool or from duplicate-avator
 * lists. Each symbol goes on a free slot taken out of symbolLocalPositions, or on a recorded
 * eliminate position, and joins whichever side's lists its ID matches. The two collect methods
 * take matched symbols off the card and record their positions in eliminatePosList, which the
 * position-based generators later consume to refill it. The timer-info methods summarise this card
 * against the card below it.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class NormalCardAiPVP : NormalCard
{
    /// <summary>
    /// Mirror line used by AiAddDuplicatedSymbol. A new symbol's y becomes 2 * 11 - targetPos.y, so
    /// a target at y = 3 lands at y = 19 and one at y = 11 stays at 11.
    /// </summary>
    private const float AI_DEFAULT_POSITION_Y = 11;

    public bool isContainTrickSymbol;

    //匹配时Symbol的引用（即，在本牌堆中Match的Symbol）相比于Card，多了aiMatch和playerMatch之分。
    public List<Symbol> aiSymbolMatchedList = new List<Symbol>(8);

    /// <summary>
    /// GameObject counterpart of aiSymbolMatchedList. The generators fill the two together, and
    /// eliminating a symbol prunes it from both.
    /// </summary>
    public List<GameObject> aiPreferMoveSymbolList = new List<GameObject>(4);


    /// <summary>
    /// Assigns the AI-PVP symbol prefab only when none is set yet, so a subclass that assigns its
    /// own prefab before calling this keeps it. It then runs the base setup and empties both
    /// AI-side lists, so no AI matches carry over from an earlier deal on this card.
    /// </summary>
    public override void InitCard(BattleData _battleData, int _cardIndex)
    {
        if (symbolPrefab == null)
        {
            symbolPrefab = Resources.Load("Prefabs/symbol_AiPVP") as GameObject;
        }

        base.InitCard(_battleData, _cardIndex);

        aiPreferMoveSymbolList.Clear();
        aiSymbolMatchedList.Clear();
    }

    /// <summary>
    /// 依据重复率，随机生成相同的 与 不同的 Symbol
    /// </summary>
    /// <param name="referCardRandomPool"></param>
    /// <param name="shouldRemoveFromPool">在生成symbol之后，是否从cardRandomPool之中移除。</param>
    /// <param name="duplicateAvatorList"></param>
    /// <param name="isRecordMatched"></param>
    public override void GenerateSymbolsFromPool(List<int> referCardRandomPool,
        bool shouldRemoveFromPool = true, List<SymbolDuplicateAvator> duplicateAvatorList = null, bool isRecordMatched = false)
    {
        int symbolTempID;
        int symbolLocalPosIndex;

        bool shouldMatched = false;
        int duplicateSymbolArrayIndex = -1;
        SymbolDuplicateAvator tempDuplicateSymbolAvator = null;

        // Only the empty slots are filled. With symbolMaxNum 8 and 3 symbols already on the card,
        // 5 symbols are generated.
        int generateNum = symbolMaxNum - symbolList.Count;
        for (var i = 0; i < generateNum; ++i)
        {
            shouldMatched = false;

            //----- 生成重复索引 -----//
            if (duplicateAvatorList != null)
            {
                // When a duplicate list is given, each slot first asks SymbolFreshCalculator,
                // using battleData.percentDuplicateWhenSwitch, whether to copy a listed ID. The
                // chosen avator is removed from the list, so it is used at most once per call.
                shouldMatched = SymbolFreshCalculator.IsDuplicatedTargetSymbol(battleData.percentDuplicateWhenSwitch);

                if (shouldMatched && duplicateAvatorList.Count > 0)
                {
                    duplicateSymbolArrayIndex = Random.Range(0, duplicateAvatorList.Count);
                    tempDuplicateSymbolAvator = duplicateAvatorList[duplicateSymbolArrayIndex];

                    symbolTempID = duplicateAvatorList[duplicateSymbolArrayIndex].symbolType;
                    duplicateAvatorList.RemoveAt(duplicateSymbolArrayIndex);

                    // If the pool must stay in step but the chosen ID is no longer in it, the slot
                    // is retried through --i, so the number of placed symbols still equals
                    // generateNum. The avator stays consumed.
                    if (shouldRemoveFromPool && !referCardRandomPool.Contains(symbolTempID))
                    {
                        --i;
                        continue;
                    }
                }
                else
                {
                    // Otherwise a pool ID is drawn, and it is still flagged as matched if it
                    // equals any listed avator's symbolType.
                    duplicateSymbolArrayIndex = Random.Range(0, referCardRandomPool.Count);
                    symbolTempID = referCardRandomPool[duplicateSymbolArrayIndex];
                    shouldMatched = false;

                    for (int j = 0; j < duplicateAvatorList.Count; ++j)
                    {
                        if (duplicateAvatorList[j].symbolType == symbolTempID)
                        {
                            tempDuplicateSymbolAvator = duplicateAvatorList[j];
                            shouldMatched = true;
                            break;
                        }
                    }
                }
            }
            else
            {
                duplicateSymbolArrayIndex = Random.Range(0, referCardRandomPool.Count);
                symbolTempID = referCardRandomPool[duplicateSymbolArrayIndex];
            }

            //如果要求从Pool中移除，在这里Remove。
            if (shouldRemoveFromPool)
            {
                // List.Remove deletes only the first occurrence, so later slots in this call
                // cannot draw the same ID unless the pool held it twice.
                referCardRandomPool.Remove(symbolTempID);
            }


            //----- 生成位置 -----//
            symbolLocalPosIndex = Random.Range(0, symbolLocalPositions.Count);

            //----- 生成Symbol -----//
            GameObject symbolTemp = GenerateSymbolGOByID(symbolTempID, symbolLocalPositions[symbolLocalPosIndex]);
            // The used slot leaves symbolLocalPositions so no two symbols share a position. This
            // needs at least as many free positions as slots to fill.
            symbolLocalPositions.RemoveAt(symbolLocalPosIndex);

            initSymbolState(symbolTemp);

            symbolList.Add(symbolTemp);

            //添加可匹配的Symbol
            if (shouldMatched)
            {
                // Only cards with index 1 or 2 record player-side matches here. Other cards still
                // get the symbol, but with no match entry.
                if (cardIndex >= 1 && cardIndex <= 2) //Card #1 & #2
                {
                    symbolMatchedList.Add(symbolTemp.GetComponent<Symbol>());
                    preferMoveSymbolList.Add(symbolTemp);
                }
            }
        }
    }

    /// <summary>
    /// 从ReferCard对应的 Symbol List之中，按概率随机选出相匹配Symbol。生成时会跳过ReferCard的Symbol。
    /// </summary>
    /// <param name="matchPairNum">需要选出的组数。</param>
    /// <param name="weightPower">匹配权重倍数。</param>
    /// <param name="topDuplicateAvatorList">叠于自己上方的SymbolAvator。</param>
    /// <param name="opponentDuplicateAvatorList">玩家的SymbolAvator（用于生成 ai 的Prefer需要的）</param>
    /// <param name="referCardRandomPool">本牌被用到的ID池。在生成时，会从此列表中Remove被用到的ID。</param>
    /// <param name="shouldRemoveFromPool">在生成symbol之后，是否从Pool之中移除。</param>
    public void GenerateDuplicateSymbolsByWeights_AiPVP_ME(int matchPairNum, float weightPower, List<SymbolDuplicateAvator> topDuplicateAvatorList,
        List<SymbolDuplicateAvator> opponentDuplicateAvatorList, List<int> referCardRandomPool,
        bool shouldRemoveFromPool = true, List<Symbol> matchedList = null, bool isRecordMatched = false)
    {
        // A full card gets nothing. Otherwise up to Mathf.Min(matchPairNum,
        // topDuplicateAvatorList.Count) picks are made.
        if (symbolList.Count == symbolMaxNum)
        {
            return;
        }

        //----- 随机生成，本牌与ReferCard可相消的数据。-----//
        RandomSelector<SymbolDuplicateAvator> selector = new RandomSelector<SymbolDuplicateAvator>();

        for (int i = 0; i < topDuplicateAvatorList.Count; ++i)
        {
            // Weight is 1000 * duplicateNum^weightPower, truncated to int. With weightPower 2, an
            // avator with duplicateNum 3 gets 9000 and one with duplicateNum 1 gets 1000, so the
            // first is nine times as likely to be drawn.
            selector.AddOption(topDuplicateAvatorList[i], (int)(1000 * Mathf.Pow(topDuplicateAvatorList[i].duplicateNum, weightPower)));
        }

        int symbolLocalPosIndex;

        //相消的，或本牌已经出现的Symbol Avator.
        SymbolDuplicateAvator duplicateAvatorTemp = null;
        GameObject generatedSymbol = null;

        bool skipThis = false;

        for (int i = 0, n = Mathf.Min(matchPairNum, topDuplicateAvatorList.Count); i < n; ++i)
        {
            duplicateAvatorTemp = selector.RandomSelect();
            // Zeroing the drawn option's weight stops it from being drawn again in this call.
            selector.SetOptionWeight(duplicateAvatorTemp, 0);

            //如果要求从Pool中移除，在这里Remove。
            if (shouldRemoveFromPool)
            {
                // The ID leaves the pool before the skip checks below, so even a skipped pick can
                // no longer be drawn from the pool afterwards.
                referCardRandomPool.Remove(duplicateAvatorTemp.symbolType);
            }

            skipThis = false;

            //首先，不重复添加相消的Symbol。
            for (int j = 0, m = aiSymbolMatchedList.Count; j < m; ++j)
            {
                // An ID already in aiSymbolMatchedList ends this pick with no retry, so it uses up
                // one of the picks.
                if (aiSymbolMatchedList[j].symbolID == duplicateAvatorTemp.symbolType)
                {
                    skipThis = true;
                    break;
                }
            }

            if (skipThis)
            {
                continue;
            }

            //然后，不重复添加本牌已存在的,并跳过(让后面的位置向前补充)
            bool hasSymbolID = false;
            for (int j = 0; j < symbolList.Count; ++j)
            {
                if (symbolList[j].GetComponent<Symbol>().symbolID == duplicateAvatorTemp.symbolType)
                {
                    hasSymbolID = true;
                    break;
                }
            }

            if (hasSymbolID)
            {
                // An ID already on the card is retried through --i instead, so the pick is not
                // counted. Its weight is already zero, so a different avator is drawn next.
                --i;
                continue;
            }

            //----- 生成位置 -----//
            symbolLocalPosIndex = Random.Range(0, symbolLocalPositions.Count);

            //----- 生成Symbol -----//
            generatedSymbol = GenerateSymbolGOByID(duplicateAvatorTemp.symbolType, symbolLocalPositions[symbolLocalPosIndex]);
            symbolLocalPositions.RemoveAt(symbolLocalPosIndex);

            initSymbolState(generatedSymbol);

            symbolList.Add(generatedSymbol);

            // Every symbol placed by this method becomes a player-side match and preferred mover.
            symbolMatchedList.Add(generatedSymbol.GetComponent<Symbol>());
            preferMoveSymbolList.Add(generatedSymbol);

            if (opponentDuplicateAvatorList != null)
            {
                // If the opponent's list also holds this ID, the symbol is matchable by the AI too
                // and goes into both AI lists.
                for (int j = 0; j < opponentDuplicateAvatorList.Count; ++j)
                {
                    if (opponentDuplicateAvatorList[j].symbolType == duplicateAvatorTemp.symbolType)
                    {
                        aiSymbolMatchedList.Add(generatedSymbol.GetComponent<Symbol>());
                        aiPreferMoveSymbolList.Add(generatedSymbol);
                        break;
                    }
                }
            }

            // The first placed pick on card index 1 is published as the controller's matchIndex. A
            // retry through --i keeps i at 0, but a pick skipped by the aiSymbolMatchedList check
            // leaves matchIndex unchanged.
            if (i == 0 && cardIndex == 1)//第一个匹配ID。
            {
                BattleManager.Instance.cardController.matchIndex = duplicateAvatorTemp.symbolType;
            }
        }
    }

    /// <summary>
    /// Mirror of GenerateDuplicateSymbolsByWeights_AiPVP_ME for the AI side, with the opponent list
    /// as the first list parameter. Picks are weighted from opponentDuplicateAvatorList, and IDs
    /// already in symbolMatchedList are skipped. Each placed symbol joins the AI lists, and it
    /// joins the player lists only when topDuplicateAvatorList also holds its ID. This version
    /// never sets matchIndex.
    /// </summary>
    public void GenerateDuplicateSymbolsByWeights_AiPVP_AI(int matchPairNum, float weightPower, List<SymbolDuplicateAvator> opponentDuplicateAvatorList,
    List<SymbolDuplicateAvator> topDuplicateAvatorList, List<int> referCardRandomPool,
        bool shouldRemoveFromPool = true, List<Symbol> matchedList = null, bool isRecordMatched = false)
    {
        if (symbolList.Count == symbolMaxNum)
        {
            return;
        }

        //----- 随机生成，本牌与ReferCard可相消的数据。-----//
        RandomSelector<SymbolDuplicateAvator> selector = new RandomSelector<SymbolDuplicateAvator>();

        for (int i = 0; i < opponentDuplicateAvatorList.Count; ++i)
        {
            // Same weighting as the player version: 1000 * duplicateNum^weightPower, so higher
            // duplicate counts dominate more as weightPower grows.
            selector.AddOption(opponentDuplicateAvatorList[i], (int)(1000 * Mathf.Pow(opponentDuplicateAvatorList[i].duplicateNum, weightPower)));
        }

        int symbolLocalPosIndex;

        //相消的，或本牌已经出现的Symbol Avator.
        SymbolDuplicateAvator duplicateAvatorTemp = null;
        GameObject generatedSymbol = null;

        bool skipThis = false;

        for (int i = 0, n = Mathf.Min(matchPairNum, opponentDuplicateAvatorList.Count); i < n; ++i)
        {
            duplicateAvatorTemp = selector.RandomSelect();
            selector.SetOptionWeight(duplicateAvatorTemp, 0);
            //如果要求从Pool中移除，在这里Remove。
            if (shouldRemoveFromPool)
            {
                referCardRandomPool.Remove(duplicateAvatorTemp.symbolType);
            }


            skipThis = false;

            //首先，不重复添加相消的Symbol。
            for (int j = 0, m = symbolMatchedList.Count; j < m; ++j)
            {
                // The skip test here reads the player-side symbolMatchedList, the reverse of the
                // player version's check.
                if (symbolMatchedList[j].symbolID == duplicateAvatorTemp.symbolType)
                {
                    skipThis = true;
                    break;
                }
            }

            if (skipThis)
            {
                continue;
            }

            //然后，不重复添加本牌已存在的,并跳过(让后面的位置向前补充)
            bool hasSymbolID = false;
            for (int j = 0; j < symbolList.Count; ++j)
            {
                if (symbolList[j].GetComponent<Symbol>().symbolID == duplicateAvatorTemp.symbolType)
                {
                    hasSymbolID = true;
                    break;
                }
            }

            if (hasSymbolID)
            {
                // An ID already on the card is retried without being counted, as in the player
                // version.
                --i;
                continue;
            }

            //----- 生成位置 -----//
            symbolLocalPosIndex = Random.Range(0, symbolLocalPositions.Count);

            //----- 生成Symbol -----//
            generatedSymbol = GenerateSymbolGOByID(duplicateAvatorTemp.symbolType, symbolLocalPositions[symbolLocalPosIndex]);
            symbolLocalPositions.RemoveAt(symbolLocalPosIndex);

            initSymbolState(generatedSymbol);

            symbolList.Add(generatedSymbol);

            // Every symbol placed here is an AI-side match and preferred mover.
            aiPreferMoveSymbolList.Add(generatedSymbol);
            aiSymbolMatchedList.Add(generatedSymbol.GetComponent<Symbol>());

            // topDuplicateAvatorList may be null, in which case no player-side entries are added.
            if (topDuplicateAvatorList != null)
            {
                for (int j = 0; j < topDuplicateAvatorList.Count; ++j)
                {
                    if (topDuplicateAvatorList[j].symbolType == duplicateAvatorTemp.symbolType)
                    {
                        symbolMatchedList.Add(generatedSymbol.GetComponent<Symbol>());
                        preferMoveSymbolList.Add(generatedSymbol);
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// 从Card Pool里随机生成。
    /// </summary>
    /// <param name="referCardRandomPool"></param>
    /// <param name="shouldRemoveFromPool"></param>
    /// <param name="duplicateAvatorList"></param>
    /// <param name="opponentDuplicateAvatorList"></param>
    public void GenerateSymbolsFromPool_AiPVP(List<int> referCardRandomPool,
        bool shouldRemoveFromPool = true, List<SymbolDuplicateAvator> duplicateAvatorList = null,
        List<SymbolDuplicateAvator> opponentDuplicateAvatorList = null, bool isRecordMatched = false)
    {
        int symbolTempID;
        int symbolLocalPosIndex;

        bool shouldMatched = false;
        bool shouldMatched_2 = false;
        int duplicateSymbolArrayIndex = -1;
        SymbolDuplicateAvator tempDuplicateSymbolAvator = null;

        // As in GenerateSymbolsFromPool, only the empty slots are filled.
        int generateNum = symbolMaxNum - symbolList.Count;
        for (var i = 0; i < generateNum; ++i)
        {
            shouldMatched = false;
            shouldMatched_2 = false;
            //----- 生成重复索引 -----//
            if (duplicateAvatorList != null && opponentDuplicateAvatorList != null)
            {
                // When both lists are given, each slot picks a side at random: rand <= 0.5 tries
                // the player's list, otherwise the opponent's. Either branch falls back to a
                // random pool ID when the percent check fails or that list is empty.
                float rand = Random.Range(0.0f, 1.0f);
                if (rand <= 0.5)
                {
                    shouldMatched = SymbolFreshCalculator.IsDuplicatedTargetSymbol(battleData.percentDuplicateWhenSwitch);

                    if (shouldMatched && duplicateAvatorList.Count > 0)
                    {
                        duplicateSymbolArrayIndex = Random.Range(0, duplicateAvatorList.Count);
                        tempDuplicateSymbolAvator = duplicateAvatorList[duplicateSymbolArrayIndex];

                        symbolTempID = duplicateAvatorList[duplicateSymbolArrayIndex].symbolType;
                        duplicateAvatorList.RemoveAt(duplicateSymbolArrayIndex);

                        // If the copied ID has already left the pool, the slot is retried and the
                        // avator stays consumed.
                        if (shouldRemoveFromPool && !referCardRandomPool.Contains(symbolTempID))
                        {
                            --i;
                            continue;
                        }
                    }
                    else
                    {
                        duplicateSymbolArrayIndex = Random.Range(0, referCardRandomPool.Count);
                        symbolTempID = referCardRandomPool[duplicateSymbolArrayIndex];
                        shouldMatched = false;
                    }
                }
                else
                {
                    shouldMatched_2 = SymbolFreshCalculator.IsDuplicatedTargetSymbol(battleData.percentDuplicateWhenSwitch);

                    if (shouldMatched_2 && opponentDuplicateAvatorList.Count > 0)
                    {
                        duplicateSymbolArrayIndex = Random.Range(0, opponentDuplicateAvatorList.Count);
                        tempDuplicateSymbolAvator = opponentDuplicateAvatorList[duplicateSymbolArrayIndex];

                        symbolTempID = opponentDuplicateAvatorList[duplicateSymbolArrayIndex].symbolType;
                        opponentDuplicateAvatorList.RemoveAt(duplicateSymbolArrayIndex);

                        // Same retry rule for an ID copied from the opponent's list.
                        if (shouldRemoveFromPool && !referCardRandomPool.Contains(symbolTempID))
                        {
                            --i;
                            continue;
                        }
                    }
                    else
                    {
                        duplicateSymbolArrayIndex = Random.Range(0, referCardRandomPool.Count);
                        symbolTempID = referCardRandomPool[duplicateSymbolArrayIndex];
                        shouldMatched_2 = false;
                    }

                }


            }
            else
            {
                // Without both lists, IDs come straight from the pool. The scans below still tag
                // matches against whichever list is non-null.
                duplicateSymbolArrayIndex = Random.Range(0, referCardRandomPool.Count);
                symbolTempID = referCardRandomPool[duplicateSymbolArrayIndex];
            }

            //如果要求从Pool中移除，在这里Remove。
            if (shouldRemoveFromPool)
            {
                referCardRandomPool.Remove(symbolTempID);
            }


            //----- 生成位置 -----//
            symbolLocalPosIndex = Random.Range(0, symbolLocalPositions.Count);

            //----- 生成Symbol -----//
            GameObject symbolTemp = GenerateSymbolGOByID(symbolTempID, symbolLocalPositions[symbolLocalPosIndex]);
            symbolLocalPositions.RemoveAt(symbolLocalPosIndex);

            initSymbolState(symbolTemp);

            symbolList.Add(symbolTemp);


            // A symbol drawn for one side, or from the pool, is also checked against the other
            // side's list, so one symbol can be matchable by both player and AI. An avator removed
            // at selection is not found again, but its flag is already set.
            if (duplicateAvatorList != null && shouldMatched == false)
            {
                for (int j = 0; j < duplicateAvatorList.Count; ++j)
                {
                    if (duplicateAvatorList[j].symbolType == symbolTempID)
                    {
                        tempDuplicateSymbolAvator = duplicateAvatorList[j];
                        shouldMatched = true;
                        break;
                    }
                }
            }

            //添加可Player匹配的Symbol
            if (shouldMatched)
            {
                // Only cards with an index above 0 record matches.
                if (cardIndex > 0)
                {
                    symbolMatchedList.Add(symbolTemp.GetComponent<Symbol>());
                    preferMoveSymbolList.Add(symbolTemp);
                }
            }

            if (opponentDuplicateAvatorList != null && shouldMatched_2 == false)
            {
                for (int j = 0; j < opponentDuplicateAvatorList.Count; ++j)
                {
                    if (opponentDuplicateAvatorList[j].symbolType == symbolTempID)
                    {
                        tempDuplicateSymbolAvator = opponentDuplicateAvatorList[j];
                        shouldMatched_2 = true;
                        break;
                    }
                }
            }

            //添加可Ai匹配的Symbol
            if (shouldMatched_2)
            {
                if (cardIndex > 0)
                {
                    aiSymbolMatchedList.Add(symbolTemp.GetComponent<Symbol>());
                    aiPreferMoveSymbolList.Add(symbolTemp);
                }
            }
        }
    }

    //将牌列表中所有ID从卡池中删除
    public override void InitRandomPool()
    {
        // After base.InitRandomPool, one occurrence of each ID already on this card is removed
        // from cardRandomPool, so fresh symbols drawn from it differ from those shown.
        base.InitRandomPool();
        for (int i = 0; i < symbolList.Count; ++i)
        {
            cardRandomPool.Remove(symbolList[i].GetComponent<Symbol>().symbolID);
        }
    }

    /// <summary>
    /// 点击成功时，收集相应类型的symbol，放入消除symbol列表。
    /// </summary>
    /// <param name="symbol"></param>
    /// <param name="eliminateSymbolList"></param>
    public override void CollectMatchSymbols(Symbol symbol, List<GameObject> eliminateSymbolList,
        bool isTopCard = false, bool isColorMatched = false, bool isAllColorMatched = false, bool isExtraElimination = false, bool isPunch = false)
    {
        int unluckySymbolId = 0;
        if (isExtraElimination)
        {
            // An extra ID to eliminate is chosen from the clicked symbol's ID only when
            // isExtraElimination is set. Otherwise that test in the loop is off.
            unluckySymbolId = ChooseUnluckySymbolId(symbol.symbolID);
        }
        if (isPunch)
        {
            // Punch runs before the scan. This player path passes false and the AI path passes
            // true.
            Punch(symbol, false);
        }
        eliminateSymbolNumInThisCard = 0;
        Symbol_AiPVP tempSymbol;
        for (int i = 0; i < symbolList.Count; ++i)
        {
            tempSymbol = symbolList[i].GetComponent<Symbol_AiPVP>();

            // A symbol is taken if it has the clicked ID, has the same icon colour under either
            // colour flag, has the extra ID, or sits next to the clicked symbol under punch.
            if (tempSymbol.symbolID == symbol.symbolID ||
                (isColorMatched && tempSymbol.SymbolIconColor == symbol.SymbolIconColor) || (isExtraElimination && tempSymbol.symbolID == unluckySymbolId) ||
                (isPunch && IsAdjacent(tempSymbol, symbol)) || (isAllColorMatched && tempSymbol.SymbolIconColor == symbol.SymbolIconColor))
            {
                // Only active symbols that are IDLE, WRONGCLICKED or TIMESUP are taken. Trick
                // symbols go to CollectTrickSymbol(true) and stay in symbolList without being
                // counted.
                if ((tempSymbol.SymbolState == Symbol.ESymbolState.IDLE ||
                    tempSymbol.SymbolState == Symbol.ESymbolState.WRONGCLICKED || tempSymbol.SymbolState == Symbol.ESymbolState.TIMESUP) &&
                    tempSymbol.isActiveAndEnabled )
                {
                    //若是trick symbol
                    if (tempSymbol.symbolID == TrickManagerPVP.TRICK_SYMBOL_ID)
                    {
                        (tempSymbol as Symbol_AiPVP_2).CollectTrickSymbol(true);
                    }
                    else
                    {
                        ++eliminateSymbolNumInThisCard;

                        eliminateSymbolList.Add(tempSymbol.gameObject);
                        // For a colour match on a symbol that is not clickable and whose
                        // symbolRealPos.x is above -50, symbolRealPos is recorded instead of the
                        // transform position.
                        if (isColorMatched && !tempSymbol.IsClickable && tempSymbol.symbolRealPos.x > -50f)
                        {
                            eliminatePosList.Add(tempSymbol.symbolRealPos);
                        }
                        else
                        {
                            eliminatePosList.Add(tempSymbol.transform.position);
                        }

                        // With isTopCard set, the four match and prefer lists are left as they
                        // are, and only symbolList loses the symbol.
                        if (!isTopCard)
                        {
                            preferMoveSymbolList.Remove(tempSymbol.gameObject);
                            symbolMatchedList.Remove(tempSymbol);

                            aiPreferMoveSymbolList.Remove(tempSymbol.gameObject);
                            aiSymbolMatchedList.Remove(tempSymbol);
                        }

                        // Removing at i and stepping i back keeps the next symbol from being
                        // skipped. Removing index 2 of 5 shifts the old index 3 down to 2, which
                        // the loop then revisits.
                        symbolList.RemoveAt(i);

                        // ELIMINATING fails the state check above, so a later collect pass leaves
                        // this symbol alone.
                        tempSymbol.SymbolState = Symbol.ESymbolState.ELIMINATING;

                        --i;
                    }
                }
            }
            //在数组中画连线
            if (isPunch && IsAdjacent(tempSymbol, symbol))
            {
                // Under punch, a RiftLine prefab is instantiated for every adjacent symbol,
                // whether or not that symbol was taken, and placed at the midpoint between the two
                // symbols.
                GameObject riftLine = Resources.Load("Prefabs/RiftLine") as GameObject;
                riftLine = Object.Instantiate(riftLine) as GameObject;
                riftLine.transform.position = Vector3.Lerp(tempSymbol.transform.position, symbol.transform.position, 0.5f);
                float distance = Vector3.Distance(tempSymbol.transform.position, symbol.transform.position);

                //将波的线作为symbol的child，层级关系，置顶
                riftLine.transform.SetParent(symbol.transform);
                // Scale is 1.1 times the distance on every axis. Symbols 2 units apart give a
                // scale of 2.2.
                riftLine.transform.localScale = Vector3.one * distance * 1.1f;
                // The line's sprite takes the clicked symbol's sorting layer, set both by name and
                // by ID.
                riftLine.transform.FindChild("Image").GetComponent<SpriteRenderer>().sortingLayerName = symbol.SymbolSortingLayer;
                riftLine.transform.FindChild("Image").GetComponent<SpriteRenderer>().sortingLayerID = SortingLayer.NameToID(symbol.SymbolSortingLayer);

                //时间没暂停时，再显示
                riftLine.transform.right = symbol.transform.position - tempSymbol.transform.position;
                // The line is left inactive, with its right axis pointing from the adjacent symbol
                // towards the clicked one.
                riftLine.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Spawns a symbol with the ID of a random avator from the list, which must not be empty. It is
    /// created at Vector2.zero, and its world y is then mirrored about y = 11 from targetPos.y; x
    /// and z stay as spawned. The avator stays in the list. The symbol skips symbolLocalPositions
    /// and initSymbolState, and isDuplicated adds it only to the player-side symbolMatchedList.
    /// </summary>
    public Symbol AiAddDuplicatedSymbol(List<SymbolDuplicateAvator> duplicatedAvatorList, Vector2 targetPos, bool isDuplicated)
    {
        int randAvatorNum = Random.Range(0, duplicatedAvatorList.Count);
        var symbolObj = GenerateSymbolGOByID(duplicatedAvatorList[randAvatorNum].symbolType, Vector2.zero);

        var symbol = symbolObj.GetComponent<Symbol>();

        symbol.transform.position = new Vector3(symbol.transform.position.x, 2 * AI_DEFAULT_POSITION_Y - targetPos.y,
                symbol.transform.position.z);

        symbolList.Add(symbol.gameObject);

        if (isDuplicated)
        {
            symbolMatchedList.Add(symbol);
        }

        return symbol;
    }

    public void AiMoveSymbolBetweenCards(Symbol newSymbol, Vector2 targetPos)
    {
        // Hands the move to the symbol's own AiMoveBetweenCards with the target position.
        newSymbol.AiMoveBetweenCards(targetPos);
    }

    /// <summary>
    /// Builds a CardDataAvator for the AI from this card's symbols, ranked by
    /// SortSymbolByDuplicatePercent and compared with bottomCard's AI-side match list. An empty
    /// ranking makes the top duplicate value default to 1. The last eliminated count comes from the
    /// controller, which must be a CardControllerAiPVP for that read to work.
    /// </summary>
    public CardDataAvator CollectAiTimerInfo(NormalCardAiPVP bottomCard)
    {
        CardDataAvator cardDataAvator = new CardDataAvator();
        cardDataAvator.a = symbolList.Count;
        var sortedList = SymbolFreshCalculator.instance.SortSymbolByDuplicatePercent(symbolList);
        cardDataAvator.b = sortedList.Count;
        cardDataAvator.d = sortedList.Count == 0 ? 1 : sortedList[0].duplicateNum;
        cardDataAvator.Calculate_c_e(sortedList, bottomCard.aiSymbolMatchedList);
        cardDataAvator.CalculateLinkedNum(this);
        cardDataAvator.CalculateColorMostNum(this, bottomCard);
        cardDataAvator.lastEliminate = (BattleManager.Instance.cardController as CardControllerAiPVP).AiLastEliminatedSymbolNum;
        return cardDataAvator;
    }

    /// <summary>
    /// Player counterpart of CollectAiTimerInfo. It compares against bottomCard.symbolMatchedList
    /// and reads LastEliminatedSymbolNum instead.
    /// </summary>
    public CardDataAvator CollectPlayerTimerInfo(NormalCardAiPVP bottomCard)
    {
        CardDataAvator cardDataAvator = new CardDataAvator();
        cardDataAvator.a = symbolList.Count;
        var sortedList = SymbolFreshCalculator.instance.SortSymbolByDuplicatePercent(symbolList);
        cardDataAvator.b = sortedList.Count;
        cardDataAvator.d = sortedList.Count == 0 ? 1 : sortedList[0].duplicateNum;
        cardDataAvator.Calculate_c_e(sortedList, bottomCard.symbolMatchedList);
        cardDataAvator.CalculateLinkedNum(this);
        cardDataAvator.CalculateColorMostNum(this, bottomCard);
        cardDataAvator.lastEliminate = (BattleManager.Instance.cardController as CardControllerAiPVP).LastEliminatedSymbolNum;
        return cardDataAvator;
    }

 




    /// <summary>
    /// AI counterpart of CollectMatchSymbols. Taken Symbol components go into
    /// aiEliminateSymbolList, and the lists on both sides are always pruned. Punch gets true, trick
    /// symbols get CollectTrickSymbol(false), and only IDLE or WRONGCLICKED symbols are taken, so
    /// TIMESUP symbols stay.
    /// </summary>
    public void AiCollectMatchSymbols(Symbol matchedSymbol, List<Symbol> aiEliminateSymbolList, bool isColorMatched = false, bool isAllColorMatch = false, bool isExtraElimination =false, bool isPunch = false)
    {
        int unluckySymbolId = 0;
        if(isExtraElimination)
        {
            unluckySymbolId = ChooseUnluckySymbolId(matchedSymbol.symbolID);
        }
        if (isPunch)
        {
            Punch(matchedSymbol, true);
        }
        eliminateSymbolNumInThisCard = 0;
        Symbol_AiPVP tempSymbol;
        for (int i = 0; i < symbolList.Count; ++i)
        {
            tempSymbol = symbolList[i].GetComponent<Symbol_AiPVP>();

            if (tempSymbol.symbolID == matchedSymbol.symbolID ||
                (isColorMatched && tempSymbol.SymbolIconColor == matchedSymbol.SymbolIconColor) || (isExtraElimination && tempSymbol.symbolID == unluckySymbolId) ||
                (isPunch && IsAdjacent(tempSymbol, matchedSymbol)) || (isAllColorMatch && tempSymbol.SymbolIconColor == matchedSymbol.SymbolIconColor))
            {
                if (tempSymbol.SymbolState == Symbol.ESymbolState.IDLE ||
                    tempSymbol.SymbolState == Symbol.ESymbolState.WRONGCLICKED)
                {
                    if (tempSymbol.isActiveAndEnabled)
                    {
                        //若是trick symbol
                        if (tempSymbol.symbolID == TrickManagerPVP.TRICK_SYMBOL_ID)
                        {
                            (tempSymbol as Symbol_AiPVP_2).CollectTrickSymbol(false);
                        }
                        else
                        {
                            ++eliminateSymbolNumInThisCard;

                            aiEliminateSymbolList.Add(tempSymbol);
                            aiSymbolMatchedList.Remove(tempSymbol);
                            aiPreferMoveSymbolList.Remove(tempSymbol.gameObject);

                            symbolMatchedList.Remove(tempSymbol);
                            preferMoveSymbolList.Remove(tempSymbol.gameObject);

                            // Same position rule as the player path: symbolRealPos is used for a
                            // colour match on an unclickable symbol whose symbolRealPos.x is above
                            // -50.
                            if (isColorMatched && !tempSymbol.IsClickable && tempSymbol.symbolRealPos.x > -50f)
                            {
                                eliminatePosList.Add(tempSymbol.symbolRealPos);
                            }
                            else
                            {
                                eliminatePosList.Add(tempSymbol.transform.position);
                            }

                            // Removal with --i keeps the following symbol from being skipped, as
                            // in CollectMatchSymbols.
                            symbolList.RemoveAt(i);

                            tempSymbol.SymbolState = Symbol.ESymbolState.ELIMINATING;

                            --i;
                        }
                    }
                }

            }
            // Rift lines are built exactly as in the player path, as children of the matched
            // symbol and left inactive.
            if (isPunch && IsAdjacent(tempSymbol, matchedSymbol))
            {
                GameObject riftLine = Resources.Load("Prefabs/RiftLine") as GameObject;
                riftLine = Object.Instantiate(riftLine) as GameObject;
                riftLine.transform.position = Vector3.Lerp(tempSymbol.transform.position, matchedSymbol.transform.position, 0.5f);
                float distance = Vector3.Distance(tempSymbol.transform.position, matchedSymbol.transform.position);

                //将波的线作为symbol的child，层级关系，置顶
                riftLine.transform.SetParent(matchedSymbol.transform);
                riftLine.transform.localScale = Vector3.one * distance * 1.1f;
                riftLine.transform.FindChild("Image").GetComponent<SpriteRenderer>().sortingLayerName = matchedSymbol.SymbolSortingLayer;
                riftLine.transform.FindChild("Image").GetComponent<SpriteRenderer>().sortingLayerID = SortingLayer.NameToID(matchedSymbol.SymbolSortingLayer);

                //时间没暂停时，再显示
                riftLine.transform.right = matchedSymbol.transform.position - tempSymbol.transform.position;
                riftLine.SetActive(false);
            }
        }
    }



    /// <summary>
    /// Refills one slot. InitRandomPool refreshes cardRandomPool without the IDs already on the
    /// card, and a random remaining ID is spawned at the first recorded eliminate position, which
    /// is then consumed. It needs a non-empty pool and at least one recorded position, so call it
    /// once per slot to be refilled.
    /// </summary>
    public void AiGenerateSymbolsByEliminatePosList()
    {
        InitRandomPool();

        int id = cardRandomPool[Random.Range(0, cardRandomPool.Count)];

        GameObject temp = GenerateSymbolGOByID(id, eliminatePosList[0]);
        // The recorded position is also applied as the world position, overriding whatever
        // GenerateSymbolGOByID set.
        temp.transform.position = eliminatePosList[0];

        eliminatePosList.RemoveAt(0);

        initSymbolState(temp);
        symbolList.Add(temp);
    }

    /// <summary>
    /// Copies another card's layout type and capacity, then each symbol's ID, local position, scale
    /// and rotation, removing each copied ID from referCardRandomPool. Slots taken by copied
    /// symbols are dropped from the freshly generated symbolLocalPositions. The match and prefer
    /// lists for both sides are then rebuilt on this card's new symbols.
    /// </summary>
    public void GenerateSymbolsByAnotherCard(NormalCardAiPVP anotherCard, List<int> referCardRandomPool)
    {
        cardPosType = anotherCard.cardPosType;
        symbolMaxNum = anotherCard.symbolMaxNum;

        symbolLocalPositions = SymbolPosCalculator.GeneratePosByType(cardPosType, cardRadius,
                symbolMaxNum, innerVList);

        GameObject temp = null;
        int symbolTemplateID = -1;
        for (int i = 0; i < anotherCard.symbolList.Count; ++i)
        {
            symbolTemplateID = anotherCard.symbolList[i].GetComponent<Symbol>().symbolID;
            temp = GenerateSymbolGOByID(symbolTemplateID, anotherCard.symbolList[i].transform.localPosition);
            temp.transform.localScale = anotherCard.symbolList[i].transform.localScale;
            temp.transform.localRotation = anotherCard.symbolList[i].transform.localRotation;

            initSymbolState(temp);

            referCardRandomPool.Remove(symbolTemplateID);

            symbolList.Add(temp);

            for (int j = 0; j < symbolLocalPositions.Count; ++j)
            {
                // Positions count as equal when both x and y differ by at most 0.001. Every such
                // slot is removed, and --j rechecks the entry shifted into its place.
                if (Mathf.Abs(symbolLocalPositions[j].x - anotherCard.symbolList[i].transform.localPosition.x) <= 0.001f)
                {
                    if (Mathf.Abs(symbolLocalPositions[j].y - anotherCard.symbolList[i].transform.localPosition.y) <= 0.001f)
                    {
                        symbolLocalPositions.RemoveAt(j);
                        --j;
                    }
                }
            }
        }

        // Lists are rebuilt by symbolID, not by object. For each entry in the other card's list,
        // every symbol here with that ID is added, so duplicate entries there give duplicate
        // entries here.
        for (int i = 0; i < anotherCard.symbolMatchedList.Count; ++i)
        {
            for (int j = 0; j < symbolList.Count; ++j)
            {
                Symbol symbolTemp = symbolList[j].GetComponent<Symbol>();
                if (symbolTemp.symbolID == anotherCard.symbolMatchedList[i].symbolID)
                {
                    symbolMatchedList.Add(symbolTemp);
                }
            }
        }

        for (int i = 0; i < anotherCard.preferMoveSymbolList.Count; ++i)
        {
            for (int j = 0; j < symbolList.Count; ++j)
            {
                Symbol symbolTemp = symbolList[j].GetComponent<Symbol>();
                if (symbolTemp.symbolID == anotherCard.preferMoveSymbolList[i].GetComponent<Symbol>().symbolID)
                {
                    preferMoveSymbolList.Add(symbolTemp.gameObject);
                }
            }
        }

        //-- Ai & Player 共用Card代码，因此也要复制。
        for (int i = 0; i < anotherCard.aiSymbolMatchedList.Count; ++i)
        {
            for (int j = 0; j < symbolList.Count; ++j)
            {
                Symbol symbolTemp = symbolList[j].GetComponent<Symbol>();
                if (symbolTemp.symbolID == anotherCard.aiSymbolMatchedList[i].symbolID)
                {
                    aiSymbolMatchedList.Add(symbolTemp);
                }
            }
        }

        for (int i = 0; i < anotherCard.aiPreferMoveSymbolList.Count; ++i)
        {
            for (int j = 0; j < symbolList.Count; ++j)
            {
                Symbol symbolTemp = symbolList[j].GetComponent<Symbol>();
                if (symbolTemp.symbolID == anotherCard.aiPreferMoveSymbolList[i].GetComponent<Symbol>().symbolID)
                {
                    aiPreferMoveSymbolList.Add(symbolTemp.gameObject);
                }
            }
        }
    }

    /// <summary>
    /// 按照参考引用的权重来生成Symbol的Duplicate ID。
    /// </summary>
    /// <param name="weightPower"></param>
    /// <param name="referDuplicateAvatorList"></param>
    /// <param name="referCardRandomPool"></param>
    /// <param name="shouldRemoveFromPool"></param>
    /// <returns></returns>
    public int GenerateDuplicateSymbolIDByWeights(float weightPower, List<SymbolDuplicateAvator> referDuplicateAvatorList,
        List<int> referCardRandomPool, bool shouldRemoveFromPool = true)
    {
        SymbolDuplicateAvator avator = null;

        // Weights are 1000 * duplicateNum^weightPower. Each drawn option is zeroed and the draw
        // repeats until its symbolType is still in referCardRandomPool, so the list needs at least
        // one such avator. The chosen ID leaves the pool only when shouldRemoveFromPool is set.
        RandomSelector<SymbolDuplicateAvator> selector = new RandomSelector<SymbolDuplicateAvator>();

        for (int i = 0; i < referDuplicateAvatorList.Count; ++i)
        {
            selector.AddOption(referDuplicateAvatorList[i], (int)(1000 * Mathf.Pow(referDuplicateAvatorList[i].duplicateNum, weightPower)));
        }

        do
        {
            avator = selector.RandomSelect();
            selector.SetOptionWeight(avator, 0);
        } while (!referCardRandomPool.Contains(avator.symbolType));

        if (shouldRemoveFromPool)
        {
            referCardRandomPool.Remove(avator.symbolType);
        }

        return avator.symbolType;
    }

    virtual public int GenerateSymbolIDFromRandomPool(List<int> referCardRandomPool, bool shouldRemoveFromPool = true)
    {
        var index = -1;
        var generatedID = -1;

        // Uniform pick from the pool, which must not be empty. Removal is by index, so exactly the
        // drawn entry goes even if its ID appears more than once.
        index = Random.Range(0, referCardRandomPool.Count);
        generatedID = referCardRandomPool[index];

        if (shouldRemoveFromPool)
        {
            referCardRandomPool.RemoveAt(index);
        }

        return generatedID;
    }

    /// <summary>
    /// Spawns one symbol per ID in referList, each at a random remaining eliminatePosList position
    /// with z forced to -1, consuming that position. eliminatePosList needs at least
    /// referList.Count entries. A symbol joins the player lists if topCard shows its ID, and the AI
    /// lists if opponentCard shows it.
    /// </summary>
    public virtual void GenerateSymbolsByIDList(List<int> referList, NormalCardAiPVP topCard, NormalCardAiPVP opponentCard,
        bool shouldRemoveFromPool = true)
    {
        GameObject symbolTemp = null;

        for (int i = 0; i < referList.Count; ++i)
        {
            symbolTemp = GenerateSymbolGOByID(referList[i], Vector3.zero);
            int index = Random.Range(0, eliminatePosList.Count);
            symbolTemp.transform.position = new Vector3(eliminatePosList[index].x, eliminatePosList[index].y, -1f);
            eliminatePosList.RemoveAt(index);


            initSymbolState(symbolTemp);

            symbolList.Add(symbolTemp);

            for (var j = 0; j < topCard.symbolList.Count; j++)
            {
                if (referList[i] == topCard.symbolList[j].GetComponent<Symbol>().symbolID)
                {
                    symbolMatchedList.Add(symbolTemp.GetComponent<Symbol>());
                    preferMoveSymbolList.Add(symbolTemp);
                    break;
                }
            }

            for (var k = 0; k < opponentCard.symbolList.Count; k++)
            {
                if (referList[i] == opponentCard.symbolList[k].GetComponent<Symbol>().symbolID)
                {
                    aiSymbolMatchedList.Add(symbolTemp.GetComponent<Symbol>());
                    aiPreferMoveSymbolList.Add(symbolTemp);
                    break;
                }
            }
        }
    }


    //整个牌组的构成
    public override string ToString()
    {
        // Appends the IDs in aiSymbolMatchedList to the base text. For IDs 3 and 7 the tail reads
        // ", matched: {3, 7}." Dropping two characters removes the ", " left after the last ID,
        // and with no AI matches only "." is added.
        var sb = new StringBuilder(100);
        sb.Append(base.ToString());

        if (aiSymbolMatchedList.Count > 0)
        {
            sb.Append(", matched: {");
            for (var i = 0; i < aiSymbolMatchedList.Count; ++i)
            {
                sb.Append(aiSymbolMatchedList[i].GetComponent<Symbol>().symbolID);
                sb.Append(", ");
            }
            sb.Remove(sb.Length - 2, 2);
            sb.Append("}");
        }

        sb.Append(".");

        return sb.ToString();
    }
}
