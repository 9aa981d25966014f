/*
 * Raises the chance that a duplicated symbol is refilled, for the player or the AI as the passed
 * parameters say. Casting saves the current battle-data percentage and writes the saved value plus
 * the skill's add-on, clamped to 0..1. Destroying the buff writes the saved value back.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class DobbleSkillLuckFeelingBuff : DobbleSkillBuff
{
    private float comboRefillChanceAddOn = 0;
    private float comboRefillChanceOrign;
    private float comboAiRefillChanceOrign;
    private DobbleSkillBuffParas _buffParas;

    public DobbleSkillLuckFeelingBuff() {}

    public override void InitDobbleSkillBuff(DobbleInBattle dobbleInBattle, DobbleSkill dobbleSkill)
    {
        base.InitDobbleSkillBuff(dobbleInBattle, dobbleSkill);

        comboRefillChanceAddOn = Convert.ToSingle(dobbleSkill.SkillProperty.powerParameters[0], System.Globalization.CultureInfo.InvariantCulture);
    }

    public override void SetBuffParas(DobbleSkillBuffParas buffParas)
    {
        _buffParas = buffParas;
    }

    public override void CastBuff()
    {
        base.CastBuff();

        if(_buffParas != null)
        {
            if(_buffParas.isAi)
            {
                comboAiRefillChanceOrign =
                    BattleManager.Instance.battleData.percentAiRefillForDuplication;

                // Clamped so that, for example, 0.8 plus an add-on of 0.3 gives 1.0 rather than
                // 1.1.
                BattleManager.Instance.battleData.percentAiRefillForDuplication
                    = Mathf.Clamp01(comboAiRefillChanceOrign + comboRefillChanceAddOn);
            } else
            {
                comboRefillChanceOrign =
                    BattleManager.Instance.battleData.percentRefillForDuplication;

                BattleManager.Instance.battleData.percentRefillForDuplication
                    = Mathf.Clamp01(comboRefillChanceOrign + comboRefillChanceAddOn);
            }
        }
    }

    public override void DestroyBuffEffect()
    {
        base.DestroyBuffEffect();

        // Restores the value saved at the last cast. If SetBuffParas was not called before
        // CastBuff, nothing was changed and nothing is restored here.
        if(_buffParas != null)
        {
            if(_buffParas.isAi)
            {
                BattleManager.Instance.battleData.percentAiRefillForDuplication
                    = comboAiRefillChanceOrign;
            } else
            {
                BattleManager.Instance.battleData.percentRefillForDuplication
                        = comboRefillChanceOrign;
            }

            // Set to null so that a second destroy does not write the saved value again.
            _buffParas = null;
        }
    }
}
