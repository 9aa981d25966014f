/// <summary>
/// State step for active skills: waiting never moves to blocking on its own, and casting calls
/// CastSkill while _isFirstCast is set, then counts the cast duration down each frame until it is
/// not positive or the skill is just silenced, moving to cooling and resetting the duration once
/// _canNextCast allows.
/// </summary>
public class DobbleSkillStateActive : DobbleSkillState
{
    public DobbleSkillStateActive()
        : base()
    {

    }

    protected override void StateWaitingToBlocking()
    {
        //DO NOTHING
    }

    protected override void StateCastingToCooling()
    {
        if (_isFirstCast)
        {
            CastSkill();
        }
        if (_dobbleSkill.CastDurationCounter > 0 && !_isJustSilenced)
        {
            _dobbleSkill.CastDurationCounter -= UnityEngine.Time.deltaTime;
        }
        else
        {
            if (_canNextCast)
            {
                _state = ESkillState.COOLING;
                _dobbleSkill.CastDurationCounter = _dobbleSkill.SkillProperty.castDuration;
                _isJustSilenced = false;
            }
        }
    }


}
