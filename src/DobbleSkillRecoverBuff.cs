/*
 * Replaces up to convertN symbols from each of two ordered symbol lists with new symbols, and
 * plays a black-hole and spiral effect over the swap. CastBuff starts ConditionalCast. If the
 * cards are busy and the caster is not the AI, ConditionalCast first spawns black holes at random
 * card positions through StartBH, then waits for the idle state and calls CalculateList.
 * CalculateList picks the old symbols, builds inactive replacements index-aligned in newSymbols,
 * and hands off to BHFromPos (holes fly onto the symbols) or BHFromNoWhere (holes appear on them).
 * Both stages spiral the old symbols out, show the replacements after spiral_time, return the old
 * symbols to the pool, and release input and the skill toggle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DobbleSkillRecoverBuff : DobbleSkillBuff
{
    /// <summary>
    /// Spiral strength is lerped between these two bounds over spiral_time in UpdateSpiralShader.
    /// </summary>
    private const float spiralStrengthMin = 0.0f;
    private const float spiralStrengthMax = 2.0f;
    private const float sprialWholeTime = 0.6f;
    private const float singleSymbolWaitDuration = 0.06f;
    private const float generateWaitTime = 0.5f;
    private const float blackHoleDestroyTime = 1.5f;
    /// <summary>
    /// BHFromPos shifts each path's second control point by move_offset and tweens each hole for
    /// move_time seconds.
    /// </summary>
    private const float move_offset = 1.5f;
    private const float move_time = 0.3f;
    private const float tween_interval = 0.05f;
    /// <summary>
    /// Length of the spiral shader ramp, and the delay before each replacement symbol is shown.
    /// </summary>
    private const float spiral_time = 0.6f;

    private int recoverOffset;
    /// <summary>
    /// Count kept from each ordered list, so up to twice this many symbols are replaced.
    /// </summary>
    private int convertN;
    /// <summary>
    /// Null when SetBuffParas receives another parameter type, in which case CalculateList restores
    /// input and returns.
    /// </summary>
    private DobbleSkillBuffParasRecover _buffParas;
    /// <summary>
    /// Symbols to replace: the kept head of the first ordered list followed by that of the second;
    /// entry i lines up with newSymbols[i].
    /// </summary>
    private List<Symbol> oldSymbolList;
    /// <summary>
    /// Replacements are created inactive in CalculateList, kept parallel to oldSymbolList, and
    /// shown by DelaySetNewSymbolActive.
    /// </summary>
    private List<GameObject> newSymbols = new List<GameObject>();
    /// <summary>
    /// Pool of black-hole effects reused by GetBH; DestroyBuffEffect destroys every entry.
    /// </summary>
    private List<DobbleSkillRecoverBlackholeCtrl> blackHoles = new List<DobbleSkillRecoverBlackholeCtrl>();

    private bool isRecoverContainOppoMatch = false;
    private int targetSymbolId;

    /// <summary>
    /// Holes that StartBH spawned on card 0 and card 1; BHFromPos sends old symbol i below convertN
    /// to topVfxList[i] and the rest to bottomVfxList[i - convertN].
    /// </summary>
    private List<DobbleSkillRecoverBlackholeCtrl> topVfxList = new List<DobbleSkillRecoverBlackholeCtrl>();
    private List<DobbleSkillRecoverBlackholeCtrl> bottomVfxList = new List<DobbleSkillRecoverBlackholeCtrl>();
    private string topSymbolSortingLayer = string.Empty;
    private string bottomSymbolSortingLayer = string.Empty;

    public override void InitDobbleSkillBuff(DobbleInBattle dobbleInBattle, DobbleSkill dobbleSkill)
    {
        base.InitDobbleSkillBuff(dobbleInBattle, dobbleSkill);
        // Both values are read from the first power parameter.
        this.recoverOffset = System.Convert.ToInt32(dobbleSkill.SkillProperty.powerParameters[0]);
        this.convertN = System.Convert.ToInt32(dobbleSkill.SkillProperty.powerParameters[0]);
    }

    public override void SetBuffParas(DobbleSkillBuffParas buffParas)
    {
        // The `as` cast yields null for any other parameter type.
        this._buffParas = buffParas as DobbleSkillBuffParasRecover;
    }

    public override void CastBuff()
    {
        base.CastBuff();
        // Cleared here because StartBH appends to these lists and BHFromPos indexes them from
        // zero.
        topVfxList.Clear();
        bottomVfxList.Clear();

        StartCoroutine(ConditionalCast());
    }

    public override void DestroyBuffEffect()
    {
        base.DestroyBuffEffect();
        // Stops any running cast stage before its pooled holes are destroyed below.
        StopAllCoroutines();
        foreach (var item in blackHoles)
        {
            GameObject.Destroy(item.gameObject);
        }
        blackHoles.Clear();
        newSymbols.Clear();
        if (_buffParas != null)
        {
            _buffParas = null;
        }
    }

    /// <summary>
    /// Polls once per frame until the card state is idle, then runs ActivityConvertSkill with
    /// convertN.
    /// </summary>
    private IEnumerator WaitForIdle()
    {
        while (!BattleManager.Instance.cardStateController.CheckIdle())
        {
            yield return null;
        }
        ActivityConvertSkill(convertN);
    }

    /// <summary>
    /// Same selection and replacement steps as CalculateList, ending in GenerateSprialAnimation
    /// rather than in a choice of black-hole stage.
    /// </summary>
    private void ActivityConvertSkill(int targetN)
    {
        MonoSingleton<GlobleStateController>.instance.currentState = GlobleStateController.GameStates.DISABLE_INPUT;
        if (_buffParas == null || MonoSingleton<DobbleInBattle>.instance.IsSkillEffectProcess())
        {
            MonoSingleton<GlobleStateController>.instance.currentState = GlobleStateController.GameStates.ENABLE_INPUT;
            return;
        }
        dobbleSkill.ToggleCurrentSkills(true, _buffParas);
        if (dobbleSkill.IsAI)
        {
            targetSymbolId = ((CardControllerAiPVP_2)BattleManager.Instance.cardController).AiChooseTargetSymbolId();
            oldSymbolList = ((CardControllerAiPVP_2)BattleManager.Instance.cardController).AiGetSymbolListOrderingByCountAsc(true);
            while (oldSymbolList.Count > targetN)
            {
                oldSymbolList.RemoveAt(oldSymbolList.Count - 1);
            }
            var tmpList = ((CardControllerAiPVP_2)BattleManager.Instance.cardController).AiGetSymbolListOrderingByCountAsc(false);
            while (tmpList.Count > targetN)
            {
                tmpList.RemoveAt(tmpList.Count - 1);
            }
            oldSymbolList.AddRange(tmpList);
        }
        else
        {
            targetSymbolId = BattleManager.Instance.cardController.ChooseTargetSymbolId();
            oldSymbolList = BattleManager.Instance.cardController.GetSymbolListOrderingByCountAsc(true);
            while (oldSymbolList.Count > targetN)
            {
                oldSymbolList.RemoveAt(oldSymbolList.Count - 1);
            }
            var tmpList = BattleManager.Instance.cardController.GetSymbolListOrderingByCountAsc(false);
            while (tmpList.Count > targetN)
            {
                tmpList.RemoveAt(tmpList.Count - 1);
            }
            oldSymbolList.AddRange(tmpList);
        }

        for (int i = 0; i < oldSymbolList.Count; i++)
        {
            if (oldSymbolList[i].symbolID == TrickManagerPVP.TRICK_SYMBOL_ID)
            {
                BattleManager.Instance.trickManagerPVP._trickSymbolManager.OnTrickSymbolDie = null;
                BattleManager.Instance.trickManagerPVP._trickSymbolManager.TrickSymbolDie();
                BattleManager.Instance.aiController.StopRobTrick();
                ((NormalCardAiPVP_2)_buffParas.bottomCard).isContainTrickSymbol = false;
            }
        }

        int matchedSymbolId = 0;
        bool isMatch = false;
        for (int i = 0; i < oldSymbolList.Count; i++)
        {
            _buffParas.symbolListA.Remove(oldSymbolList[i].gameObject);
            _buffParas.symbolListB.Remove(oldSymbolList[i].gameObject);

            if (BattleManager.Instance.currentGameModeEntity.currentGameMode == EGameMode.AI_PVP)
            {
                if (dobbleSkill.IsAI)
                {
                    if (_buffParas.bottomCard.symbolMatchedList.Count == 1)
                    {
                        matchedSymbolId = _buffParas.bottomCard.symbolMatchedList[0].symbolID;
                        isMatch = true;
                    }
                }
                else
                {
                    if (((NormalCardAiPVP_2)_buffParas.bottomCard).aiSymbolMatchedList.Count == 1)
                    {
                        matchedSymbolId = ((NormalCardAiPVP_2)_buffParas.bottomCard).aiSymbolMatchedList[0].symbolID;
                        isMatch = true;
                    }
                }
            }

            _buffParas.bottomCard.UpdateMatchedSymbol();
        }

        for (int i = 0; i < oldSymbolList.Count; i++)
        {
            int symbolId;
            if (isMatch && oldSymbolList[i].cardIndex != 0 && oldSymbolList[i].cardIndex != 3)
            {
                symbolId = matchedSymbolId;
                isMatch = false;
            }
            else
            {
                symbolId = targetSymbolId;
            }

            GameObject newSymbol = _buffParas.bottomCard.GenerateSymbolGOByID(symbolId, oldSymbolList[i].transform.localPosition, oldSymbolList[i].cardIndex, oldSymbolList[i].SymbolSortingLayer, oldSymbolList[i].VFXSortingLayer);
            newSymbol.transform.parent = oldSymbolList[i].transform.parent;
            newSymbol.transform.position = oldSymbolList[i].transform.position;
            newSymbol.transform.localScale = oldSymbolList[i].transform.localScale;
            newSymbol.transform.localRotation = oldSymbolList[i].transform.localRotation;
            newSymbol.GetComponent<Symbol>().IsBornBySkill = true;
            if (oldSymbolList[i].cardIndex == 0 || oldSymbolList[i].cardIndex == 3)
            {
                _buffParas.symbolListA.Add(newSymbol);

            }
            else
            {
                _buffParas.symbolListB.Add(newSymbol);
            }
            newSymbol.SetActive(false);
            this.newSymbols.Add(newSymbol);
            oldSymbolList[i].SymbolState = Symbol.ESymbolState.ELIMINATING;
        }

        _buffParas.bottomCard.UpdateMatchedSymbol();

        dobbleSkill.PRIMITIVE_ENTER_EFFECT();
        StartCoroutine(GenerateSprialAnimation());
    }

    /// <summary>
    /// Like BHFromNoWhere, but it waits out spiral_time in one step and then only deactivates the
    /// pooled holes, without stopping their particles.
    /// </summary>
    private IEnumerator GenerateSprialAnimation()
    {
        for (int i = 0; i < oldSymbolList.Count; i++)
        {
            if (i % 3 == 0)
            {
                AudioManager.Instance.PlaySFX("SFX_POWER_06");
            }

            oldSymbolList[i].ChangeSpiralMaterial();
            StartCoroutine(UpdateSpiralShader(oldSymbolList[i]));

            oldSymbolList[i].DestroyWithSpiral();

            DobbleSkillRecoverBlackholeCtrl bh = GetBH();
            bh.gameObject.SetActive(true);
            bh.InitBlackHole(oldSymbolList[i].transform.parent, oldSymbolList[i].transform.position);
            bh.SetSortingLayer(oldSymbolList[i].SymbolSortingLayer);

            StartCoroutine(DelaySetNewSymbolActive(newSymbols[i], spiral_time));
            yield return null;
        }

        // One frame was yielded per symbol; for example, 6 symbols at 60 fps wait about 5/60 s
        // plus 0.6 s.
        yield return new WaitForSeconds((oldSymbolList.Count - 1) * Time.deltaTime + spiral_time);

        for (int i = 0; i < oldSymbolList.Count; i++)
        {
            oldSymbolList[i].transform.parent = BattleManager.Instance.symbolPool.transform;
            oldSymbolList[i].gameObject.SetActive(false);
            oldSymbolList[i].SymbolState = Symbol.ESymbolState.IDLE;
            oldSymbolList[i].ResetMaterial();
        }
        oldSymbolList.Clear();
        newSymbols.Clear();
        for (int i = 0; i < blackHoles.Count; i++)
        {
            blackHoles[i].transform.SetParent(MonoSingleton<DobbleInBattle>.instance.transform);
            blackHoles[i].gameObject.SetActive(false);
        }

        StartCoroutine(BattleManager.Instance.cardController.DelayEnableInputByFrame(5));
        dobbleSkill.PRIMITIVE_QUIT_EFFECT();
        dobbleSkill.ToggleCurrentSkills(false);
    }

    /// <summary>
    /// Ramps strength linearly from 0 to 2 using accumulated frame time, so at time 0.3 it is 1.0.
    /// Mathf.Lerp clamps, so a last frame that overshoots spiral_time still gives 2.
    /// </summary>
    private IEnumerator UpdateSpiralShader(Symbol symbol)
    {
        float time = 0.0f;
        while (time <= spiral_time)
        {
            // Unity's object null check ends the ramp once the symbol has been destroyed.
            if (symbol)
            {
                time += Time.deltaTime;
                float spiralStrength = Mathf.Lerp(spiralStrengthMin, spiralStrengthMax, time / spiral_time);
                symbol.UpdateSpiralMaterial(spiralStrength);
            }
            else
            { break; }

            yield return null;
        }
    }

    /// <summary>
    /// After the delay, shows the replacement, sets it IDLE and applies its battle configs.
    /// </summary>
    private IEnumerator DelaySetNewSymbolActive(GameObject symbol, float delayTime)
    {
        yield return new WaitForSeconds(delayTime);

        symbol.SetActive(true);
        symbol.GetComponent<Symbol>().SymbolState = Symbol.ESymbolState.IDLE;
        symbol.GetComponent<Symbol>().SetBattleConfigs();
    }

    /// <summary>
    /// Returns the last inactive hole in the pool, since the loop does not stop at the first match.
    /// If none is inactive, it instantiates _buffParas.blackHole and adds it to the pool. Callers
    /// activate the result themselves.
    /// </summary>
    private DobbleSkillRecoverBlackholeCtrl GetBH()
    {
        DobbleSkillRecoverBlackholeCtrl bh = null;
        for (int i = 0; i < blackHoles.Count; i++)
        {
            if (!blackHoles[i].isActiveAndEnabled)
            {
                bh = blackHoles[i];
            }
        }
        if (bh == null)
        {
            bh = Instantiate(_buffParas.blackHole).GetComponent<DobbleSkillRecoverBlackholeCtrl>();
            blackHoles.Add(bh);
        }
        return bh;
    }

    private IEnumerator ConditionalCast()
    {
        bool didFake = false;
        // Early holes are spawned only for a non-AI caster while the cards are still busy; didFake
        // records this so that CalculateList chooses BHFromPos.
        if (!BattleManager.Instance.cardStateController.CheckIdle() && !_buffParas.isAi)
        {
            StartCoroutine(StartBH());
            didFake = true;
        }
        // StartBH keeps spawning one pair per frame alongside this wait.
        while (!BattleManager.Instance.cardStateController.CheckIdle())
        {
            yield return null;
        }

        CalculateList(didFake, convertN);
    }

    /// <summary>
    /// Trims both position lists to convertN at random, then spawns one hole per kept position on
    /// card 0 and on card 1, one pair per frame. It records them in topVfxList and bottomVfxList
    /// for BHFromPos.
    /// </summary>
    private IEnumerator StartBH()
    {
        // RandomCut removes entries directly from the lists these properties return.
        List<Vector3> posListA = BattleManager.Instance.PosListA;
        List<Vector3> posListB = BattleManager.Instance.PosListB;
        RandomCut(posListA, convertN);
        RandomCut(posListB, convertN);

        for (int i = 0; i < convertN; i++)
        {
            // One sound per three pairs, at i = 0, 3, 6 and so on.
            if (i % 3 == 0)
            {
                AudioManager.Instance.PlaySFX("SFX_POWER_06");
            }

            DobbleSkillRecoverBlackholeCtrl bh = GetBH();
            bh.gameObject.SetActive(true);
            bh.InitBlackHole(BattleManager.Instance.cardController.cardList[0].transform, posListA[i]);
            bh.SetSortingLayer(this._buffParas.TopSymbolSortingLayer);
            this.topVfxList.Add(bh);

            bh = GetBH();
            bh.gameObject.SetActive(true);
            bh.InitBlackHole(BattleManager.Instance.cardController.cardList[1].transform, posListB[i]);
            bh.SetSortingLayer(this._buffParas.BottomSymbolSortingLayer);
            this.bottomVfxList.Add(bh);

            yield return null;
        }
    }

    /// <summary>
    /// Removes random elements until at most n remain, keeping the survivors in order. A list of 5
    /// with n = 3 loses two entries; a list already at or below n is unchanged.
    /// </summary>
    private void RandomCut(List<Vector3> list, int n)
    {
        while (list.Count > n)
        {
            int i = Random.Range(0, list.Count);
            list.RemoveAt(i);
        }
    }

    /// <summary>
    /// Chooses the symbols to replace, creates their replacements and starts the black-hole stage.
    /// </summary>
    private void CalculateList(bool didFake, int targetN)
    {
        // Input stays disabled until the stage's DelayEnableInputByFrame, or until the early
        // return below.
        MonoSingleton<GlobleStateController>.instance.currentState = GlobleStateController.GameStates.DISABLE_INPUT;
        // Also returns if another skill effect is in process, restoring input first.
        if (_buffParas == null || MonoSingleton<DobbleInBattle>.instance.IsSkillEffectProcess())
        {
            MonoSingleton<GlobleStateController>.instance.currentState = GlobleStateController.GameStates.ENABLE_INPUT;
            return;
        }
        dobbleSkill.ToggleCurrentSkills(true, _buffParas);

        if (dobbleSkill.IsAI)
        {
            targetSymbolId = ((CardControllerAiPVP_2)BattleManager.Instance.cardController).AiChooseTargetSymbolId();
            // An AI caster uses the AI controller's own queries; otherwise the two branches match.
            oldSymbolList = ((CardControllerAiPVP_2)BattleManager.Instance.cardController).AiGetSymbolListOrderingByCountAsc(true);
            // Drops entries from the end, keeping the first targetN; with targetN 3 and 5 entries,
            // entries 3 and 4 are removed.
            while (oldSymbolList.Count > targetN)
            {
                oldSymbolList.RemoveAt(oldSymbolList.Count - 1);
            }
            var tmpList = ((CardControllerAiPVP_2)BattleManager.Instance.cardController).AiGetSymbolListOrderingByCountAsc(false);
            while (tmpList.Count > targetN)
            {
                tmpList.RemoveAt(tmpList.Count - 1);
            }
            // The first list's length after trimming decides where the second list's entries
            // begin, and BHFromPos relies on that split at convertN.
            oldSymbolList.AddRange(tmpList);
        }
        else
        {
            targetSymbolId = BattleManager.Instance.cardController.ChooseTargetSymbolId();
            oldSymbolList = BattleManager.Instance.cardController.GetSymbolListOrderingByCountAsc(true);
            while (oldSymbolList.Count > targetN)
            {
                oldSymbolList.RemoveAt(oldSymbolList.Count - 1);
            }
            var tmpList = BattleManager.Instance.cardController.GetSymbolListOrderingByCountAsc(false);
            while (tmpList.Count > targetN)
            {
                tmpList.RemoveAt(tmpList.Count - 1);
            }
            oldSymbolList.AddRange(tmpList);
        }

        // For a replaced trick symbol, the die callback is cleared before the symbol is killed.
        // The AI stops robbing it, and the bottom card stops flagging it.
        for (int i = 0; i < oldSymbolList.Count; i++)
        {
            if (oldSymbolList[i].symbolID == TrickManagerPVP.TRICK_SYMBOL_ID)
            {
                BattleManager.Instance.trickManagerPVP._trickSymbolManager.OnTrickSymbolDie = null;
                BattleManager.Instance.trickManagerPVP._trickSymbolManager.TrickSymbolDie();
                BattleManager.Instance.aiController.StopRobTrick();
                ((NormalCardAiPVP_2)_buffParas.bottomCard).isContainTrickSymbol = false;
            }
        }

        int matchedSymbolId = 0;
        bool isMatch = false;
        // Takes each old symbol out of both symbol lists and refreshes the bottom card's match
        // after each removal.
        for (int i = 0; i < oldSymbolList.Count; i++)
        {
            _buffParas.symbolListA.Remove(oldSymbolList[i].gameObject);
            _buffParas.symbolListB.Remove(oldSymbolList[i].gameObject);

            // In AI_PVP mode, the caster's side decides which matched list is read. A single entry
            // there is remembered, as left by the previous iteration's UpdateMatchedSymbol.
            // isMatch is never cleared in this loop, so matchedSymbolId holds the last such entry.
            if (BattleManager.Instance.currentGameModeEntity.currentGameMode == EGameMode.AI_PVP)
            {
                if (dobbleSkill.IsAI)
                {
                    if (_buffParas.bottomCard.symbolMatchedList.Count == 1)
                    {
                        matchedSymbolId = _buffParas.bottomCard.symbolMatchedList[0].symbolID;
                        isMatch = true;
                    }
                }
                else
                {
                    if (((NormalCardAiPVP_2)_buffParas.bottomCard).aiSymbolMatchedList.Count == 1)
                    {
                        matchedSymbolId = ((NormalCardAiPVP_2)_buffParas.bottomCard).aiSymbolMatchedList[0].symbolID;
                        isMatch = true;
                    }
                }
            }

            _buffParas.bottomCard.UpdateMatchedSymbol();
        }

        for (int i = 0; i < oldSymbolList.Count; i++)
        {
            int symbolId;
            // The remembered match goes to at most one replacement: the first whose card index is
            // neither 0 nor 3. Every other replacement gets targetSymbolId; with card indices 0,
            // 3, 1, 2, the entry on index 1 takes the match.
            if (isMatch && oldSymbolList[i].cardIndex != 0 && oldSymbolList[i].cardIndex != 3)
            {
                symbolId = matchedSymbolId;
                isMatch = false;
            }
            else
            {
                symbolId = targetSymbolId;
            }

            // The replacement copies the old symbol's local position, card index and both sorting
            // layers, then its parent, position, scale and rotation.
            GameObject newSymbol = _buffParas.bottomCard.GenerateSymbolGOByID(symbolId, oldSymbolList[i].transform.localPosition, oldSymbolList[i].cardIndex, oldSymbolList[i].SymbolSortingLayer, oldSymbolList[i].VFXSortingLayer);
            newSymbol.transform.parent = oldSymbolList[i].transform.parent;
            newSymbol.transform.position = oldSymbolList[i].transform.position;
            newSymbol.transform.localScale = oldSymbolList[i].transform.localScale;
            newSymbol.transform.localRotation = oldSymbolList[i].transform.localRotation;
            newSymbol.GetComponent<Symbol>().IsBornBySkill = true;
            // Card indices 0 and 3 go to symbolListA; all others go to symbolListB.
            if (oldSymbolList[i].cardIndex == 0 || oldSymbolList[i].cardIndex == 3)
            {
                _buffParas.symbolListA.Add(newSymbol);

            }
            else
            {
                _buffParas.symbolListB.Add(newSymbol);
            }
            // Kept hidden until DelaySetNewSymbolActive shows it after spiral_time.
            newSymbol.SetActive(false);
            this.newSymbols.Add(newSymbol);
            // The old symbol stays ELIMINATING while it spirals out and is set back to IDLE when
            // pooled.
            oldSymbolList[i].SymbolState = Symbol.ESymbolState.ELIMINATING;
        }

        // Recomputes the bottom card's match with the replacements in place.
        _buffParas.bottomCard.UpdateMatchedSymbol();

        dobbleSkill.PRIMITIVE_ENTER_EFFECT();
        if (didFake)
        {
            StartCoroutine(BHFromPos());
        }
        else
        {
            StartCoroutine(BHFromNoWhere());
        }
    }

    /// <summary>
    /// Flies the early holes onto the old symbols along bezier paths, then spirals the symbols out
    /// and tears the holes down.
    /// </summary>
    private IEnumerator BHFromPos()
    {
        yield return null;
        var cardController = BattleManager.Instance.cardController;
        for (int i = 0; i < oldSymbolList.Count; i++)
        {
            // Even indices bend the path left by move_offset and odd ones down, so neighbouring
            // paths separate.
            Vector3 ctrlPt2 = i % 2 == 0 ? new Vector3(oldSymbolList[i].transform.position.x - move_offset, oldSymbolList[i].transform.position.y, oldSymbolList[i].transform.position.z) : new Vector3(oldSymbolList[i].transform.position.x, oldSymbolList[i].transform.position.y - move_offset, oldSymbolList[i].transform.position.z);
            if (i < convertN)
            {
                // The path runs from the hole, through the offset point and the hole's own
                // position flattened to z 0, to the symbol.
                Vector3 ctrlPt1 = new Vector3(topVfxList[i].transform.position.x, topVfxList[i].transform.position.y, 0);
                LTBezierPath path = new LTBezierPath(new Vector3[] { topVfxList[i].transform.position, ctrlPt2, ctrlPt1, oldSymbolList[i].transform.position });
                LeanTween.move(topVfxList[i].gameObject, path, move_time).setOrientToPath(true).setEase(LeanTweenType.easeInOutQuad);
                yield return null;
            }
            else
            {
                Vector3 ctrlPt1 = new Vector3(bottomVfxList[i - convertN].transform.position.x, bottomVfxList[i - convertN].transform.position.y, 0);
                LTBezierPath path = new LTBezierPath(new Vector3[] { bottomVfxList[i - convertN].transform.position, ctrlPt2, ctrlPt1, oldSymbolList[i].transform.position });
                LeanTween.move(bottomVfxList[i - convertN].gameObject, path, move_time).setOrientToPath(true).setEase(LeanTweenType.easeInOutQuad);
                yield return null;
            }
        }

        // Waits BattleManager.Instance.para seconds after the last tween starts.
        yield return new WaitForSeconds(BattleManager.Instance.para);

        for (int i = 0; i < oldSymbolList.Count; i++)
        {
            if (i % 3 == 0)
            {
                AudioManager.Instance.PlaySFX("SFX_POWER_06");
            }

            // One symbol per frame: swap in the spiral material, ramp it and schedule its
            // replacement to appear.
            oldSymbolList[i].ChangeSpiralMaterial();
            StartCoroutine(UpdateSpiralShader(oldSymbolList[i]));

            oldSymbolList[i].DestroyWithSpiral();

            StartCoroutine(DelaySetNewSymbolActive(newSymbols[i], spiral_time));
            yield return null;
        }

        yield return new WaitForSeconds((oldSymbolList.Count - 1) * Time.deltaTime);

        // Stops the root particle systems of every pooled hole and deactivates each one 1 s later.
        for (int i = 0; i < blackHoles.Count; i++)
        {
            blackHoles[i].transform.SetParent(MonoSingleton<DobbleInBattle>.instance.transform);
            var particles = blackHoles[i].GetComponents<ParticleSystem>();
            for (int j = 0; j < particles.Length; j++)
            {
                particles[j].Stop();
            }
            StartCoroutine(DelaySetFalse(1f, blackHoles[i].gameObject));
        }

        yield return new WaitForSeconds(spiral_time);

        // Old symbols go back under the symbol pool, inactive, IDLE and with their material reset.
        for (int i = 0; i < oldSymbolList.Count; i++)
        {
            oldSymbolList[i].transform.parent = BattleManager.Instance.symbolPool.transform;
            oldSymbolList[i].gameObject.SetActive(false);
            oldSymbolList[i].SymbolState = Symbol.ESymbolState.IDLE;
            oldSymbolList[i].ResetMaterial();
        }
        oldSymbolList.Clear();
        newSymbols.Clear();

        // Input comes back five frames later through the card controller, then the effect quits
        // and the skill toggle clears.
        StartCoroutine(BattleManager.Instance.cardController.DelayEnableInputByFrame(5));
        dobbleSkill.PRIMITIVE_QUIT_EFFECT();
        dobbleSkill.ToggleCurrentSkills(false);
    }

    /// <summary>
    /// Deactivates the object after the given number of seconds.
    /// </summary>
    private IEnumerator DelaySetFalse(float time, GameObject go)
    {
        yield return new WaitForSeconds(time);
        go.SetActive(false);
    }

    /// <summary>
    /// Spawns a hole on each old symbol as it spirals out, using the symbol's parent and sorting
    /// layer. It then tears down the holes and pools the symbols like BHFromPos.
    /// </summary>
    private IEnumerator BHFromNoWhere()
    {
        for (int i = 0; i < oldSymbolList.Count; i++)
        {
            if (i % 3 == 0)
            {
                AudioManager.Instance.PlaySFX("SFX_POWER_06");
            }

            oldSymbolList[i].ChangeSpiralMaterial();
            StartCoroutine(UpdateSpiralShader(oldSymbolList[i]));

            oldSymbolList[i].DestroyWithSpiral();

            DobbleSkillRecoverBlackholeCtrl bh = GetBH();
            bh.gameObject.SetActive(true);
            bh.InitBlackHole(oldSymbolList[i].transform.parent, oldSymbolList[i].transform.position);
            bh.SetSortingLayer(oldSymbolList[i].SymbolSortingLayer);

            StartCoroutine(DelaySetNewSymbolActive(newSymbols[i], spiral_time));
            yield return null;
        }

        yield return new WaitForSeconds((oldSymbolList.Count - 1) * Time.deltaTime);

        for (int i = 0; i < blackHoles.Count; i++)
        {
            blackHoles[i].transform.SetParent(MonoSingleton<DobbleInBattle>.instance.transform);
            var particles = blackHoles[i].GetComponents<ParticleSystem>();
            for (int j = 0; j < particles.Length; j++)
            {
                particles[j].Stop();
            }
            StartCoroutine(DelaySetFalse(1f, blackHoles[i].gameObject));
        }

        yield return new WaitForSeconds(spiral_time);

        for (int i = 0; i < oldSymbolList.Count; i++)
        {
            oldSymbolList[i].transform.parent = BattleManager.Instance.symbolPool.transform;
            oldSymbolList[i].gameObject.SetActive(false);
            oldSymbolList[i].SymbolState = Symbol.ESymbolState.IDLE;
            oldSymbolList[i].ResetMaterial();
        }
        oldSymbolList.Clear();
        newSymbols.Clear();

        StartCoroutine(BattleManager.Instance.cardController.DelayEnableInputByFrame(5));
        dobbleSkill.PRIMITIVE_QUIT_EFFECT();
        dobbleSkill.ToggleCurrentSkills(false);
    }
}
