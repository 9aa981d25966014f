/*
 * Runs an eater buff. A cast shows the caster's pot and waits until the card state controller is
 * idle. It then marks up to min(upCardSymbolNum, eatCount) symbols from GetEaterList with symbolID
 * -1 and triggers elimination through the first one. After 1.5 s both pots are hidden and the
 * skill is toggled off. ActivityEaterSkill follows the same steps without the eater-specific
 * effect calls.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DobbleSkillEaterBuff : DobbleSkillBuff 
{
    int eatCount;

    DobbleSkillBuffParasEater _buffParas;
    public override void InitDobbleSkillBuff(DobbleInBattle dobbleInBattle, DobbleSkill dobbleSkill)
    {
        base.InitDobbleSkillBuff(dobbleInBattle, dobbleSkill);
        // Parsed as a float with invariant culture, then truncated; "2.0" gives 2.
        eatCount = (int)System.Convert.ToSingle(dobbleSkill.SkillProperty.powerParameters[0], System.Globalization.CultureInfo.InvariantCulture);
    }

    public override void SetBuffParas(DobbleSkillBuffParas buffParas)
    {
        _buffParas = buffParas as DobbleSkillBuffParasEater;
    }

    public override void CastBuff()
    {
        base.CastBuff();
        dobbleSkill.ToggleCurrentSkills(true, _buffParas);

        // Sets the effect with null parameters right away, before the board becomes idle.
        BattleManager.Instance.cardController.SetEliminationVFXByDobblePower(null, true);

        StartCoroutine(DelayActivity());
    }

    public override void DestroyBuffEffect()
    {
        base.DestroyBuffEffect();
        if (_buffParas != null)
        {
            _buffParas = null;
        }
    }

    IEnumerator DelayActivity()
    {
        // The pot is shown before the wait so it stays visible while the board settles.
        ShowPot();

        while(!BattleManager.Instance.cardStateController.CheckIdle())
        {
            yield return null;
        }

        ActivitySymbolFlyToPot();

        yield return new WaitForSeconds(1.5f);

        // Both pots are hidden whichever side cast the buff.
        MonoSingleton<DobbleInBattle>.instance.uidobbleInBattle.ShowPlayerPot(false);
        MonoSingleton<DobbleInBattle>.instance.uidobbleInBattle.ShowAiPot(false);

        dobbleSkill.ToggleCurrentSkills(false, null);
    }

    private void ShowPot()
    {
        if(_buffParas.isAi)
        {
            MonoSingleton<DobbleInBattle>.instance.uidobbleInBattle.ShowAiPot(true);
        }
        else
        {
             MonoSingleton<DobbleInBattle>.instance.uidobbleInBattle.ShowPlayerPot(true);
        }
    }
    private void ActivitySymbolFlyToPot()
    {
        // With no matched symbols nothing is eaten, but DelayActivity still hides the pots and
        // turns the skill off.
        if (_buffParas == null || _buffParas.matchedList.Count <= 0)
            return;
        var cardController = BattleManager.Instance.cardController;


        dobbleSkill.PRIMITIVE_ENTER_EFFECT();

        // This method re-enables input only on the branch where nothing is eaten.
        MonoSingleton<GlobleStateController>.instance.currentState = GlobleStateController.GameStates.DISABLE_INPUT;

        int[] ids = new int[_buffParas.matchedList.Count];

        for(var i = 0;i < ids.Length; i++)
        {
            ids[i] = _buffParas.matchedList[i].symbolID;
        }

        List<GameObject> avilableSymbols = SymbolCalculateUtilNew.Instance.GetEaterList(_buffParas.symbolListA, ids, ESymbolUtilOrder.ASCENDING);


        int eliminateCounter = 0;
        Symbol firstSymbol = null;
        // Example: upCardSymbolNum 8 and eatCount 3 allow at most 3 symbols.
        var maxEatCount = Mathf.Min(BattleManager.Instance.battleData.upCardSymbolNum, eatCount);
        // The counter and the index advance together, so eliminateCounter ends equal to the number
        // of symbols marked.
        for (int i = 0; i < avilableSymbols.Count && eliminateCounter < maxEatCount; eliminateCounter++, i++)
        {

            avilableSymbols[i].GetComponent<Symbol>().symbolID = -1;
            if (firstSymbol == null)
                firstSymbol = avilableSymbols[i].GetComponent<Symbol>();


        }

        // With no candidates, input is restored, the effect is exited and the eater effect is
        // switched off.
        if (eliminateCounter <= 0)
        {
            MonoSingleton<GlobleStateController>.instance.currentState = GlobleStateController.GameStates.ENABLE_INPUT;
            dobbleSkill.PRIMITIVE_QUIT_EFFECT();
            cardController.SetEliminationVFXByEater(_buffParas,false);
            return;
        }

        if(_buffParas.isAi){
            (BattleManager.Instance.cardController as CardControllerAiPVP).AiTryToEliminateSymbol(firstSymbol);
            (BattleManager.Instance.cardController as CardControllerAiPVP).SetEliminationVFXByDobblePower(_buffParas,true);    
            (BattleManager.Instance.cardController as CardControllerAiPVP).SetEliminationVFXByEater(_buffParas,true);    
        }
        else
        {
            // Marks the first symbol as clicked by the player before the player-side elimination
            // call.
            firstSymbol.IsPlayerClicked = true;
            BattleManager.Instance.cardController.TryToEliminateSymbol(firstSymbol);
            BattleManager.Instance.cardController.SetEliminationVFXByDobblePower(_buffParas,true);    
            BattleManager.Instance.cardController.SetEliminationVFXByEater(_buffParas,true);    
        }
        dobbleSkill.PRIMITIVE_QUIT_EFFECT();
    }
    private void ActivityEaterSkill()
    {
        // Unlike ActivitySymbolFlyToPot, there is no null check on _buffParas here.
        if (_buffParas.matchedList.Count <= 0)
            return;
        var cardController = BattleManager.Instance.cardController;


        dobbleSkill.PRIMITIVE_ENTER_EFFECT();

        MonoSingleton<GlobleStateController>.instance.currentState = GlobleStateController.GameStates.DISABLE_INPUT;

        int[] ids = new int[_buffParas.matchedList.Count];

        for (var i = 0; i < ids.Length; i++)
        {
            ids[i] = _buffParas.matchedList[i].symbolID;
        }

        List<GameObject> avilableSymbols = SymbolCalculateUtilNew.Instance.GetEaterList(_buffParas.symbolListA, ids, ESymbolUtilOrder.ASCENDING);


        int eliminateCounter = 0;
        Symbol firstSymbol = null;
        var maxEatCount = Mathf.Min(BattleManager.Instance.battleData.upCardSymbolNum, eatCount);
        for (int i = 0; i < avilableSymbols.Count && eliminateCounter < maxEatCount; eliminateCounter++, i++)
        {
            avilableSymbols[i].GetComponent<Symbol>().symbolID = -1;
            if (firstSymbol == null)
                firstSymbol = avilableSymbols[i].GetComponent<Symbol>();
        }

        if (eliminateCounter <= 0)
        {
            MonoSingleton<GlobleStateController>.instance.currentState = GlobleStateController.GameStates.ENABLE_INPUT;
            dobbleSkill.PRIMITIVE_QUIT_EFFECT();
            return;
        }

        if (_buffParas.isAi)
        {
            (BattleManager.Instance.cardController as CardControllerAiPVP).AiTryToEliminateSymbol(firstSymbol);
            (BattleManager.Instance.cardController as CardControllerAiPVP).SetEliminationVFXByDobblePower(_buffParas, true);
        }
        else
        {
            firstSymbol.IsPlayerClicked = true;
            BattleManager.Instance.cardController.TryToEliminateSymbol(firstSymbol);
            BattleManager.Instance.cardController.SetEliminationVFXByDobblePower(_buffParas, true);
        }
        dobbleSkill.PRIMITIVE_QUIT_EFFECT();
    }
}
