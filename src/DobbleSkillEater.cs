/*
 * Eater skill that uses up one charge from CastNumberCounter on each cast before the shared cast
 * effects and its buff run. In AI PvP, when the player uses it, it adds a figure from the two
 * cards' timer info to the AI's collected data.
 */
using UnityEngine;
using DG.Tweening;

public class DobbleSkillEater : DobbleSkill
{
    DobbleSkillBuffParasEater _buffParas;

    public override void SetBuffParas(DobbleSkillBuffParas buffParas)
    {
        _buffParas = buffParas as DobbleSkillBuffParasEater;
        this.dobbleSkillBuff.SetBuffParas(buffParas);
    }

    protected override void CastSkill()
    {

        // The charge is taken before base.CastSkill, so the counter is already lowered when the
        // buff fires.
        this.CastNumberCounter--;
        base.CastSkill();
        this.dobbleSkillBuff.CastBuff();       
    }

    public override bool CollectAiPVPInfo()
    {
        bool toBePaused = base.CollectAiPVPInfo() && _buffParas != null && !_buffParas.isAi;
        if(toBePaused)
        {
            BattleManager.Instance.aiController.aiCollectedInfo.dobbleAIUseTimes++;
            NormalCardAiPVP cardplayer = BattleManager.Instance.cardController.cardList[0].GetComponent<NormalCardAiPVP>() as NormalCardAiPVP;
            NormalCardAiPVP cardai = BattleManager.Instance.cardController.cardList[1].GetComponent<NormalCardAiPVP>() as NormalCardAiPVP;
            var timerPlayer = cardplayer.CollectPlayerTimerInfo(cardai);
            // Same pattern as the combo skill, but subtracts field c of the timer info instead of
            // field d.
            BattleManager.Instance.aiController.aiCollectedInfo.dobbleAIUseSymbolSituation += timerPlayer.a - timerPlayer.c;
        }
        return toBePaused;
    }

    public override bool IsAi()
    {
        return _buffParas.isAi;
    }
}
