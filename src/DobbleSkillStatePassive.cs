/// <summary>
/// State step for passive skills: waiting moves straight to blocking, blocking either polls the
/// skill's block condition or counts block time down to casting, and casting calls CastSkill then
/// counts its duration to cooling without regard to silence.
/// </summary>
public class DobbleSkillStatePassive : DobbleSkillState
{
    public DobbleSkillStatePassive()
        : base()
    {

    }

    protected override void StateWaitingToBlocking()
    {
        _state = ESkillState.BLOCKING;
    }

    protected override void StateBlockingToCasting()
    {
        if (_isJustSilenced)
        {
            _isJustSilenced = false;
        }
        // A block counter of exactly -1 is never counted down; each update instead calls the
        // skill's block condition test.
        if (_dobbleSkill.BlockCounter == -1)
        {

            _dobbleSkill.BlockConditionTestCaller();
            return;

        }
        else if (_dobbleSkill.BlockCounter < 0 && _dobbleSkill.BlockCounter > -1)
        {
            _state = ESkillState.CASTING;
            _dobbleSkill.BlockCounter = _dobbleSkill.SkillProperty.block;
        }
        else
        {
            _dobbleSkill.BlockCounter -= UnityEngine.Time.deltaTime;
        }
    }

    protected override void StateCastingToCooling()
    {

        if (_isFirstCast)
        {
            CastSkill();
        }
        if (_dobbleSkill.CastDurationCounter > 0)
        {
            _dobbleSkill.CastDurationCounter -= UnityEngine.Time.deltaTime;
        }
        else
        {
            if (_canNextCast)
            {
                _state = ESkillState.COOLING;
                _dobbleSkill.CastDurationCounter = _dobbleSkill.SkillProperty.castDuration;
            }
        }
    }
}
