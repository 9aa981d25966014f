/*
 * Turns on a golden-finger bonus for the casting side. Casting sets that side's flag on the card
 * controller and its bonus on the score manager, and destroying the skill resets both.
 */
using UnityEngine;

/// <summary>
/// 范围持续型
/// 技能效果：提升连击加分
/// </summary>
public class DobbleSkillGoldFinger : DobbleSkill
{
    public int bonusScore;

    DobbleSkillBuffParas _buffParas = null;

    public DobbleSkillGoldFinger()
    {
    }

    public override void InitSkill(DobbleInBattle dobbleInBattle)
    {
        base.InitSkill(dobbleInBattle);

        // Parsed from powerParameters[0] as an integer.
        bonusScore = System.Convert.ToInt32(SkillProperty.powerParameters[0]);
    }

    protected override void CastSkill()
    {
        base.CastSkill();

        // Needs SetBuffParas to have run first. An AI cast requires a CardControllerAiPVP_2 card
        // controller.
        if (_buffParas.isAi)
        {
            ((CardControllerAiPVP_2)BattleManager.Instance.cardController).isAiGoldenFinger = true;
            BattleManager.Instance.scoreManager.AiGoldenFingerBonusScore = bonusScore;
        }
        else
        {
            BattleManager.Instance.cardController.isGoldenFinger = true;
            BattleManager.Instance.scoreManager.GoldenFingerBonusScore = bonusScore;
        }

        CurrSkillState = ESkillState.CHAOS;
    }

    public override void DestroySkill()
    {
        base.DestroySkill();

        // Resets only the side named by the parameters, then drops them.
        if (_buffParas != null)
        {
            if (_buffParas.isAi)
            {
                ((CardControllerAiPVP_2)BattleManager.Instance.cardController).isAiGoldenFinger = false;
                BattleManager.Instance.scoreManager.AiGoldenFingerBonusScore = 0;
            }
            else
            {
                BattleManager.Instance.cardController.isGoldenFinger = false;
                BattleManager.Instance.scoreManager.GoldenFingerBonusScore = 0;
            }
        }

        _buffParas = null;
    }

    public override void SetBuffParas(DobbleSkillBuffParas buffParas)
    {
        _buffParas = buffParas;
    }

    private void OnOneSymbolElimated(Symbol symbol, bool inChain, int sequence, bool isLastSymbol)
    {
        // Only symbols the player clicked count toward the block condition.
        if (symbol.IsPlayerClicked)
        {
            OnBlockConditionReached();
        }
    }

    public override bool IsAi()
    {
        return _buffParas.isAi;
    }
}
