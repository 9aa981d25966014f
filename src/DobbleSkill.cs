/*
 * Runs one battle skill through a state object picked from its type and cast type, and a buff
 * object that carries out its effect. SetPropertyData and SetDobbleSkillBuff must run before
 * InitSkill, because InitSkill reads SkillProperty and initialises the buff. After that,
 * UpdateSkill forwards each tick to the state. Casting goes from OnCastSkill (WAITING to BLOCKING)
 * to OnBlockConditionReached (CASTING), which hands control to the state's CastSkill. Subclasses
 * override CastSkill, BlockConditionTest and the AI hooks; the public Caller methods run those
 * protected overrides from outside the class.
 */
using UnityEngine;

public class DobbleSkill
{
    public enum ESkillType
    {
        /// <summary>
        /// NULL_TYPE marks an unclear type: InitSkill logs it and forces CHAOS, OnCastSkill logs it
        /// and refuses to cast, and ConcreteSkillState falls back to a plain DobbleSkillState.
        /// </summary>
        NULL_TYPE = 0,
        ACTIVE = 1,
        PASSIVE = 2
    }

    protected DobbleInBattle dobbleInBattle;

    public ESkillCastType SkillCastType {
        get { return this.SkillProperty.skillCastType; }
    }
    public ESkillType CurrSkillType {
        get { return this.SkillProperty.skillType; }
    }

    /// <summary>
    /// Reads and writes go straight to dobbleSkillState, so this property needs InitSkill to have
    /// created the state first.
    /// </summary>
    public ESkillState CurrSkillState
    { 
        get { return this.dobbleSkillState.State; } 
        set { this.dobbleSkillState.State = value; }
    }
    public DobbleSkillState dobbleSkillState;

	public DobbleSkillProperty SkillProperty;

	protected DobbleSkillBuff dobbleSkillBuff;

	protected float cooldownCounter; 
	protected float blockCounter;
	protected float castDurationCounter;

    protected float castCooldownCounter;

    protected int castNumberCounter; // N Times counter, how many times can i cast the skill//number counter
    /// <summary>
    /// Starts at 0 in InitSkill and ResetSkill; DobbleSkillActiveHelper compares it with castNumber
    /// and sets it back to 0 on each cast.
    /// </summary>
    protected int castEnergyCounter;
    protected bool canSilenceNow;

    public float CooldownCounter { get { return cooldownCounter; } set { cooldownCounter = value; } }

    public float BlockCounter { get { return blockCounter; } set { blockCounter = value; } }

    public float CastDurationCounter { get { return castDurationCounter; } set { castDurationCounter = value; } }

    public float CastCooldownCounter { get { return castCooldownCounter; } set { castCooldownCounter = value; } }

    public int CastNumberCounter { get { return castNumberCounter; } set { castNumberCounter = value; } } // N Times counter, how many times can i cast the skill

    public int CastEnergyCounter { get { return castEnergyCounter; } set { castEnergyCounter = value; } }

	protected bool isEnergyPower;
	public bool IsEnergyPower{ get { return isEnergyPower;}}

    protected bool isFinalPower;
    public bool IsFinalPower { get { return isFinalPower; } }

	/// <summary>
	/// True between PRIMITIVE_ENTER_EFFECT and PRIMITIVE_QUIT_EFFECT; DestroySkill also clears it.
	/// </summary>
	protected bool skillEffectProcess;
	public bool IsSkillEffectProcess{get{return skillEffectProcess;}}

    public bool IsAI = false;

	//skill ui manager Hud
	protected UIDobbleSkillInBattle uiDobbleSkill;
	public UIDobbleSkillInBattle UIDobbleSkill { get { return uiDobbleSkill;} set{uiDobbleSkill = value;} }

    /// <summary>
    /// Multiplier exposed as ChargeSpeed; starts at 1 and nothing in this class changes it.
    /// </summary>
    protected float speed = 1.0f;
    public float ChargeSpeed { get { return speed; } set { speed = value; } }

