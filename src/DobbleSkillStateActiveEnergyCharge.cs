/*
 * Active-skill state that charges cast energy over time and sends the skill back to waiting while
 * energy is left. Each update advances the recharge outside WAITING and SILENCE, then runs the
 * base state step. UpdateEnergy fills CastEnergyCounter up to the cast number, and cooling mirrors
 * the recharge timer held in CastCooldownCounter.
 */
using UnityEngine;

public class DobbleSkillStateActiveEnergyCharge : DobbleSkillStateActive
{
    public DobbleSkillStateActiveEnergyCharge()
        : base()
    {

    }

    public override void UpdateState()
    {
        if(this._state != ESkillState.WAITING && this._state != ESkillState.SILENCE)
        {
            UpdateEnergy();
        }
        base.UpdateState();
    }

    public void UpdateEnergy()
    {
        // Skill ID 1008 derives its recharge from HelperActiveMag instead of a fixed timer.
        if (_dobbleSkill.SkillProperty.id == 1008)
        {
            if (_dobbleSkill.CastEnergyCounter < _dobbleSkill.SkillProperty.castNumber)
            {
                bool is_ai = _dobbleSkill.IsAI;
                // One unit of helper value is worth castCooldown/100 seconds, e.g. a 10 s cooldown
                // gives 0.1 s.
                float second_each_energy = ((float)_dobbleSkill.SkillProperty.castCooldown) / 100.0f;
                float active_helper_energy = BattleManager.Instance.cardController.HelperActiveMag(is_ai);
                // Values above 100 wrap into (0,100]: 250 gives i=2 and 50, while 300 gives i=2
                // and exactly 100, so exact multiples count as full.
                if(active_helper_energy > 100)
                {
                    int i = (int)(Mathf.CeilToInt(active_helper_energy / 100.0f) - 1);
                    active_helper_energy -= i * 100;
                }

                // Below full, the timer moves at 4 units per second toward the remaining share of
                // the cooldown, e.g. 10 - 50*0.1 = 5; an expired timer restarts from the full
                // cooldown first.
                if (active_helper_energy < 100)
                {
                    if(_dobbleSkill.CastCooldownCounter <= 0)
                    {
                        _dobbleSkill.CastCooldownCounter = _dobbleSkill.SkillProperty.castCooldown;
                    }
                    _dobbleSkill.CastCooldownCounter = Mathf.MoveTowards(_dobbleSkill.CastCooldownCounter, _dobbleSkill.SkillProperty.castCooldown - active_helper_energy * second_each_energy, 4*Time.deltaTime);
                }
                else
                {
                    // At full value the timer runs to -0.1, and at zero or below the energy
                    // becomes the active helper symbol count, capped at the cast number.
                    _dobbleSkill.CastCooldownCounter = Mathf.MoveTowards(_dobbleSkill.CastCooldownCounter, -0.1f, 4 * Time.deltaTime);
                    if (_dobbleSkill.CastCooldownCounter <= 0)
                    {
                        int real_active_num = BattleManager.Instance.cardController.ActiveHelperSymbolNum(is_ai);
                        
                        if (real_active_num >= _dobbleSkill.SkillProperty.castNumber){
                            real_active_num = _dobbleSkill.SkillProperty.castNumber;
                        }
                        _dobbleSkill.CastEnergyCounter = real_active_num;
                    }
                }
            }
        }
        else
        {
            // Other skills gain one energy each time castCooldown seconds pass; reaching the cast
            // number parks the timer at -0.1, e.g. 3 energy at 5 s each fills in 15 s.
            if (_dobbleSkill.CastEnergyCounter < _dobbleSkill.SkillProperty.castNumber)
            {
                if (_dobbleSkill.CastCooldownCounter > 0)
                {
                    _dobbleSkill.CastCooldownCounter -= UnityEngine.Time.deltaTime;
                }
                else
                {
                    _dobbleSkill.CastEnergyCounter++;
                    if (_dobbleSkill.CastEnergyCounter == _dobbleSkill.SkillProperty.castNumber)
                    {
                        _dobbleSkill.CastCooldownCounter = -0.1f;
                    }
                    else
                    {
                        _dobbleSkill.CastCooldownCounter = _dobbleSkill.SkillProperty.castCooldown;
                    }
                }
            }
        }
    }

    protected override void StateCastingToCooling()
    {
        if (_isFirstCast)
        {
            CastSkill();
        }
        if (_dobbleSkill.CastDurationCounter >= 0 && !_isJustSilenced)
        {
            // ChargeSpeed scales how fast the cast duration runs out.
            _dobbleSkill.CastDurationCounter -= UnityEngine.Time.deltaTime*_dobbleSkill.ChargeSpeed;
        }
        else
        {
            if (_canNextCast)
            {
                // Leftover energy sends the skill straight back to WAITING; with none left,
                // cooling takes over the recharge timer.
                if (_dobbleSkill.CastEnergyCounter > 0)
                {
                    _state = ESkillState.WAITING;
                }
                else
                {
                    _state = ESkillState.COOLING;
                    _dobbleSkill.CooldownCounter = _dobbleSkill.CastCooldownCounter;
                }

                _dobbleSkill.CastDurationCounter = _dobbleSkill.SkillProperty.castDuration;
                _isJustSilenced = false;
            }
        }
    }

    protected override void StateCoolingToWaiting()
    {
        if (_isJustSilenced)
        {
            _isJustSilenced = false;
        }
        // A cooldown of exactly -1 holds the skill in cooling.
        if (_dobbleSkill.CooldownCounter == -1)
        {
            return;
        }
        else
        {
            // While positive, the cooldown copies the recharge timer, so the value that first
            // reaches zero or below sends the skill to WAITING on the next call.
            if(_dobbleSkill.CooldownCounter > 0)
            {
                _dobbleSkill.CooldownCounter = _dobbleSkill.CastCooldownCounter;
            }
            else
            {
                _state = ESkillState.WAITING;
                // This property value is replaced by the recharge timer when a later cast ends
                // with no energy left.
                _dobbleSkill.CooldownCounter = _dobbleSkill.SkillProperty.cooldown;
                return;
            }


        }
    }
}
