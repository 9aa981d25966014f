/*
 * Runs a helper buff that clears symbols for the caster. After a cast, a coroutine waits until the
 * card state controller is idle and every matched symbol is IDLE. It then picks up to activeTimes
 * symbols with ChooseUnluckySymbols and sets their symbolID to -1. Elimination starts from the
 * first chosen symbol, through the AI or the player card controller. The buff parameters object
 * holds the state shared by CastBuff, the coroutine and the selection: symbol lists, matched list,
 * AI flag and chosen list. A charge factor read at init reaches the card controller only when the
 * game-start event fires.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DobbleSkillActiveHelperBuff : DobbleSkillBuff
{
    /// <summary>
    /// Parsed from the first skill power parameter and passed to the card controller by
    /// InitInBattle.
    /// </summary>
    int chargeFactor;

    /// <summary>
    /// Comes from SetBuffParas, so CastBuff needs SetBuffParas called first; DestroyBuffEffect sets
    /// it back to null.
    /// </summary>
    DobbleSkillBuffParasActiveHelper _buffParas;

    /// <summary>
    /// Lets a repeated cast stop the earlier elimination coroutine before it starts a new one.
    /// </summary>
    Coroutine coroutineHandler;
    public override void InitDobbleSkillBuff(DobbleInBattle dobbleInBattle, DobbleSkill dobbleSkill)
    {
        base.InitDobbleSkillBuff(dobbleInBattle, dobbleSkill);
        chargeFactor = System.Convert.ToInt32(dobbleSkill.SkillProperty.powerParameters[0]);
        // DestroyBuffEffect removes this handler, so a later game start does not reach a torn-down
        // buff.
        BattleManager.Instance.onGameStarted += InitInBattle;
    }

    public void InitInBattle()
    {
        // The bool tells the card controller whether the factor belongs to the AI side; the AI
        // path first casts the controller to CardControllerAiPVP.
        if(dobbleSkill.IsAI){
            (BattleManager.Instance.cardController as CardControllerAiPVP).SetActiveHelperFacter(chargeFactor, true);
        }else{
            BattleManager.Instance.cardController.SetActiveHelperFacter(chargeFactor, false);
        }
    }
    public override void SetBuffParas(DobbleSkillBuffParas buffParas)
    {
        // The `as` cast leaves _buffParas null when a parameter object of another type is passed.
        _buffParas = buffParas as DobbleSkillBuffParasActiveHelper;
    }
    public override void CastBuff()
    {
        base.CastBuff();
        // Turns the skill on with these parameters; the coroutine turns it off one second after it
        // triggers elimination.
        dobbleSkill.ToggleCurrentSkills(true, _buffParas);

        if(coroutineHandler != null)
            StopCoroutine(coroutineHandler);
        coroutineHandler = StartCoroutine(CoroutineActiveEliminating(_buffParas.activeTimes));

    }

    public override void DestroyBuffEffect()
    {
        // Unsubscribes before the base cleanup so the game-start event no longer calls
        // InitInBattle.
        BattleManager.Instance.onGameStarted -= InitInBattle;
        
        base.DestroyBuffEffect();
        // Stops the elimination coroutine whatever step it has reached.
        StopAllCoroutines();
        _buffParas = null;
    }

    IEnumerator CoroutineActiveEliminating(int times)
    {
        var cardController = BattleManager.Instance.cardController;
        // CheckReadyEliminating returns true while the board is still busy, so this loop yields
        // one frame at a time until it is ready.
        while (CheckReadyEliminating())
        {
            yield return null;
        }
        cardController.SetEliminationVFXByActiveHelperPower(_buffParas,true);

        // In PVE the lists are read from the card controller at this moment and replace those in
        // the parameters; the card at index 1 supplies the matched list.
        if(BattleManager.Instance.currentGameModeEntity.currentGameMode == EGameMode.PVE)
        {
            _buffParas.symbolListA = BattleManager.Instance.cardController.symbolListA;
            _buffParas.symbolListB = BattleManager.Instance.cardController.symbolListB;
            _buffParas.matchedList = BattleManager.Instance.cardController.cardList[1].GetComponent<NormalCard>().symbolMatchedList;
        }

        // Selection runs on the current symbolIDs, so it has to happen before the loop below
        // overwrites the IDs with -1. For example, activeTimes 3 gives at most 3 symbols.
        _buffParas.toEliminateList = ChooseUnluckySymbols(_buffParas.activeTimes, _buffParas.symbolListA, _buffParas.symbolListB);

        //1.沒用過的圖案

        //2.和上方重複的圖案

        //3.和下方重複的圖案等 -在ChooseUnluckySymbol 裡面


        for(int i = 0; i < _buffParas.toEliminateList.Count; i++){
            _buffParas.toEliminateList[i].GetComponent<Symbol>().symbolID = -1;
        }

        // Needs at least one chosen symbol; an empty list throws ArgumentOutOfRangeException here.
        var firstSymbol = _buffParas.toEliminateList[0].GetComponent<Symbol>();
        if(_buffParas.isAi){
            (BattleManager.Instance.cardController as CardControllerAiPVP).AiTryToEliminateSymbol(firstSymbol);
            BattleManager.Instance.cardController.ActiveHelper(true, dobbleSkill.SkillProperty.castNumber);   // VFX
        }else{
            // Marks the symbol as clicked by the player before the player-side elimination call.
            firstSymbol.IsPlayerClicked = true;
            BattleManager.Instance.cardController.TryToEliminateSymbol(firstSymbol);
            BattleManager.Instance.cardController.ActiveHelper(false, dobbleSkill.SkillProperty.castNumber);   // VFX
        }

        // Keeps the skill toggled on for one second after elimination is triggered.
        yield return new WaitForSeconds(1f);
        dobbleSkill.ToggleCurrentSkills(false, null);

    }
    /// <summary>
    /// Classifies every symbol by where its ID occurs and fills up to nums picks. The largest group
    /// of IDs that occur in both lists is either left out or taken whole, and the rest comes from
    /// the queues in priority order. The result can hold fewer than nums symbols when every source
    /// runs out.
    /// </summary>
    public List<GameObject> ChooseUnluckySymbols(int nums, List<GameObject> symbolTopList, List<GameObject> symbolBottomList)
    {
        var chooseSymbols = new List<GameObject>();                                                  // 選中的symbol
        var symbolBottomList2 = new List<GameObject>();

        var uselessSymbols = new Queue();  //路人花圖                                                 // priority 0
        var interestingSymbols = new Queue(); //花圖有傳    比如：上方有圖案A, 但是下方沒有，挑他    //priority 1
        var newSymbols = new Queue();
        var needCombinnationSymbols = new List<Symbol>();

        var recordID = 0;    
        // Top pass: the first time an ID is seen it becomes Useless, and a repeat within the top
        // list makes it Interesting. Bottom pass: an ID already seen at the top becomes
        // InterestinglyUseful if it was Interesting, otherwise Useful; an ID found only at the
        // bottom gets no entry.
        Dictionary<int, SymbolValue> symbolDictionary = new Dictionary<int, SymbolValue>(8);

        for (var i = 0; i < symbolTopList.Count; i++)
        {
            recordID = symbolTopList[i].GetComponent<Symbol>().symbolID;

            // 先記錄完上方所有圖案
            if (symbolDictionary.ContainsKey(recordID))
                symbolDictionary[recordID] = SymbolValue.Interesting;
            else
                symbolDictionary.Add(recordID, SymbolValue.Useless);
        }
        // 下方的圖案要沒被記錄的話 就代表沒重複  // Useful
        for (var i = 0; i < symbolBottomList.Count; i++)
        {
            recordID = symbolBottomList[i].GetComponent<Symbol>().symbolID;
            // A bottom symbol with ID -100 still updates the classification but is left out of
            // totalList, so it can never be chosen.
            if(recordID != -100)
                symbolBottomList2.Add(symbolBottomList[i]);
            if (symbolDictionary.ContainsKey(recordID))
            {
                if (symbolDictionary[recordID] == SymbolValue.Interesting)  //有傳唷
                { 
                    symbolDictionary[recordID] = SymbolValue.InterestinglyUseful;
                }
                else
                {
                    symbolDictionary[recordID] = SymbolValue.Useful;
                }
            }
        }

        var totalList = new List<GameObject>();
        totalList.AddRange(symbolTopList);
        totalList.AddRange(symbolBottomList2);

        // Worked example: top IDs [1,2,2,3] and bottom IDs [3,4]. The top 1 goes to useless, both
        // 2s go to interesting, both 3s go to the combination list, and the bottom 4 goes to
        // newSymbols.
        for (var i = 0; i < totalList.Count; i++)
        {
            recordID = totalList[i].GetComponent<Symbol>().symbolID;
            // 判定要拿去用那個Queue
            if (symbolDictionary.ContainsKey(recordID))
            {
                if(symbolDictionary[recordID] == SymbolValue.Useless){   //路人
                    uselessSymbols.Enqueue(totalList[i].gameObject);
                }    //沒重複
                else if (symbolDictionary[recordID] == SymbolValue.Interesting)  //有他圖案(有用過、沒用過)   
                {
                    interestingSymbols.Enqueue(totalList[i].gameObject);
                }
                else if (symbolDictionary[recordID] == SymbolValue.Useful || symbolDictionary[recordID] == SymbolValue.InterestinglyUseful) // 上下有點重複          // 需要combine
                {
                    needCombinnationSymbols.Add(totalList[i].GetComponent<Symbol>());
                }
            }
            else
            {
                newSymbols.Enqueue(totalList[i].gameObject);        //對面都沒有用過
            }
        }
        // Groups the combination symbols by ID; in the example above this gives {3: [top 3, bottom
        // 3]}.
        var setValueDic = new Dictionary<int, List<GameObject>>();

        for (var i = 0; i < needCombinnationSymbols.Count; i++)
        {
            if (setValueDic.ContainsKey(needCombinnationSymbols[i].symbolID))
            {
                setValueDic[needCombinnationSymbols[i].symbolID].Add(needCombinnationSymbols[i].gameObject);
            }
            else
            {
                setValueDic[needCombinnationSymbols[i].symbolID] = new List<GameObject>();
                setValueDic[needCombinnationSymbols[i].symbolID].Add(needCombinnationSymbols[i].gameObject);
            }
        }

        // Finds the largest group, and a tie keeps the group enumerated first. With no groups,
        // maxQuantityCombo stays 0 and symbolCode stays -1.
        var maxQuantityCombo = 0;
        var symbolCode = -1;
        foreach (var kvp in setValueDic)
        {
            if (kvp.Value.Count > maxQuantityCombo)
            {
                maxQuantityCombo = kvp.Value.Count;
                symbolCode = kvp.Key;
            }
        }
        // The largest group has more members than nums, so it is skipped. Picks come from the
        // useless, then interesting, then new queues, and a pass that finds all three empty adds
        // nothing.
        if (nums < maxQuantityCombo)
        {
            //可以解的 < 需求數 
            for (int i = 0; i < nums; i++)
            {
                if (uselessSymbols.Count > 0 && uselessSymbols.Peek() != null)
                {
                    chooseSymbols.Add(uselessSymbols.Dequeue() as GameObject);
                }
                else if (interestingSymbols.Count > 0 && interestingSymbols.Peek() != null)
                {
                    chooseSymbols.Add(interestingSymbols.Dequeue() as GameObject);
                }
                else if (newSymbols.Count > 0 && newSymbols.Peek() != null)
                {
                    chooseSymbols.Add(newSymbols.Dequeue() as GameObject);
                }
            }
            foreach (KeyValuePair<int, List<GameObject>> kvp in setValueDic)
            {
                // Tops up from the other groups until nums is reached.
                if (kvp.Key != symbolCode && chooseSymbols.Count < nums)
                {
                    // A group strictly smaller than the remaining need is taken whole; otherwise
                    // only its first remaining-need members are taken.
                    if (nums - chooseSymbols.Count > kvp.Value.Count)
                    {
                        chooseSymbols.AddRange(kvp.Value);
                    }
                    else
                    {
                        chooseSymbols.AddRange(kvp.Value.GetRange(0, nums - chooseSymbols.Count));
                    }
                }
            }

        }
        else if (nums >= maxQuantityCombo)
        {
            // The largest group fits, so it is taken whole first, and then nums - maxQuantityCombo
            // more come from the queues. Example: nums 3 and a largest group of 2 give 2 group
            // symbols plus 1 queued symbol. With no groups, the lookup of key -1 throws
            // KeyNotFoundException.
            for (int i = 0; i < setValueDic[symbolCode].Count; i++)
            {
                chooseSymbols.Add(setValueDic[symbolCode][i].gameObject);
            }
            for (int i = 0; i < nums - maxQuantityCombo; i++)
            {
                if (uselessSymbols.Count > 0 && uselessSymbols.Peek() != null)
                {
                    chooseSymbols.Add(uselessSymbols.Dequeue() as GameObject);
                }
                else if (interestingSymbols.Count > 0 && interestingSymbols.Peek() != null)
                {
                    chooseSymbols.Add(interestingSymbols.Dequeue() as GameObject);
                }
                else if (newSymbols.Count > 0 && newSymbols.Peek() != null)
                {
                    chooseSymbols.Add(newSymbols.Dequeue() as GameObject);
                }
            }
            // Fills any remaining shortfall from the other groups, with the same whole-or-partial
            // rule as above.
            foreach (KeyValuePair<int, List<GameObject>> kvp in setValueDic)
            {
                if (kvp.Key != symbolCode && chooseSymbols.Count < nums)
                {
                    if (nums - chooseSymbols.Count > kvp.Value.Count)
                    {
                        chooseSymbols.AddRange(kvp.Value);
                    }
                    else
                    {
                        chooseSymbols.AddRange(kvp.Value.GetRange(0, nums - chooseSymbols.Count));
                    }
                }
            }
        }

        return chooseSymbols;
    }

    /// <summary>
    /// Returns false only when the state controller is IDLE, the matched list is non-empty and
    /// every matched symbol is IDLE. The AI path reads the state from CardStateControllerAiPVP_2.
    /// </summary>
    bool CheckReadyEliminating()
    {
        bool result = _buffParas.isAi ? (BattleManager.Instance.cardStateController as CardStateControllerAiPVP_2).ai_currentState != AiCardStates.IDLE : BattleManager.Instance.cardStateController.currentState != CardStateController.CardStates.IDLE;
        // An empty matched list keeps the result true, so the coroutine keeps waiting until
        // matches exist.
        result = _buffParas.matchedList.Count <= 0 || result;

        for(int i = 0; i < _buffParas.matchedList.Count; i++)
        {
            result = result || (_buffParas.matchedList[i].SymbolState != Symbol.ESymbolState.IDLE);
        }
        return result;
    }
}