	/// <summary>
	/// Order matters here: counters come from SkillProperty first, then the state is built and
	/// initialised with this skill, then the buff is initialised with it. An energy-charge skill
	/// starts its cooldown from castCooldown; any other skill starts from cooldown.
	/// </summary>
	public virtual void InitSkill(DobbleInBattle dobbleInBattle)
	{
		this.dobbleInBattle = dobbleInBattle;

        this.castCooldownCounter = this.SkillProperty.castCooldown;
        this.castEnergyCounter = 0;
		this.isEnergyPower = this.SkillProperty.skillCastType == ESkillCastType.ENERGY_CHARGE ? true : false;

		this.cooldownCounter = this.isEnergyPower ? this.SkillProperty.castCooldown : this.SkillProperty.cooldown;
		this.blockCounter = this.SkillProperty.block;
		this.castDurationCounter = this.SkillProperty.castDuration;
		this.castNumberCounter = this.SkillProperty.castNumber;

        this.dobbleSkillState = this.ConcreteSkillState(this.SkillProperty.skillType, this.SkillProperty.skillCastType);
        this.dobbleSkillState.InitState(this);

        this.canSilenceNow = false;

        isFinalPower = false;

        dobbleSkillBuff.InitDobbleSkillBuff(this.dobbleInBattle, this);

		// A NULL_TYPE skill still gets a state object, but it is forced into CHAOS so it never
		// reaches the casting flow.
		if (this.CurrSkillType == ESkillType.NULL_TYPE) 
		{
			Debug.LogError ("DobbleSkill.cs: StateWaitingToBlocking()--> skill's type is unclear");
			this.dobbleSkillState.State = ESkillState.CHAOS;
		}
	}

	/// <summary>
	/// Tears down the state and the buff, then clears the effect flag so IsSkillEffectProcess reads
	/// false afterwards.
	/// </summary>
	public virtual void DestroySkill()
	{
		dobbleSkillState.DestroySkillState ();
		dobbleSkillBuff.DestroyBuffEffect ();
        PRIMITIVE_QUIT_EFFECT();
	}

    /// <summary>
    /// Restores the same counters InitSkill sets, but keeps the existing state and buff objects and
    /// leaves isFinalPower and canSilenceNow as they are.
    /// </summary>
    public virtual void ResetSkill()
    {
        this.cooldownCounter = this.SkillProperty.skillCastType == ESkillCastType.ENERGY_CHARGE ? this.SkillProperty.castCooldown : this.SkillProperty.cooldown;
        this.blockCounter = this.SkillProperty.block;
        this.castDurationCounter = this.SkillProperty.castDuration;
        this.castNumberCounter = this.SkillProperty.castNumber;
        this.isEnergyPower = this.SkillProperty.skillCastType == ESkillCastType.ENERGY_CHARGE ? true : false;
        this.castEnergyCounter = 0;
        this.castCooldownCounter = this.SkillProperty.castCooldown;
    }

	public virtual void UpdateSkill()
	{
        this.UpdateState();
	}

    private void UpdateState()
    {
        this.dobbleSkillState.UpdateState();
    }

    public void SetPropertyData(DobbleSkillProperty skillProperty)
    {
        this.SkillProperty = skillProperty;
    }

    public void SetDobbleSkillBuff(DobbleSkillBuff skillBuff)
    {
        this.dobbleSkillBuff = skillBuff;
    }




    //primitive skill ENTER and QUIT
    public void PRIMITIVE_ENTER_EFFECT()
    {
		this.skillEffectProcess = true;
    }

	public void PRIMITIVE_QUIT_EFFECT()
    {
		this.skillEffectProcess = false;
    }

    /// <summary>
    /// The base version always returns false and also resets canSilenceNow to false.
    /// </summary>
    public virtual bool CanSilenceSkill()
    {
        canSilenceNow = false;
        return canSilenceNow;
    }

    /// <summary>
    /// Silences only the state; the virtual SilenceSkill below also silences the buff, and
    /// subclasses can add more on top.
    /// </summary>
    public void SilenceSkillBase()
    {
        dobbleSkillState.SilenceSkill();
    }

    public virtual void SilenceSkill()
    {
        dobbleSkillState.SilenceSkill();
        dobbleSkillBuff.SilenceBuff();
    }

    /// <summary>
    /// Acts only while the state is SILENCE, so calling it in any other state does nothing.
    /// </summary>
    public virtual void RelieveSilenceSkill()
    {
        if(this.dobbleSkillState.State == ESkillState.SILENCE)
            dobbleSkillState.RelieveSilenceSkill();
    }

    /// <summary>
    /// Shared cast side effects: an ACTIVE skill plays the release sound and adds one to the
    /// battle's activation count. Subclasses call this and then fire their buff.
    /// </summary>
    protected virtual void CastSkill()
    {
        if (this.CurrSkillType == ESkillType.ACTIVE)
        {
            AudioManager.Instance.PlaySFX("SFX_SkillRelease");
            BattleManager.Instance.scoreManager.dobbleActivationCount++;
        }             
    }

