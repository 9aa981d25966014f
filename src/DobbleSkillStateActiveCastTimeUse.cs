/*
 * Active-skill casting variant for repeated casts: after each cast duration it returns to blocking
 * while the cast number counter is nonzero, and once that counter is zero it goes to cooling and
 * refills it from the skill's cast number.
 */
using UnityEngine;

public class DobbleSkillStateActiveCastTimeUse : DobbleSkillStateActive
{
    public DobbleSkillStateActiveCastTimeUse()
        : base()
    {

    }

    protected override void StateCastingToCooling()
    {
        if (_isFirstCast)
        {
            CastSkill();
        }
        // Silence is not checked here, so the duration keeps running down even when just silenced.
        if (_dobbleSkill.CastDurationCounter >= 0)
        {
            _dobbleSkill.CastDurationCounter -= UnityEngine.Time.deltaTime;
        }
        else
        {
            if (_canNextCast && _dobbleSkill.CastNumberCounter != 0)
            {
                _state = ESkillState.BLOCKING;
                _dobbleSkill.CastDurationCounter = _dobbleSkill.SkillProperty.castDuration;
                _isJustSilenced = false;
            }
            else if (_dobbleSkill.CastNumberCounter == 0)
            {
                _state = ESkillState.COOLING;
                _dobbleSkill.CastDurationCounter = _dobbleSkill.SkillProperty.castDuration;
                // Refilling here readies the counter for the next round of casts.
                _dobbleSkill.CastNumberCounter = _dobbleSkill.SkillProperty.castNumber;
                _isJustSilenced = false;
            }
        }
    }
}
