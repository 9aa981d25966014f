/// <summary>
/// Active-skill casting variant for a single use: once CastSkill has run and the duration is spent
/// or the skill is just silenced, it enters CHAOS rather than cooling as soon as _canNextCast
/// allows, resetting the duration and silence flag.
/// </summary>
public class DobbleSkillStateActiveOneTimeUseOnce : DobbleSkillStateActive
{
    public DobbleSkillStateActiveOneTimeUseOnce()
    :base()
    {

    }

    protected override void StateCastingToCooling()
    {
        if(_isFirstCast)
        {
            CastSkill();
        }
        if (_dobbleSkill.CastDurationCounter >= 0 && !_isJustSilenced)
        {
            _dobbleSkill.CastDurationCounter -= UnityEngine.Time.deltaTime;
        }
        else
        {
            if (_canNextCast)
            {
                _state = ESkillState.CHAOS;
                _dobbleSkill.CastDurationCounter = _dobbleSkill.SkillProperty.castDuration;
                _isJustSilenced = false;
            }
        }
    }

 
}
