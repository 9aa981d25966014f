/*
 * Helper skill whose cast power is capped by how many helper symbols its owner has on the board.
 * It keeps a typed copy of the buff parameters to learn whose skill it is and to pass activeTimes
 * to the buff. In AI PvP it also records the player's uses for the AI controller.
 */
using UnityEngine;
using DG.Tweening;

public class DobbleSkillActiveHelper : DobbleSkill
{

    DobbleSkillBuffParasActiveHelper _buffParas;

    public override void SetBuffParas(DobbleSkillBuffParas buffParas)
    {
        _buffParas = buffParas as DobbleSkillBuffParasActiveHelper;
        base.SetBuffParas(buffParas);
    }

    protected override void CastSkill()
    {
        // When the energy counter has reached castNumber, castCooldownCounter is refilled from
        // castCooldown before the cast goes on.
        if(castEnergyCounter == SkillProperty.castNumber)
        {
            this.castCooldownCounter = SkillProperty.castCooldown;
        }
        int activeTimes = BattleManager.Instance.cardController.ActiveHelperSymbolNum(_buffParas.isAi);

        // Caps the symbol count at castNumber: with castNumber 3, five symbols give 3 and two
        // symbols give 2.
        _buffParas.activeTimes = activeTimes >= this.SkillProperty.castNumber ? this.SkillProperty.castNumber : activeTimes;
        this.castEnergyCounter = 0;
        base.CastSkill();
        this.dobbleSkillBuff.CastBuff();
    }

    public override bool IsAi()
    {
        return _buffParas.isAi;
    }

    public override bool CollectAiPVPInfo()
    {
        // Records a use only when the base conditions hold and the skill belongs to the player,
        // not the AI.
        bool toBePaused = base.CollectAiPVPInfo() && _buffParas != null && !_buffParas.isAi;
        if (toBePaused)
        {
            BattleManager.Instance.aiController.aiCollectedInfo.dobbleAIUseTimes++;
            BattleManager.Instance.aiController.aiCollectedInfo.dobbleAIUseSymbolSituation += BattleManager.Instance.cardController.ActiveHelperSymbolNum(false);
        }
        return toBePaused;
    }
}
