/*
 * Buff that scales trick length by a multiplier parsed from the skill's first power parameter.
 * Init parses the multiplier and SetBuffParas stores the parameters; CastBuff applies the
 * multiplier to the main trick manager and to one PVP trick manager chosen by the AI flag, so
 * SetBuffParas must run before CastBuff.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;

public class DobbleSkillTrickLengthChangeBuff : DobbleSkillBuff
{
    private float mul;
    private DobbleSkillBuffParas _buffParas;

    public DobbleSkillTrickLengthChangeBuff()
        : base()
    {

    }

    public override void InitDobbleSkillBuff(DobbleInBattle dobbleInBattle, DobbleSkill dobbleSkill)
    {
        base.InitDobbleSkillBuff(dobbleInBattle, dobbleSkill);

        mul = Convert.ToSingle(dobbleSkill.SkillProperty.powerParameters[0], System.Globalization.CultureInfo.InvariantCulture);
    }

    public override void SetBuffParas(DobbleSkillBuffParas buffParas)
    {
        _buffParas = buffParas;
    }

    public override void CastBuff()
    {
        base.CastBuff();
        BattleManager.Instance.trickManager.ChangeTrickLength(mul);
        // An AI caster changes trickManagerPVP and a player caster changes
        // trickManagerPVPOpponent; either is skipped when null.
        if (_buffParas.isAi)
        {
            if (BattleManager.Instance.trickManagerPVP != null)
            {
                 BattleManager.Instance.trickManagerPVP.ChangeTrickLength(mul);
            }
        }
        else
        {
            if (BattleManager.Instance.trickManagerPVPOpponent != null)
            {
                BattleManager.Instance.trickManagerPVPOpponent.ChangeTrickLength(mul);
            }
        }
        

    }

    public override void DestroyBuffEffect()
    {
        base.DestroyBuffEffect();
        // Dropping the reference means a later CastBuff needs fresh parameters from SetBuffParas.
        _buffParas = null;
    }
}
