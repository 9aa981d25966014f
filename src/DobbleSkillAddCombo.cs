/*
 * Combo skill that removes hint effects, starts the card controller's timing and fires its buff on
 * cast. It reports itself as a symbol-generating skill. In AI PvP it feeds a timer-based figure
 * from the two cards into the AI's collected info.
 */
using System;
using UnityEngine;
using DG.Tweening;

public class DobbleSkillAddCombo : DobbleSkill
{
    DobbleSkillBuffParas _buffParas;
    protected override void CastSkill()
    {
        base.CastSkill();
        BattleManager.Instance.cardController.DestroyHintVFX();

        // Timing starts only after the hint effect is removed and before the buff fires.
        BattleManager.Instance.cardController.isBeginTiming = true;
        this.dobbleSkillBuff.CastBuff();
    }

    public override void SetBuffParas(DobbleSkillBuffParas buffParas)
    {
        this._buffParas = buffParas;
        this.dobbleSkillBuff.SetBuffParas(buffParas);
    }

    public override void DestroySkill()
    {
        base.DestroySkill();
        // Clearing the parameters after base teardown means IsAi cannot be used after this skill
        // is destroyed.
        _buffParas = null;
    }

    public override bool IsAi()
    {
        return _buffParas.isAi;
    }

    public override bool CollectAiPVPInfo()
    {
        bool toBePaused = base.CollectAiPVPInfo() && _buffParas != null && !_buffParas.isAi;
        if (toBePaused)
        {
            BattleManager.Instance.aiController.aiCollectedInfo.dobbleAIUseTimes++;
            // Index 0 is taken as the player card and index 1 as the AI card; both must carry a
            // NormalCardAiPVP component.
            NormalCardAiPVP cardplayer = BattleManager.Instance.cardController.cardList[0].GetComponent<NormalCardAiPVP>() as NormalCardAiPVP;
            NormalCardAiPVP cardai = BattleManager.Instance.cardController.cardList[1].GetComponent<NormalCardAiPVP>() as NormalCardAiPVP;
            var timerPlayer = cardplayer.CollectPlayerTimerInfo(cardai);
            BattleManager.Instance.aiController.aiCollectedInfo.dobbleAIUseSymbolSituation += timerPlayer.a - Convert.ToSingle(timerPlayer.d);
        }
        return toBePaused;
    }

    /// <summary>
    /// Ignores a false call, so this skill never clears the BattleManager current-skill slots.
    /// </summary>
    public override void ToggleCurrentSkills(bool para, DobbleSkillBuffParas _buffParas = null)
    {
        if(para)
			base.ToggleCurrentSkills(para, _buffParas);
    }

    public override bool IsSkillGenerateSymbol()
    {
        return true;
    }
}
