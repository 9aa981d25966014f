using UnityEngine;

public class DobbleSkillState
{
    protected ESkillState _state;
    protected DobbleSkill _dobbleSkill;
    protected bool _isFirstCast;
    protected bool _isJustSilenced;
    protected bool _canNextCast;

    private ESkillState _stateBeforeSilence;

    public DobbleSkillState()
    {
    }

    public ESkillState State
    {
        get { return _state; }
        set { _state = value; }
    }

    public bool IsFirstCast
    {
        set { _isFirstCast = value; }
    }

    public void InitState(DobbleSkill dobbleSkill)
    {
        _dobbleSkill = dobbleSkill;
        _state = dobbleSkill.SkillProperty.initialSkillState == ESkillState.CHAOS ? ESkillState.COOLING : dobbleSkill.SkillProperty.initialSkillState;
        _isFirstCast = true;
        _isJustSilenced = false;
        _canNextCast = true;
    }

    public virtual void UpdateState()
    {
        switch (_state)
        {
            case ESkillState.COOLING:
                StateCoolingToWaiting();
                break;
            case ESkillState.WAITING:
                StateWaitingToBlocking();
                break;
            case ESkillState.BLOCKING:
                StateBlockingToCasting();
                break;
            case ESkillState.CASTING:
                StateCastingToCooling();
                break;
            default:
                break;
        }
    }

    public void CastSkill()
    {
        _isFirstCast = false;
        _dobbleSkill.CastSkillCaller();
    }

    public void SilenceSkill()
    {
        if (_state == ESkillState.SILENCE)
            return;

        _stateBeforeSilence = _state;
        _state = ESkillState.SILENCE;
        _isJustSilenced = true;
    }

    public void RelieveSilenceSkill()
    {
        if (_state == ESkillState.SILENCE)
            _state = _stateBeforeSilence;
    }

    public void DestroySkillState()
    {
        _state = ESkillState.CHAOS;
    }

    //-1 cooldown: the skill never cools down by time
    protected virtual void StateCoolingToWaiting()
    {
        if (_isJustSilenced)
            _isJustSilenced = false;

        if (_dobbleSkill.CooldownCounter == -1)
            return;

        if (_dobbleSkill.CooldownCounter > 0)
        {
            _dobbleSkill.CooldownCounter -= Time.deltaTime * _dobbleSkill.ChargeSpeed;
        }
        else
        {
            _state = ESkillState.WAITING;
            _dobbleSkill.CooldownCounter = _dobbleSkill.SkillProperty.cooldown;
            _isFirstCast = true;
        }
    }

    protected virtual void StateWaitingToBlocking()
    {
    }

    //-1 block: the skill waits for its block condition
    protected virtual void StateBlockingToCasting()
    {
        if (_dobbleSkill.BlockCounter == -1)
        {
            _dobbleSkill.BlockConditionTestCaller();
        }
        else if (_dobbleSkill.BlockCounter > 0)
        {
            _dobbleSkill.BlockCounter -= Time.deltaTime;
        }
        else
        {
            _state = ESkillState.CASTING;
            _dobbleSkill.BlockCounter = _dobbleSkill.SkillProperty.block;
        }
    }

    protected virtual void StateCastingToCooling()
    {
    }
}
