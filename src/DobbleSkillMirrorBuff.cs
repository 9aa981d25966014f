/*
 * Replaces symbols on a card with copies of other symbols and shows bubble effects.
 * ActivityMirrorSkill gets a mirror list from SymbolCalculateUtilNew, makes hidden clones on the
 * bottom card in place of the first origin symbols, and records the new, old and copied symbols in
 * three parallel lists. GenerateVFX then reveals one swap per frame and, after a delay, returns
 * the old symbols to the symbol pool. CastBuff and DestroyBuffEffect only run the base behavior.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class DobbleSkillMirrorBuff : DobbleSkillBuff
{
    /// <summary>
    /// Seconds each bubble lives, and also the wait before the old symbols go to the pool.
    /// </summary>
    const float destroy_time = 2.0f;

    const float wait_duration = 0.1f;

    List<GameObject> bubbleVFXList = new List<GameObject>();
    GameObject bubbleVFX;
    /// <summary>
    /// Null when the passed parameters are not a DobbleSkillBuffParasMirror; ActivityMirrorSkill
    /// then returns at once.
    /// </summary>
    DobbleSkillBuffParasMirror _buffParas;

    /// <summary>
    /// Parallel lists: entry i of each describes the same swap, meaning the clone, the symbol it
    /// replaces and the symbol it copies.
    /// </summary>
    List<Symbol> newSymbols = new List<Symbol>();
    List<Symbol> oldSymbols = new List<Symbol>();
    List<Symbol> copiedSymbols = new List<Symbol>();

    public DobbleSkillMirrorBuff() {}

    public override void InitDobbleSkillBuff(DobbleInBattle dobbleInBattle, DobbleSkill dobbleSkill)
    {
        base.InitDobbleSkillBuff(dobbleInBattle, dobbleSkill);

        bubbleVFX = dobbleInBattle.mirrorBubble;
    }

    public override void SetBuffParas(DobbleSkillBuffParas buffParas)
    {
        _buffParas = buffParas as DobbleSkillBuffParasMirror;
    }

    public override void CastBuff()
    {
        base.CastBuff();
    }

    public override void DestroyBuffEffect()
    {
        base.DestroyBuffEffect();
    }

    void ActivityMirrorSkill()
    {
        if (_buffParas == null)
        {
            return;
        }

        dobbleSkill.PRIMITIVE_ENTER_EFFECT();

        // Only the IDs of the matched symbols are passed on to GetMirrorList.
        int[] matchedSymbolIDs = new int[_buffParas.matchedList.Count];
        for (int i = 0; i < matchedSymbolIDs.Length; i++)
        {
            matchedSymbolIDs[i] = _buffParas.matchedList[i].symbolID;
        }

        List<GameObject> symbolList = SymbolCalculateUtilNew.Instance.GetMirrorList(
            _buffParas.copiedSymbols, matchedSymbolIDs, ESymbolUtilOrder.DESCENDING);

        // The swap count is the smaller of the top card's symbol count and the first power
        // parameter; for example, 8 symbols and a parameter of 3 give 3. symbolList and
        // originSymbols must each hold at least that many entries.
        int symbolNumber = Mathf.Min(
            BattleManager.Instance.battleData.upCardSymbolNum, Convert.ToInt32(dobbleSkill.SkillProperty.powerParameters[0]));

        GameObject clone = null;
        Symbol spawnSymbol = null;
        Symbol targetSymbol = null;
        for (int i = 0; i < symbolNumber; i++)
        {
            //step2: replace target symbol to top card
            targetSymbol = _buffParas.originSymbols[i].GetComponent<Symbol>();
            spawnSymbol = symbolList[i].GetComponent<Symbol>();
            // The clone takes the copied symbol's ID but the replaced symbol's position, card
            // index and sorting layers, and then the same parent and transform.
            clone = _buffParas.bottomCard.GenerateSymbolGOByID(
                spawnSymbol.symbolID,
                targetSymbol.transform.localPosition,
                targetSymbol.cardIndex,
                targetSymbol.SymbolSortingLayer,
                targetSymbol.VFXSortingLayer
            );
            clone.transform.parent = targetSymbol.transform.parent;
            clone.transform.position = targetSymbol.transform.position;
            clone.transform.localScale = targetSymbol.transform.localScale;
            clone.transform.localRotation = targetSymbol.transform.localRotation;

            // Kept hidden until GenerateVFX reveals it together with its bubble.
            clone.gameObject.SetActive(false);

            //step5: add
            newSymbols.Add(clone.GetComponent<Symbol>());
            oldSymbols.Add(targetSymbol);
            copiedSymbols.Add(spawnSymbol);

            // The clone takes the old entry's slot, so originSymbols keeps its order and length.
            _buffParas.originSymbols.RemoveAt(i);
            _buffParas.originSymbols.Insert(i, clone.gameObject);
        }

        // Called once, after every slot holds its clone.
        _buffParas.bottomCard.UpdateMatchedSymbol();

        StartCoroutine(GenerateVFX(symbolNumber));
    }

    IEnumerator GenerateVFX(int num)
    {
        // There is nothing to show if no swap was recorded or the parameters were cleared.
        if (newSymbols.Count <= 0 || oldSymbols.Count <= 0
            || copiedSymbols.Count <= 0 || _buffParas == null)
        {
            yield break;
        }

        GameObject bubble = null;

        for(int i = 0; i < num; i++)
        {
            bubble = Instantiate(bubbleVFX);
            bubble.transform.SetParent(dobbleInBattle.transform);
            bubble.transform.position = copiedSymbols[i].transform.position;
            // Bubble scale depends on the caster: for the player, the copied symbol's bubble is
            // 0.45 of its scale and the new symbol's is full size; for the AI it is the other way
            // round.
            bubble.transform.localScale = copiedSymbols[i].transform.localScale * (_buffParas.isAi ? 1.0f : 0.45f);
            bubbleVFXList.Add(bubble);
            // Each bubble destroys itself after destroy_time, and the later loop destroys whatever
            // is still in bubbleVFXList.
            Destroy(bubble, destroy_time);

            bubble = Instantiate(bubbleVFX);
            bubble.transform.SetParent(dobbleInBattle.transform);
            bubble.transform.position = newSymbols[i].transform.position;
            bubble.transform.localScale = newSymbols[i].transform.localScale * (_buffParas.isAi ? 0.45f : 1.0f);
            bubbleVFXList.Add(bubble);
            Destroy(bubble, destroy_time);

            oldSymbols[i].DestroyWithSpiral();
            newSymbols[i].gameObject.SetActive(true);
            newSymbols[i].SymbolState = Symbol.ESymbolState.IDLE;
            newSymbols[i].SetBattleConfigs();

            // One swap is shown per frame.
            yield return null;
        }

        // Input comes back as soon as all the swaps are shown, before the old symbols are cleaned
        // up.
        GlobleStateController.instance.currentState = GlobleStateController.GameStates.ENABLE_INPUT;

        dobbleSkill.PRIMITIVE_QUIT_EFFECT();

        // Waits destroy_time before the old symbols are moved away.
        yield return new WaitForSeconds(destroy_time);

        for (int i = 0; i < oldSymbols.Count; i++)
        {
            // Old symbols are placed under the symbol pool and hidden, not destroyed.
            oldSymbols[i].transform.SetParent(BattleManager.Instance.symbolPool.transform);
            oldSymbols[i].gameObject.SetActive(false);
        }

        for (int i = 0; i < bubbleVFXList.Count; i++)
        {
            Destroy(bubbleVFXList[i]);
        }

        bubbleVFXList.Clear();

        // Clearing the three lists readies them for the next activation.
        copiedSymbols.Clear();
        newSymbols.Clear();
        oldSymbols.Clear();
    }
}
