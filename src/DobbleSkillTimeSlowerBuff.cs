/*
 * Buff whose init and cast only defer to the base DobbleSkillBuff behaviour, adding no effect of
 * its own.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class DobbleSkillTimeSlowerBuff : DobbleSkillBuff
{

    public DobbleSkillTimeSlowerBuff()
        : base()
    {

    }

    public override void InitDobbleSkillBuff(DobbleInBattle dobbleInBattle, DobbleSkill dobbleSkill)
    {
        base.InitDobbleSkillBuff(dobbleInBattle, dobbleSkill);
    }

    public override void CastBuff()
    {
        base.CastBuff();
    }
}
