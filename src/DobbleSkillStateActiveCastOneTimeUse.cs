/*
 * Active-skill casting variant that keeps counting the cast duration down while it is zero or
 * above and the skill is not just silenced.
 */
using UnityEngine;

public class DobbleSkillStateActiveCastOneTimeUse : DobbleSkillStateActive
{
    public DobbleSkillStateActiveCastOneTimeUse()
        : base()
    {

    }

    protected override void StateCastingToCooling()
    {
        if (_isFirstCast)
        {
            CastSkill();
        }
        if (_dobbleSkill.CastDurationCounter >= 0 && !_isJustSilenced)
        {
            _dobbleSkill.CastDurationCounter -= UnityEngine.Time.deltaTime;
        }
        else
        {
            // Leaving for cooling requires a nonzero cast number counter as well as _canNextCast.
            if (_canNextCast && _dobbleSkill.CastNumberCounter != 0)
            {
                _state = ESkillState.COOLING;
                _dobbleSkill.CastDurationCounter = _dobbleSkill.SkillProperty.castDuration;
                _isJustSilenced = false;
            }
        }
    }
}
