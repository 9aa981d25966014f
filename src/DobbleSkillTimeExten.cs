/// <summary>
/// Extends time. Casting blocks input and fires the buff. The block condition is reached once the
/// remaining time of the parameters' side drops below DobbleInBattle.DisableClicklimina.
/// </summary>
public class DobbleSkillTimeExten : DobbleSkill
{
    DobbleSkillBuffParas _buffParas;

    public DobbleSkillTimeExten() 
        : base()
    { }

    public override void InitSkill(DobbleInBattle dobbleInBattle)
    {
        base.InitSkill(dobbleInBattle);
    }

    public override void SetBuffParas(DobbleSkillBuffParas buffParas)
    {
        // Kept locally for IsAi and the condition test, then passed to the base as well.
        _buffParas = buffParas;

        base.SetBuffParas(buffParas);
    }

    protected override void CastSkill()
    {
        base.CastSkill();

        MonoSingleton<GlobleStateController>.instance.currentState = GlobleStateController.GameStates.DISABLE_INPUT;

        dobbleSkillBuff.CastBuff();
    }

    /// <summary>
    /// Replaces the base test entirely, without calling it.
    /// </summary>
    protected override void BlockConditionTest()
    {
        if (_buffParas != null)
        {
            if (_buffParas.isAi)
            {
                // The AI side is only checked in AI PVP mode, which has a separate AI countdown.
                if (BattleManager.Instance.currentGameModeEntity.currentGameMode == EGameMode.AI_PVP 
                    && (BattleManager.Instance.currentGameModeEntity as DobbleGameModeAiPVP).aiTimeCountDowner.LeftTime
                    < DobbleInBattle.DisableClicklimina)
                {
                    OnBlockConditionReached();
                }
            }
            else
            {
                if ( BattleManager.Instance.currentGameModeEntity.timeCountDowner.LeftTime
                    < DobbleInBattle.DisableClicklimina)
                    OnBlockConditionReached();
            }
        }
    }

    public override bool IsAi()
    {
        return _buffParas.isAi;
    }
}
