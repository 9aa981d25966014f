/*
 * Buff that parses a multiplier from the skill's first power parameter at init and, when cast,
 * sets it as the trick interval multiplier on the battle's trick manager.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;

public class DobbleSkillTrickIntervalChangeBuff : DobbleSkillBuff
{
    private float mul;

    public DobbleSkillTrickIntervalChangeBuff()
        : base()
    {

    }

    public override void InitDobbleSkillBuff(DobbleInBattle dobbleInBattle, DobbleSkill dobbleSkill)
    {
        base.InitDobbleSkillBuff(dobbleInBattle, dobbleSkill);

        // Parsing with the invariant culture keeps a decimal point working under any device
        // locale, e.g. "1.5" reads as 1.5.
        mul = Convert.ToSingle(dobbleSkill.SkillProperty.powerParameters[0], System.Globalization.CultureInfo.InvariantCulture);
    }

    public override void CastBuff()
    {
        base.CastBuff();
        BattleManager.Instance.trickManager.TrickIntervalMul = mul;
    }
}
