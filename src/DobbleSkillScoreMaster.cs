/*
 * Sets a score bonus factor for one side while the skill lasts. InitSkill parses the factor, and
 * CastSkill hands it to the score manager for the side named by the parameters and marks the skill
 * CHAOS. DestroySkill resets that side's factor to 1.
 */
using System;

public class DobbleSkillScoreMaster : DobbleSkill
{
    DobbleSkillBuffParas _buffParas;

    float factor;

    public DobbleSkillScoreMaster()
        : base()
    { }

    public override void InitSkill(DobbleInBattle dobbleInBattle)
    {
        base.InitSkill(dobbleInBattle);

        // With the invariant culture, a text value such as "1.5" parses as 1.5 whatever the
        // locale.
        factor = Convert.ToSingle(SkillProperty.powerParameters[0], System.Globalization.CultureInfo.InvariantCulture);
    }

    protected override void CastSkill()
    {
       base.CastSkill();

        // SetBuffParas must run first, because _buffParas is read here without a null check.
        if (_buffParas.isAi)
            BattleManager.Instance.scoreManager.AiScoreMasterBonusFactor = factor;
        else
            BattleManager.Instance.scoreManager.ScoreMasterBonusFactor = factor;
        CurrSkillState = ESkillState.CHAOS;
    }

    public override void SetBuffParas(DobbleSkillBuffParas buffParas)
    {
        _buffParas = buffParas;
    }

    public override void DestroySkill()
    {
        base.DestroySkill();

        if (_buffParas != null)
            if (_buffParas.isAi)
                BattleManager.Instance.scoreManager.AiScoreMasterBonusFactor = 1;
            else
                BattleManager.Instance.scoreManager.ScoreMasterBonusFactor = 1;

        _buffParas = null;
    }


    public override bool IsAi()
    {
       return _buffParas.isAi;
    }
}