    /// <summary>
    /// Only a WAITING skill can start a cast. An ACTIVE one moves to BLOCKING and marks its first
    /// cast; a PASSIVE one is left unchanged.
    /// </summary>
    public virtual void OnCastSkill()
    {
        if (this.CurrSkillState != ESkillState.WAITING)
            return;
        
        if (this.CurrSkillType == ESkillType.NULL_TYPE)
        {
            Debug.LogError("DobbleSkill.cs: StateWaitingToBlocking()--> skill's type is unclear");
            return;
        }
            
        if (this.CurrSkillType == ESkillType.ACTIVE)
        {
            this.CurrSkillState = ESkillState.BLOCKING;
            dobbleSkillState.IsFirstCast = true;
        }
	}

	/// <summary>
	/// Moves to CASTING before the state's CastSkill runs, so the state sees CASTING while it
	/// works.
	/// </summary>
	public virtual void OnBlockConditionReached()
	{
        this.CurrSkillState = ESkillState.CASTING;
        this.dobbleSkillState.CastSkill();
    }

	protected virtual void BlockConditionTest()
	{
    }

	public virtual void SetBuffParas(DobbleSkillBuffParas buffParas)
	{
		this.dobbleSkillBuff.SetBuffParas(buffParas);
	}

	public override string ToString ()
	{
		return this.SkillProperty.ToString();
	}

	public void PauseAIThinking()
	{
		BattleManager.Instance.aiController.PauseAiController();
	}

	public void ResumeAIThinking()
	{
		BattleManager.Instance.aiController.ResumeAiController();
	}

	public virtual bool IsAi()
	{
		return false;
	}

    /// <summary>
    /// True only for an ACTIVE skill in AI_PVP mode with an AI controller present; overrides add
    /// their own checks on top.
    /// </summary>
    public virtual bool CollectAiPVPInfo()
	{
		return CurrSkillType == ESkillType.ACTIVE && BattleManager.Instance.currentGameModeEntity.currentGameMode == EGameMode.AI_PVP && BattleManager.Instance.aiController != null;
	}

    /// <summary>
    /// Picks the state class: an ACTIVE skill by cast type, any PASSIVE skill gets the passive
    /// state, and an unknown value logs an error and gets the plain base state.
    /// </summary>
    protected DobbleSkillState ConcreteSkillState(ESkillType skillType, ESkillCastType skillCastType)
    {
        DobbleSkillState state = null;
        switch (skillType)
        {
            case ESkillType.ACTIVE:
                switch (skillCastType)
                {                    
                    case ESkillCastType.NORMAL:
                        state = new DobbleSkillStateActive();
                        break;
                    case ESkillCastType.ENERGY_CHARGE:
                        state = new DobbleSkillStateActiveEnergyCharge();
                        break;
                    case ESkillCastType.CAST_TIME_USE:
                        state = new DobbleSkillStateActiveCastTimeUse();
                        break;
                    case ESkillCastType.CAST_ONE_TIME_USE:
                        state = new DobbleSkillStateActiveCastOneTimeUse();
                        break;
                    case ESkillCastType.ONE_TIME_USE_ONCE:
                        state = new DobbleSkillStateActiveOneTimeUseOnce();
                        break;
                    case ESkillCastType.MANY_TIME_USE_ONCE:
                        state = new DobbleSkillStateActiveManyTimeUseOnce();
                        break;
                    default:
                        state = new DobbleSkillState();
                        Debug.LogError("Wrong skill cast type!");
                        break;

                }
                break;
            case ESkillType.PASSIVE:
                state = new DobbleSkillStatePassive();
                break;
            default:
                state = new DobbleSkillState();
                Debug.LogError("Wrong skill type!");
                break;
        }
        return state;
    }

    public void BlockConditionTestCaller()
    {
        BlockConditionTest();
    }
    public void CastSkillCaller()
    {
        CastSkill();
    }

    /// <summary>
    /// With para true, _buffParas must be non-null; its isAi flag picks the AI or the player slot
    /// on BattleManager. With para false, both slots are cleared whichever one held this skill.
    /// </summary>
    public virtual void ToggleCurrentSkills(bool para, DobbleSkillBuffParas _buffParas = null)
    {
        if (para)
        {
            if (!_buffParas.isAi)
                BattleManager.Instance.CurrentPlayerSkill = this;
            else
            {
                BattleManager.Instance.CurrentAiSkill = this;
            }
        }
        else
        {
            BattleManager.Instance.CurrentAiSkill = null;
            BattleManager.Instance.CurrentPlayerSkill = null;
        }
    }

    public virtual bool IsSkillGenerateSymbol()
    {
        return false;
    }
}
